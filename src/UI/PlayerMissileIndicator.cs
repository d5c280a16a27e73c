/*
 * Keeps the missile icons in step with the launcher's missile count by attaching SetIcons to its
 * static event only while the indicator is enabled.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{

    public class PlayerMissileIndicator : IndicatorIcons
    {
        void OnEnable()
        {
            PlayerMissileLauncher.OnMissileCountUpdate += SetIcons;
        }

        void OnDisable()
        {
            PlayerMissileLauncher.OnMissileCountUpdate -= SetIcons;
        }
    }
}
