/*
 * Draws a mountain skyline along the floor line held by this object's LineRenderer. Generate
 * returns the previous mountains to the object pool and then walks the floor points with random
 * forward skips. At each start point it builds a chain of peaks that alternate up and down, and
 * closes the chain on a later floor point. Each chain becomes a pooled "Mountain" line parented to
 * this object and coloured LandscapeColor, and tall peaks may also get an extra line down to the
 * floor. Generation runs on every enable. The first OnEnable happens before Start, so Instance is
 * still unset during the first Generate.
 */
using Assets.Scripts.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Scenery
{
	// Assumes the LineRenderer is already generated
	[RequireComponent(typeof(LineRenderer))]
	[RequireComponent(typeof(Rendering.LineGroup))]
	public class MountainGenerator : MonoBehaviour
	{
		public static MountainGenerator Instance { get; private set; }
		private List<GameObject> mountains = new List<GameObject>();
		/// <summary>
		/// This static colour is read on every Generate and shared by all instances, so it must be
		/// set before the object is enabled.
		/// </summary>
		public static Color LandscapeColor;

		public void Start()
		{
			Instance = this;
		}

		public void OnEnable()
		{
			Generate();
		}

		public void Generate()
		{
			// Returning the old segments first stops repeated enables from stacking new mountains
			// on top of old ones.
			foreach (var mountain in mountains)
			{
				ObjectPool.PoolObject(mountain);
			}
			mountains.Clear();

			LineRenderer lineRenderer = GetComponent<LineRenderer>();
			lineRenderer.startColor = lineRenderer.endColor = LandscapeColor;
			var floorPoints = new Vector3[lineRenderer.positionCount];
			lineRenderer.GetPositions(floorPoints);

			int idx = 0;
			List<Vector3> mountainPoints = new List<Vector3>();
			// Stops once fewer than ten floor points remain past idx.
			while (idx < floorPoints.Length - 10)
			{
				idx += Random.Range(0, 5);
				Vector3 point = floorPoints[idx];
				mountainPoints.Add(point);
				// ensure first mountain always goes upwards
				bool goesUp = true;
				int stepsTaken;
				do
				{
					stepsTaken = Random.Range(1, 6);
					idx += stepsTaken;
					float yChange;
					// An up step climbs 50–300 above the previous point. A down step drops between
					// 25 and (previous y − 20): from a height of 200 it lands between 20 and 175.
					if (goesUp) yChange = mountainPoints[mountainPoints.Count - 1].y + Random.Range(50.0f, 300.0f);
					else yChange = mountainPoints[mountainPoints.Count - 1].y - Random.Range(25.0f, (mountainPoints[mountainPoints.Count - 1].y) - 20.0f);
					point = new Vector3(floorPoints[idx].x, yChange, floorPoints[idx].z);
					mountainPoints.Add(point);
					// possibly spawn a shadow, but only if we're still continuing the mountain
					if (point.y > 100f && idx < floorPoints.Length - 5 && Random.Range(0f, 1f) < 0.66f && mountainPoints.Count > 1 &&stepsTaken > 2)
					{
						// The shadow starts 1 to stepsTaken−1 floor points back, because the
						// integer Random.Range excludes its maximum.
						CreateMountainSegment(new Vector3[] { floorPoints[idx - UnityEngine.Random.Range(1, stepsTaken)], point });
					}
					goesUp = !goesUp;
				} while (Random.Range(0.0f, 1.0f) < 0.5f && idx < floorPoints.Length - 5);
				stepsTaken = Random.Range(1, 6);
				idx += stepsTaken;
				// Clamps the closing point to the last floor point. stepsTaken then becomes zero
				// or negative, which blocks the closing shadow below.
				if (idx >= floorPoints.Length)
				{
					stepsTaken = floorPoints.Length - 1 - idx;
					idx = floorPoints.Length - 1;
				}
				point = floorPoints[idx];
				mountainPoints.Add(point);
				CreateMountainSegment(mountainPoints.ToArray());
				// Count−2 is the last peak, just before the floor point that closes the chain.
				if (mountainPoints[mountainPoints.Count - 2].y > 100f && Random.Range(0f, 1f) < 0.66f && stepsTaken > 2)
				{
					CreateMountainSegment(new Vector3[] { floorPoints[idx - UnityEngine.Random.Range(1, stepsTaken)], mountainPoints[mountainPoints.Count - 2] });
				}
				mountainPoints.Clear();
			}

			GetComponent<Rendering.LineGroup>().Refresh();
		}

		private void CreateMountainSegment(Vector3[] points)
		{
			var gameObj = ObjectPool.GetObjectForType("Mountain", null);
			gameObj.transform.parent = transform;
			gameObj.transform.localPosition = Vector3.zero;
			var lineRenderer = gameObj.GetComponent<LineRenderer>();

			lineRenderer.positionCount = points.Length;
			lineRenderer.SetPositions(points);

			lineRenderer.startColor = lineRenderer.endColor = LandscapeColor;
			mountains.Add(gameObj);
		}
	}
}
