/*
 * A named, serializable set of per-line states that passes each call (copy, apply, capture, blend)
 * to each of its lines in array order. A single name can therefore select a whole pose for several
 * line renderers.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Anim
{
	[Serializable]
	public class LineAnimationState
	{
		[SerializeField]
		public string Name;

		[SerializeField]
		private IndividualLineState[] lines;

		private void Start()
		{
		}
		private void Update()
		{
		}

		public void CopyPointsFromLineRenderer(int line)
		{
			lines[line].CopyPointsFromLineRenderer();
		}

		public void CopyPointsFromLineRenderers()
		{
			foreach(IndividualLineState ls in lines)
			{
				ls.CopyPointsFromLineRenderer();
			}
		}

		public void Apply()
		{
			foreach(IndividualLineState ls in lines)
			{
				ls.Apply();
			}
		}

		public void CaptureInitialPositions()
		{
			foreach(IndividualLineState ls in lines)
			{
				ls.CaptureInitialPositions();
			}
		}

		/// <summary>
		/// The same t reaches each line, so all lines move in step.
		/// </summary>
		public void Lerp(float t)
		{
			foreach(IndividualLineState ls in lines)
			{
				ls.Lerp(t);
			}
		}
	}
}
