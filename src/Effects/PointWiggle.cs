/*
 * Jitters the vertices of the required LineRenderer. On enable it snapshots every point and starts
 * one endless coroutine per point, skipping the point a LineAttachment reports, which stays fixed.
 * Each coroutine repeatedly picks a random target within maxWiggle of the snapshot position on x
 * and y, and on z when wiggleZ is set. It then moves the live point to that target over a random
 * time between the min and max wiggle times.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    [RequireComponent(typeof(LineRenderer))]
    public class PointWiggle : MonoBehaviour
    {
        private LineRenderer line;
        [SerializeField] private float maxWiggle;
        [SerializeField] private float minWiggleTime;
        [SerializeField] private float maxWiggleTime;
        [SerializeField] private bool wiggleZ = true;

        private void Awake()
        {
            line = GetComponent<LineRenderer>();
        }

        public void OnEnable()
        {
            //Get all point locations
            Vector3[] points = new Vector3[line.positionCount];
            // Targets are measured from this snapshot, not from the live point, so repeated
            // wiggles stay around the original shape instead of drifting.
            line.GetPositions(points);

            // -1 matches no index, so without a LineAttachment every point wiggles.
            int attachmentPointIndex = -1;
            var lineAttachment = GetComponent<Rendering.LineAttachment>();
            if (lineAttachment != null)
            {
                attachmentPointIndex = lineAttachment.GetAttachmentPointIndex();
            }

            //Start the wiggle routines
            for (int i = 0; i < points.Length; ++i)
            {
                if (i != attachmentPointIndex)
                {
                    // Each point gets its own coroutine and its own index, so points move
                    // independently with different timings.
                    StartCoroutine(WigglePoint(points[i], i));
                }                
            }
        }

        private IEnumerator WigglePoint(Vector3 originalPoint, int index)
        {
            while (true)
            {
                Vector3 destinationPos = new Vector3(originalPoint.x + Random.Range(-this.maxWiggle, maxWiggle),
                                                     originalPoint.y + Random.Range(-this.maxWiggle, maxWiggle),
                                                     wiggleZ ? originalPoint.z + Random.Range(-this.maxWiggle, maxWiggle) :
                                                     originalPoint.z);
                float wiggleTime = Random.Range(minWiggleTime, maxWiggleTime);
                // Starts from where the previous move left the point, so motion stays continuous
                // between targets.
                Vector3 point = line.GetPosition(index);
                Vector3 initialPos = point;

                float elapsed = 0f;
                // The duration is rerolled on every cycle.
                float time = Random.Range(minWiggleTime, maxWiggleTime);
                // Vector3.Lerp clamps t, so the point reaches destinationPos, give or take a float
                // rounding step that the approximate != allows, and the inner loop ends.
                while (point != destinationPos)
                {
                    yield return null;

                    elapsed += Time.deltaTime;
                    point = Vector3.Lerp(initialPos, destinationPos, elapsed / time);
                    // Each coroutine writes only its own index, so coroutines for different points
                    // never overwrite each other.
                    line.SetPosition(index, point);
                }
            }
        }
    }
}
