/*
 * Grows a line-drawn warning from scale 1 to destinationScale while fading its line alpha from the
 * starting value to zero over fadeTime seconds. When the fade ends, it returns the object to the
 * pool or deactivates it. Each enable resets the scale and restarts the fade, so pooled instances
 * can be reused.
 */
using System.Collections;
using Assets.Scripts.Rendering;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(LineGroup))]
    public class WarningText : MonoBehaviour
    {
        [SerializeField]
        private float destinationScale = 2;

        [SerializeField]
        private float fadeTime = 4;
        [SerializeField]
        private bool poolOnComplete;

        private float initialAlpha;

        private LineGroup lineGroup;

        public void OnEnable()
        {
            transform.localScale = new Vector3(1,1,1);
            lineGroup = GetComponent<LineGroup>();
            initialAlpha = lineGroup.initialColor.a;
            StartCoroutine(ExpandAndFade());
        }

        private IEnumerator ExpandAndFade()
        {
            var elapsed = 0f;
            var alpha = initialAlpha;

            // Lerp clamps t to 1, so alpha reaches 0 and the loop ends once elapsed reaches
            // fadeTime; with fadeTime 4 it lasts about four seconds. An initial alpha of 0 or less
            // skips the loop.
            while (alpha > 0)
            {
                elapsed += Time.deltaTime;
                alpha = Mathf.Lerp(initialAlpha, 0f, elapsed / fadeTime);

                // Only alpha changes; red, green and blue keep the line's current values.
                lineGroup.LineColor = new Color(lineGroup.LineColor.r, lineGroup.LineColor.g, lineGroup.LineColor.b, alpha);
                transform.localScale = Vector3.Lerp(new Vector3(1,1,1),
                    new Vector3(destinationScale, destinationScale, destinationScale), elapsed / fadeTime);
                yield return null;
            }

            if(poolOnComplete)
            {
                ObjectPool.PoolObject(this.gameObject);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
