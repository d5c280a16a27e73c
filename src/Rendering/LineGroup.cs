using UnityEngine;

namespace Assets.Scripts.Rendering
{
    /// <summary>
    /// Colours every LineRenderer on this object and its children as one. The colour read back is
    /// exactly the one last set, never one read from the renderers.
    /// </summary>
    public class LineGroup : MonoBehaviour
    {
        /// <summary>
        /// The group's base colour, set in the prefab. Callers may write it before enabling, so it
        /// is only read here, never captured from the renderers.
        /// </summary>
        public Color initialColor = Color.white;

        private Color lineColor;
        // Until a colour is set LineColor reads initialColor and the lines keep their own colours.
        private bool lineColorSet;
        private LineRenderer[] lines;

        public Color LineColor
        {
            get
            {
                return lineColorSet ? lineColor : initialColor;
            }
            set
            {
                lineColor = value;
                lineColorSet = true;
                // Before Awake there is nothing collected yet; Awake applies the stored colour.
                if (lines != null)
                {
                    ApplyColor();
                }
            }
        }

        private void Awake()
        {
            Refresh();
        }

        /// <summary>
        /// Collects the lines again, inactive children included, and gives them the group colour once
        /// one has been set; until then they keep the colours they were given (MountainGenerator
        /// colours its lines before refreshing).
        /// </summary>
        public void Refresh()
        {
            lines = GetComponentsInChildren<LineRenderer>(true);
            if (lineColorSet)
            {
                ApplyColor();
            }
        }

        private void ApplyColor()
        {
            Color color = LineColor;
            foreach (LineRenderer line in lines)
            {
                line.startColor = color;
                line.endColor = color;
            }
        }
    }
}
