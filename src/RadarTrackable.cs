using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Something shown on the radar by its blip. The blip blinks while flashing (a lander carrying
    /// a crate) and is shown steady otherwise.
    /// </summary>
    public class RadarTrackable : MonoBehaviour
    {
        /// <summary>
        /// This object's mark on the radar.
        /// </summary>
        [SerializeField]
        private GameObject blip;

        /// <summary>
        /// Seconds between the blip turning on and off while flashing.
        /// </summary>
        [SerializeField]
        private float flashInterval = 0.25f;

        private bool flashing;
        private float elapsed;

        public void StartFlashing()
        {
            if (!flashing)
            {
                flashing = true;
                elapsed = 0f;
            }
        }

        /// <summary>
        /// Called every physics step by an escaping lander, so it only clears the flag and shows
        /// the blip.
        /// </summary>
        public void StopFlashing()
        {
            flashing = false;
            blip.SetActive(true);
        }

        private void Update()
        {
            if (flashing)
            {
                elapsed += Time.deltaTime;
                if (elapsed >= flashInterval)
                {
                    elapsed -= flashInterval;
                    blip.SetActive(!blip.activeSelf);
                }
            }
            else if (!blip.activeSelf)
            {
                // A blip left hidden when flashing stopped on disable comes back here.
                blip.SetActive(true);
            }
        }

        private void OnDisable()
        {
            // The blip itself is not touched while the hierarchy is being deactivated; Update shows
            // it again on the next life.
            flashing = false;
        }
    }
}
