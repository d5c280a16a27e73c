/*
 * A pooled ring that, once OnSpawn is called, slides from its current position to despawnPoint
 * over four seconds and then returns itself to the pool. Meanwhile its LineGroup colour fades in
 * from transparent over two seconds and then keeps alternating. Both loops stop on reaching their
 * target value rather than by counting time.
 */
using UnityEngine;
using Assets.Scripts.Rendering;
using Assets.Scripts.Utility;
using System.Collections;

namespace Assets.Scripts.Scenery
{
	[RequireComponent(typeof(LineGroup))]
	public class WarpRing : MonoBehaviour
	{
		LineGroup lineGroup;

		public void OnSpawn(Vector3 despawnPoint)
		{
			lineGroup = GetComponent<LineGroup>();
			float travelTime = 4;
			StartCoroutine(Move(despawnPoint, travelTime));
			FadeIn(travelTime);
        }

		private IEnumerator Move(Vector3 despawnPoint, float travelTime) {
            float elapsed = 0;
            Vector3 startPos = transform.position;
            // Ends when the ring reaches despawnPoint. Lerp clamps the fraction at 1, so once
            // elapsed passes travelTime the position equals the target and the next check exits;
            // Unity's Vector3 inequality is approximate.
            while (transform.position != despawnPoint) {
            	yield return null;
                elapsed += Time.deltaTime;
                Vector3 newPosition = Vector3.Lerp(startPos, despawnPoint, elapsed / travelTime);
                transform.position = newPosition;
            }
            ObjectPool.PoolObject(gameObject);
        }

		private void FadeIn(float travelTime)
		{
			// Half the travel time: two seconds for each fade in or out.
			float fadeTime = travelTime / 2;
            Color initialColor = lineGroup.initialColor;
            initialColor.a = 0;
            lineGroup.LineColor = initialColor;
            Color destinationColor = lineGroup.initialColor;
            StartCoroutine(Fade(fadeTime, initialColor, destinationColor));
        }

		private IEnumerator Fade(float time, Color initialColor, Color destinationColor) {
            float elapsed = 0;
            // Color.Equals compares exactly. Color.Lerp clamps at 1, so once elapsed reaches time
            // the colour equals destinationColor exactly and the loop exits.
            while (!lineGroup.LineColor.Equals(destinationColor)) {
                yield return null;
                elapsed += Time.deltaTime;
                Color newColor = Color.Lerp(initialColor, destinationColor, elapsed / time);
                lineGroup.LineColor = newColor;
            };
			StartCoroutine(Fade(time, destinationColor, initialColor));
		}
	}
}
