/*
 * Holds one line renderer's target points and blends the renderer toward them. The targets are
 * copied from the renderer or set in the inspector. CaptureInitialPositions then stores the
 * current positions as the start, and Lerp writes interpolated positions back.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Anim
{
	[Serializable]
	public class IndividualLineState
	{
		[SerializeField]
		private LineRenderer lineRenderer;

		[SerializeField]
		private Vector3[] points;

		private Vector3[] initialPositions;

		public void CopyPointsFromLineRenderer()
		{
			if(lineRenderer!=null)
			{
				Debug.Log("Copying line renderer from "+lineRenderer.name);
				points=new Vector3[lineRenderer.positionCount];
				lineRenderer.GetPositions(points);
			}
			else
			{
				Debug.Log("No line renderer so nothing to copy.");
			}
		}

		public void Apply()
		{
			lineRenderer.SetPositions(points);
		}

		public void CaptureInitialPositions()
		{
			initialPositions=new Vector3[lineRenderer.positionCount];
			lineRenderer.GetPositions(initialPositions);
		}

		public void Lerp(float t)
		{
			// Lerp needs CaptureInitialPositions to have run first. If the start count differs
			// from the target count (for example 4 captured against 5 stored), it logs an error
			// and leaves the line unchanged.
			if(initialPositions.Length!=points.Length)
			{
				Debug.LogError("Disparity between actual and expected points for line "+lineRenderer.gameObject.name);
				return;
			}
			Vector3[] newPoints=new Vector3[points.Length];
			for (int i=0; i<points.Length; ++i)
			{
				newPoints[i]=Vector3.Lerp(initialPositions[i], points[i], t);
			}
			lineRenderer.SetPositions(newPoints);
		}
	}
}
