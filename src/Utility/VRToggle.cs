using System;
using Assets.Scripts.Save;
using UnityEngine.XR;

namespace Assets.Scripts.Utility
{
    /// <summary>
    /// Whether VR is in use. It starts on when a headset is present and VR is the saved
    /// preference.
    /// </summary>
    public static class VRToggle
    {
        private static bool vrEnabled;
        private static bool initialised;

        public static event Action OnVRToggle;

        public static bool VREnabled
        {
            get
            {
                // Read on first use, so the saved preference is already loaded.
                if (!initialised)
                {
                    vrEnabled = XRDevice.isPresent && Preferences.GetVRPreferred();
                    initialised = true;
                }
                return vrEnabled;
            }
            private set
            {
                vrEnabled = value;
                initialised = true;
            }
        }

        /// <summary>
        /// Switches VR now; it stays off without a headset. Listeners are told after the change.
        /// Saving the preference is up to the caller.
        /// </summary>
        public static void SetVREnabled(bool enabled)
        {
            VREnabled = enabled && XRDevice.isPresent;
            OnVRToggle?.Invoke();
        }
    }
}
