using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Marks what the player's laser can hit: a menu item (its Selectable) or something with
    /// health (enemies, missiles, crates).
    /// </summary>
    public class LaserTarget : MonoBehaviour
    {
        /// <summary>
        /// A menu item is selected when selecting is allowed; anything else takes the damage when
        /// damaging is allowed.
        /// </summary>
        public void OnLaserHit(int damage, bool canSelect, bool canDamage)
        {
            Selectable selectable = GetComponent<Selectable>();
            if (selectable != null)
            {
                if (canSelect)
                {
                    selectable.Select();
                }
            }
            else if (canDamage)
            {
                GetComponent<HealthTracker>().ApplyDamage(damage);
            }
        }
    }
}
