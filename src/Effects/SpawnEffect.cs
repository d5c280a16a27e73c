/*
 * Animates pooled objects in and out. SpawnIn and SpawnOut both drop a pooled SpawnFlash at the
 * object's position first. SpawnIn then grows the object from zero to its current or overridden
 * uniform scale in 0.25 s. SpawnOut shrinks it to zero in 0.5 s with any collider off, then
 * returns it to the pool with its scale restored for the next use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Utility;
using Assets.Scripts.Game;

namespace Assets.Scripts.Effects
{
    public class SpawnEffect : MonoBehaviour
    {
        [SerializeField] private float spawnFlashScale;

        public void SpawnIn(float? scaleOverride = null)
        {
            DropSpawnFlash();

            // Read before ScaleUp zeroes the scale, so without an override the object grows back
            // to the size it had when this was called. For example, SpawnIn(3) grows it to (3, 3,
            // 3).
            Vector3 destinationScale = scaleOverride.HasValue ? new Vector3(scaleOverride.Value, scaleOverride.Value, scaleOverride.Value) : transform.localScale;
            StartCoroutine(ScaleUp(destinationScale));            
        }

        public void SpawnOut()
        {
            DropSpawnFlash();

            StartCoroutine(ScaleDown());
        }

        private IEnumerator ScaleUp(Vector3 destScale)
        {
            transform.localScale = Vector3.zero;

            float elapsed = 0f;
            float lerp = 0f;
            // Vector3.Lerp clamps t, so on the frame where lerp passes 1 the scale lands on
            // destScale and the loop stops.
            while (lerp < 1.0f)
            {
                yield return null;

                elapsed += Time.deltaTime;
                lerp = elapsed / 0.25f;

                transform.localScale = Vector3.Lerp(Vector3.zero, destScale, lerp);
            }
        }

        private IEnumerator ScaleDown()
        {
            // The collider is off while shrinking, so the vanishing object takes no collisions. It
            // is switched back on before pooling, so a reused object starts collidable.
            var collider = GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = false;
            }

            float elapsed = 0f;

            Vector3 initialScale = transform.localScale;
            Vector3 destScale = Vector3.zero;

            float lerp = 0f;
            while (lerp < 1.0f)
            {
                yield return null;

                elapsed += Time.deltaTime;
                lerp = elapsed / 0.5f;

                Vector3 scale = Vector3.Lerp(initialScale, destScale, lerp);
                transform.localScale = scale;
            }

            if (collider != null)
            {
                collider.enabled = true;
            }            

            ObjectPool.PoolObject(gameObject);
            // Restored after pooling, so the next SpawnIn without an override grows back to the
            // pre-shrink size instead of to zero.
            gameObject.transform.localScale = initialScale;
        }

        private void DropSpawnFlash()
        {
            GameObject poolObject = ObjectPool.GetObjectForType("SpawnFlash");

            // Parented to the GameManager, not to this object, so the flash stays where it was
            // dropped.
            poolObject.transform.parent = GameManager.Instance.transform;
            poolObject.transform.position = this.transform.position;

            poolObject.GetComponent<SpawnFlash>().Flash(spawnFlashScale);
        }
    }
}
