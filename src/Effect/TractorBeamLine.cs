/*
 * Makes the object pulse in size. On enable it jumps to a random uniform scale between 0.66 and 1.
 * Update then eases it toward a new random target over a random span of 0.25 to 1 second, and
 * starts another cycle once that target is reached.
 */
using UnityEngine;

namespace Assets.Scripts.Effect
{
    public class TractorBeamLine : MonoBehaviour
    {
        private static readonly float MIN_SCALE = 0.66f;
        private static readonly float MAX_SCALE = 1.0f;
        private static readonly float MIN_SCALE_TIME = 0.25f;
        private static readonly float MAX_SCALE_TIME = 1.0f;

        private float initialScale;
        private float destinationScale;

        private float elapsed;
        private float currentScaleTime;

        public void OnEnable()
        {
            SetScale(Random.Range(MIN_SCALE, MAX_SCALE));
            StartNewCycle();
        }

        private void SetScale(float scale)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }

        private void StartNewCycle()
        {
            elapsed = 0f;
            currentScaleTime = Random.Range(MIN_SCALE_TIME, MAX_SCALE_TIME);
            // Each new cycle starts from the current scale, so one cycle joins the next without a
            // jump.
            initialScale = transform.localScale.x;
            destinationScale = Random.Range(MIN_SCALE, MAX_SCALE);
        }

        public void Update()
        {
            elapsed += Time.deltaTime;
            float lerp = elapsed / currentScaleTime;
            if (lerp > 1.0f) { lerp = 1.0f; }
            // Smoothstep, 3t² - 2t³, eases in and out. For example t = 0.25 becomes 0.15625, while
            // t = 0.5 stays 0.5.
            lerp = lerp * lerp * (3.0f - 2.0f * lerp);

            float scale = Mathf.Lerp(initialScale, destinationScale, lerp);
            SetScale(scale);

            if (scale == destinationScale)
            {
                StartNewCycle();
            }
        }
    }
}
