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
            yield return ScaleRoutine(0f, scale, halfTime);
            yield return ScaleRoutine(scale, 0f, halfTime);

            ObjectPool.PoolObject(gameObject);
        }

        private IEnumerator ScaleRoutine(float from, float to, float time)
        {
            float elapsed = 0f;
            float lerp = 0f;
            while (lerp < 1.0f)
            {
                yield return null;

                elapsed += Time.deltaTime;
                lerp = elapsed / time;

                // Mathf.Lerp clamps, so the last step lands exactly on the end scale.
                float s = Mathf.Lerp(from, to, lerp);
                transform.localScale = new Vector3(s, s, s);
            }
        }
    }
}
