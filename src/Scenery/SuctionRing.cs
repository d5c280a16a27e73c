/*
 * A pooled ring that, once OnSpawn is called, slides in a straight line from where it stands to
 * despawnPoint over two seconds. On arrival it raises ReachedDestination with its own GameObject
 * and then returns itself to the pool. At the same time its LineGroup colour fades in from
 * transparent over one second and then keeps fading out and back in. OnSpawn must come after the
 * ring is positioned, because Move captures the start position when it begins.
 */
using System;
using UnityEngine;
using Assets.Scripts.Rendering;
using Assets.Scripts.Utility;
using System.Collections;

namespace Assets.Scripts.Scenery
{
	[RequireComponent(typeof(LineGroup))]
	public class SuctionRing : MonoBehaviour
	{
		LineGroup lineGroup;
		public event Action<GameObject> ReachedDestination;

		public void OnSpawn(Vector3 despawnPoint)
		{
			lineGroup = GetComponent<LineGroup>();
			float travelTime = 2;
			StartCoroutine(Move(despawnPoint, travelTime));
			FadeIn(travelTime);
        }

		private IEnumerator Move(Vector3 despawnPoint, float travelTime) {
            float elapsed = 0;
            Vector3 startPos = transform.position;
			float t = 0;
            // Vector3.Lerp clamps t to 1, so the last frame places the ring exactly on
            // despawnPoint.
            while (t < 1)
			{
				yield return null;
                elapsed += Time.deltaTime;
				t = elapsed / travelTime;
                Vector3 newPosition = Vector3.Lerp(startPos, despawnPoint, t);
                transform.position = newPosition;
            };
            // Listeners are called before the object goes back to the pool.
            ReachedDestination?.Invoke(gameObject);
            ObjectPool.PoolObject(gameObject);
        }

		private void FadeIn(float travelTime)
		{
			float fadeTime = travelTime / 2;
            Color initialColor = lineGroup.initialColor;
            // Starts fully transparent at the LineGroup's own colour and fades toward its full
            // alpha.
            initialColor.a = 0;
            lineGroup.LineColor = initialColor;
            Color destinationColor = lineGroup.initialColor;
            StartCoroutine(Fade(fadeTime, initialColor, destinationColor));
        }

		private IEnumerator Fade(float time, Color initialColor, Color destinationColor) {
            float elapsed = 0;
			float t = 0;
            while (t < 1)
			{
				yield return null;
                elapsed += Time.deltaTime;
				t = elapsed / time;
                Color newColor = Color.Lerp(initialColor, destinationColor, t);
                lineGroup.LineColor = newColor;
            };
			// Restarts with the colours swapped, so the pulse keeps alternating for as long as the
			// coroutine keeps running.
			StartCoroutine(Fade(time, destinationColor, initialColor));
		}
	}
}
