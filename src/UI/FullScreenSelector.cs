/*
 * Cycles a label through three full-screen modes and reports the chosen one through
 * GetSelectedMode for another component to apply; this class never changes the screen itself. One
 * index is shared by values and LABELS, so both arrays must keep the same order and length.
 * OnEnable matches the index to the current screen mode each time the panel is shown.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class FullScreenSelector : MonoBehaviour
    {
        /// <summary>
        /// values[i] pairs with LABELS[i]: Windowed shows as WINDOWED, FullScreenWindow as
        /// BORDERLESS, ExclusiveFullScreen as EXCLUSIVE.
        /// </summary>
        FullScreenMode[] values = new FullScreenMode[3] { FullScreenMode.Windowed, FullScreenMode.FullScreenWindow, FullScreenMode.ExclusiveFullScreen };

        private static readonly string[] LABELS = new string[] { "WINDOWED", "BORDERLESS", "EXCLUSIVE" };

        [SerializeField]
        private DynamicText selectionLabel;
        [SerializeField]
        private Selectable downArrow;
        [SerializeField]
        private Selectable upArrow;

        private int currentOptionIndex;

        // Use this for initialization
        void Start()
        {
            upArrow.OnSelection += OnUp;
            downArrow.OnSelection += OnDown;
        }

        public void OnEnable()
        {
            var mode = Screen.fullScreenMode;
            // MaximizedWindow has no entry in values, so it is shown and selected as windowed.
            if (mode == FullScreenMode.MaximizedWindow)
                mode = FullScreenMode.Windowed;

            // If no entry matches, the loop ends without touching the index or the label, so the
            // previous selection stays.
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == mode)
                {
                    currentOptionIndex = i;
                    selectionLabel.SetText(LABELS[currentOptionIndex]);
                    return;
                }
            }
        }

        private void OnUp(GameObject obj)
        {
            currentOptionIndex++;
            // Going past the last label wraps to the first; OnDown wraps from the first back to
            // LABELS.Length - 1.
            if (currentOptionIndex == LABELS.Length)
                currentOptionIndex = 0;

            selectionLabel.SetText(LABELS[currentOptionIndex]);
        }

        private void OnDown(GameObject obj)
        {
            currentOptionIndex--;
            if (currentOptionIndex < 0)
                currentOptionIndex = LABELS.Length - 1;
            selectionLabel.SetText(LABELS[currentOptionIndex]);
        }

        public FullScreenMode GetSelectedMode()
        {
            return values[currentOptionIndex];
        }

    }
}
