using Assets.Scripts.Rendering;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Colours a menu item's lines while the player's pointer is on it. A disabled highlighter
    /// never highlights.
    /// </summary>
    [RequireComponent(typeof(LineGroup))]
    public class Highlighter : MonoBehaviour
    {
        [SerializeField]
        private Color highlightColor = Color.white;

        private LineGroup lineGroup;

        private void Awake()
        {
            lineGroup = GetComponent<LineGroup>();
        }

        /// <summary>
        /// Unhighlighting puts the group's initial colour back.
        /// </summary>
        public void SetHighlighted(bool highlighted)
        {
            lineGroup.LineColor = highlighted && enabled ? highlightColor : lineGroup.initialColor;
        }
    }
}
