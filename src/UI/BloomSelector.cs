/*
 * Lets the player step a bloom level from 0 to 10 with wrap-around and previews each step live on
 * the post-processing controller. Apply saves the level to preferences and makes it the new
 * baseline. Cancel sets the live bloom back to that baseline. Handlers are wired to the Selectable
 * events once in Start, while OnEnable reloads the saved level each time the panel is shown.
 */
using UnityEngine;
using Assets.Scripts.Save;
using Assets.Scripts.Rendering;

namespace Assets.Scripts.UI
{
    public class BloomSelector : MonoBehaviour
    {

        [SerializeField]
        private DynamicText bloomLabel;
        [SerializeField]
        private Selectable downArrow;
        [SerializeField]
        private Selectable upArrow;
        [SerializeField]
        private Selectable applyOption;
        [SerializeField]
        private Selectable cancelOption;

        private int currentBloom;
        /// <summary>
        /// The level cancel returns to: the saved preference when the panel is enabled, or the last
        /// applied level after that.
        /// </summary>
        private int originalBloom;
        

        private bool showRefresh;

        // Use this for initialization
        void Start()
        {
            upArrow.OnSelection += OnUp;
            downArrow.OnSelection += OnDown;
            applyOption.OnSelection += OnApply;
            cancelOption.OnSelection += OnCancel;
        }

        public void OnEnable()
        {
            
            // Both fields start from the saved preference, so a cancel right after opening changes
            // nothing.
            originalBloom = currentBloom = Preferences.GetBloom();
            SetBloomText();
        }

        void SetBloomText()
        {
                bloomLabel.SetText(currentBloom.ToString());
        }

        private void OnUp(GameObject obj)
        {
            currentBloom++;
            // Stepping up from 10 wraps to 0, so the level stays within 0 to 10 inclusive.
            if(currentBloom == 11)
            {
                currentBloom = 0;
            }

            SetBloomText();
            // Each step takes effect on screen at once, but nothing is saved until apply.
            PostProcessingController.Instance.SetBloom(currentBloom);
        }

        private void OnDown(GameObject obj)
        {
            currentBloom--;
            if (currentBloom < 0)
            {
                currentBloom = 10;
            }

            SetBloomText();
            PostProcessingController.Instance.SetBloom(currentBloom);
        }

        private void OnApply(GameObject obj)
        {
            // Only apply persists; the live setting was already set while stepping. A later
            // cancel keeps the applied value.
            Preferences.SetBloom(currentBloom);
            originalBloom = currentBloom;

        }

        private void OnCancel(GameObject obj)
        {
            PostProcessingController.Instance.SetBloom(originalBloom);
        }
    }
}
