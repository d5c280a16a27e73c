using System.Collections;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    /// <summary>
    /// Grows from nothing to the given scale and shrinks back over flashTime, then returns to the
    /// pool.
    /// </summary>
    public class SpawnFlash : MonoBehaviour
    {
        [SerializeField]
        private float flashTime = 0.25f;

        public void Flash(float scale)
        {
            StartCoroutine(FlashRoutine(scale));
        }

        private IEnumerator FlashRoutine(float scale)
        {
            // Half the time growing, half shrinking.
            float halfTime = flashTime / 2;

            transform.localScale = Vector3.zero;

            float elapsed = 0f;
            float lerp = 0f;
            while (lerp < 1.0f)
            {
                yield return null;

                elapsed += Time.deltaTime;
                lerp = elapsed / halfTime;

                // Mathf.Lerp clamps, so the last step lands exactly on the full scale.
                float s = Mathf.Lerp(0f, scale, lerp);
                transform.localScale = new Vector3(s, s, s);
            }

            elapsed = 0f;
            lerp = 0f;
            while (lerp < 1.0f)
            {
                yield return null;

                elapsed += Time.deltaTime;
                lerp = elapsed / halfTime;

                float s = Mathf.Lerp(scale, 0f, lerp);
                transform.localScale = new Vector3(s, s, s);
            }

            ObjectPool.PoolObject(gameObject);
        }
    }
}
