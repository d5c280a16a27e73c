using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A row of HUD icons showing a count. Subclasses subscribe SetIcons to their count event in
    /// their own OnEnable and OnDisable.
    /// </summary>
    public class IndicatorIcons : MonoBehaviour
    {
        [SerializeField]
        protected PlayerHUDIcon[] icons;

        /// <summary>
        /// Shows the first count icons and hides the rest.
        /// </summary>
        protected void SetIcons(int count)
        {
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].Set(i < count);
            }
        }
    }
}
