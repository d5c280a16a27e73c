using System.Collections;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Rendering
{
    /// <summary>
    /// Fades the alpha of the object's LineGroup out or back in over a given time. Starting a fade
    /// stops one that is still running.
    /// </summary>
    [RequireComponent(typeof(LineGroup))]
    public class Fader : MonoBehaviour
    {
        private LineGroup lineGroup;
        private IEnumerator fadeRoutine;

        private void Awake()
        {
            lineGroup = GetComponent<LineGroup>();
        }

        /// <summary>
        /// Fades to transparent. With pool set the object goes back to the pool when done;
        /// otherwise it stays active but invisible.
        /// </summary>
        public void FadeOut(float time, bool pool)
        {
            StartFade(Fade(time, 0f, pool));
        }

        /// <summary>
        /// Fades back to the alpha of the initial colour. Lines added since the last fade (new
        /// children) are collected first so they fade in with the rest.
        /// </summary>
        public void FadeIn(float time)
        {
            lineGroup.Refresh();
            StartFade(Fade(time, lineGroup.initialColor.a, false));
        }

        private void StartFade(IEnumerator routine)
        {
            if (fadeRoutine != null)
            {
                StopCoroutine(fadeRoutine);
            }
            fadeRoutine = routine;
            StartCoroutine(fadeRoutine);
        }

        private IEnumerator Fade(float time, float destinationAlpha, bool pool)
        {
            float startAlpha = lineGroup.LineColor.a;

            float elapsed = 0f;
            float lerp = 0f;
            while (lerp < 1.0f)
            {
                yield return null;

                elapsed += Time.deltaTime;
                lerp = elapsed / time;

                // Only the alpha changes; the colour itself is read each frame.
                Color color = lineGroup.LineColor;
                color.a = Mathf.Lerp(startAlpha, destinationAlpha, lerp);
                lineGroup.LineColor = color;
            }

            // The end value is set outright so the fade always finishes exactly on it.
            Color finalColor = lineGroup.LineColor;
            finalColor.a = destinationAlpha;
            lineGroup.LineColor = finalColor;

            fadeRoutine = null;

            if (pool)
            {
                ObjectPool.PoolObject(gameObject);
                // The base colour is put back after pooling so a reused object is visible again.
                lineGroup.LineColor = lineGroup.initialColor;
            }
        }
    }
}
