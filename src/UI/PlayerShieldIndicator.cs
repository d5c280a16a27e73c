/*
 * Shows shield icons, attaching SetIcons to the player's static shield-change event only while the
 * indicator is enabled.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class PlayerShieldIndicator : IndicatorIcons
    {
        void OnEnable()
        {
            Player.OnShieldsChange += SetIcons;
        }

        void OnDisable()
        {
            Player.OnShieldsChange -= SetIcons;
        }
    }
}
