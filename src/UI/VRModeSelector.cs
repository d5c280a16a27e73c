/*
 * Holds a pending VR on/off choice shown as ON or OFF; the up and down arrows both flip it. Apply
 * switches VR through VRToggle and saves the preference. The label follows the player's actual VR
 * state on enable and whenever VRToggle raises its toggle event. That event is subscribed in Start
 * and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.XR;

namespace Assets.Scripts.UI
{
    public class VRModeSelector : MonoBehaviour
    {

        private bool vrMode;

        [SerializeField]
        private DynamicText vrLabel;
        [SerializeField]
        private Selectable downArrow;
        [SerializeField]
        private Selectable upArrow;
        [SerializeField]
        private Selectable applyOption;

        // Use this for initialization
        void Start()
        {
            upArrow.OnSelection += OnToggle;
            downArrow.OnSelection += OnToggle;
            applyOption.OnSelection += OnApply;
            // Subscribed for the object's lifetime rather than per enable, so toggles made while
            // the panel is hidden still update vrMode.
            Utility.VRToggle.OnVRToggle += OnManualToggle;
        }

        private void OnDestroy()
        {
            Utility.VRToggle.OnVRToggle -= OnManualToggle;
        }

        public void OnEnable() {

            // With no XR device present, the selector hides itself.
            if (!XRDevice.isPresent)
            {
                this.gameObject.SetActive(false);
            }

            vrMode = Player.Instance.VR;
            SetText();
        }

        private void OnManualToggle(){
            vrMode = Player.Instance.VR;
            SetText();
        }

        private void SetText()
        {
            vrLabel.SetText(vrMode ? "ON" : "OFF");
        }

        private void OnToggle(GameObject obj)
        {
            vrMode = !vrMode;
            SetText();
        }

        private void OnApply(GameObject obj)
        {
            Utility.VRToggle.SetVREnabled(vrMode);
            Save.Preferences.SetVRPreferred(vrMode);
        }
    }
}
