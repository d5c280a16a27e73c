/*
 * Whenever enabled, sets a uniform scale of startScale and tweens it linearly toward endScale over
 * time seconds, one step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    public class Scaler : MonoBehaviour
    {
        [SerializeField] private float startScale;
        [SerializeField] private float endScale;
        [SerializeField] private float time;

        public void OnEnable()
        {
            StartCoroutine(ScaleRoutine());
        }

        private IEnumerator ScaleRoutine()
        {
            transform.localScale = new Vector3(startScale, startScale, startScale);

            float elapsed = 0f;

            // If startScale equals endScale, the loop body never runs. Otherwise Mathf.Lerp clamps
            // t, which holds the value at endScale once time seconds have passed.
            while (transform.localScale.x != endScale)
            {
                yield return null;

                elapsed += Time.deltaTime;
                float lerp = elapsed / time;

                float scale = Mathf.Lerp(startScale, endScale, lerp);

                transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }
}
