using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Rendering
{
    /// <summary>
    /// Turns the object's lines white for a moment, then back to the colour they had. A flash
    /// during a flash starts the time again.
    /// </summary>
    [RequireComponent(typeof(LineGroup))]
    public class Flasher : MonoBehaviour
    {
        [SerializeField]
        private float flashTime = 0.1f;

        private LineGroup lineGroup;
        private IEnumerator flashRoutine;
        private Color colorBeforeFlash;

        private void Awake()
        {
            lineGroup = GetComponent<LineGroup>();
        }

        public void Flash()
        {
            if (flashRoutine != null)
            {
                // Already white: the colour kept from the first flash is the one to return to.
                StopCoroutine(flashRoutine);
            }
            else
            {
                colorBeforeFlash = lineGroup.LineColor;
            }

            flashRoutine = FlashRoutine();
            StartCoroutine(flashRoutine);
        }

        private IEnumerator FlashRoutine()
        {
            lineGroup.LineColor = Color.white;
            yield return new WaitForSeconds(flashTime);
            lineGroup.LineColor = colorBeforeFlash;
            flashRoutine = null;
        }

        /// <summary>
        /// A flash cut short by disabling (pooling, for example) still puts the colour back.
        /// </summary>
        private void OnDisable()
        {
            if (flashRoutine != null)
            {
                StopCoroutine(flashRoutine);
                flashRoutine = null;
                lineGroup.LineColor = colorBeforeFlash;
            }
        }
    }
}
