/*
 * Shows a brief flash that faces the player's camera and shrinks from its stored scale to zero
 * over flashTime seconds, rolling to a random angle every frame. If the player or its camera is
 * missing on enable, nothing is shown or started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    public class ExplosionFlash : MonoBehaviour
    {
        [SerializeField] private float flashTime;

        private Vector3 startScale;

        public void Awake()
        {
            // Stored once, so each reuse restarts from the prefab scale rather than from the zero
            // the last flash ended at.
            startScale = this.transform.localScale;
        }

        public void OnEnable()
        {
            if (Player.Instance != null &&
                Player.Instance.CurrentCameraObj != null)
            {
                transform.localScale = startScale;
                transform.LookAt(Player.Instance.CurrentCameraObj.transform);

                StartCoroutine(Flash());
            }            
        }

        private IEnumerator Flash()
        {
            Vector3 startScale = transform.localScale;

            float elapsed = 0f;
            Vector3 rot = this.transform.localRotation.eulerAngles;
            // Vector3.Lerp clamps t. Once elapsed passes flashTime the result is start + (-start),
            // which is exactly zero, so the loop ends.
            while (!transform.localScale.Equals(Vector3.zero))
            {
                yield return null;

                elapsed += Time.deltaTime;
                float lerp = elapsed / flashTime;

                Vector3 scale = Vector3.Lerp(startScale, Vector3.zero, lerp);
                transform.localScale = scale;
                rot.z = Random.Range(0, 360);
                transform.localEulerAngles = rot;
            }
        }
    }
}
