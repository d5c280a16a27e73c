/*
 * Lets the player browse the display resolutions Unity reports and apply one together with the
 * mode chosen in a FullScreenSelector. OnEnable places the index on the saved resolution and
 * decides whether refresh rates are needed to tell entries apart. The arrow handlers only move the
 * index, wrapping around Screen.resolutions, and update the label. Apply sets the screen and saves
 * both the resolution and the full-screen mode.
 */
using UnityEngine;
using Assets.Scripts.Save;

namespace Assets.Scripts.UI
{
    public class ScreenResolutionSelector : MonoBehaviour
    {
     
        [SerializeField]
        private DynamicText resolutionLabel;
        [SerializeField]
        private Selectable downArrow;
        [SerializeField]
        private Selectable upArrow;
        [SerializeField]
        private Selectable applyOption;
        [SerializeField]
        private FullScreenSelector fullScreenSelector;

        /// <summary>
        /// Index into Screen.resolutions; if the saved resolution matches no entry, it keeps its
        /// previous value.
        /// </summary>
        private int currentResIndex;
        

        private bool showRefresh;

        // Use this for initialization
        void Start()
        {
            upArrow.OnSelection += OnUp;
            downArrow.OnSelection += OnDown;
            applyOption.OnSelection += OnApply;
        }

        public void OnEnable()
        {
            var pref = Preferences.GetResolution();
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].Equals(pref))
                {
                    currentResIndex = i;
                }
                // Refresh rates are shown if any listed entry's rate differs from the saved one,
                // for example when both 60 and 144 Hz entries exist.
                if (Screen.resolutions[i].refreshRate != pref.refreshRate)
                {
                    showRefresh = true;
                }
            }
            // The label starts from the saved resolution itself, which need not be one of the
            // listed entries.
            SetResolutionText(pref);
        }

        void SetResolutionText(Resolution res)
        {
                string text; 
                // For example, 1920 by 1080 at 60 Hz gives "1920X1080", or "1920X1080 60HZ" when
                // refresh rates are shown.
                text = res.width.ToString() + "X" + res.height.ToString();
                if (showRefresh)
                {
                    text += " " + res.refreshRate.ToString() + "HZ";
                }

                resolutionLabel.SetText(text);
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void OnUp(GameObject obj)
        {
            currentResIndex++;
            // Going past the last entry wraps to the first; OnDown wraps from the first to the
            // last.
            if (currentResIndex == Screen.resolutions.Length)
            {
                currentResIndex = 0;
            }

            SetResolutionText(Screen.resolutions[currentResIndex]);
        }

        private void OnDown(GameObject obj)
        {
            currentResIndex--;
            if (currentResIndex < 0)
            {
                currentResIndex = Screen.resolutions.Length - 1;
            }

            SetResolutionText(Screen.resolutions[currentResIndex]);
        }

        private void OnApply(GameObject obj)
        {
            var resolution = Screen.resolutions[currentResIndex];
            // The screen changes only here, using the selected entry's refresh rate and the mode
            // read from the full-screen selector.
            Screen.SetResolution(resolution.width, resolution.height, fullScreenSelector.GetSelectedMode(), resolution.refreshRate);
            Preferences.SetResolution(resolution);
            Preferences.SetFullScreen(fullScreenSelector.GetSelectedMode());
        }
    }
}
