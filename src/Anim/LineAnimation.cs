using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Anim
{
	public class LineAnimation : MonoBehaviour
	{
		[SerializeField]
		private LineAnimationState[] states;

		private IEnumerator transitionRoutine;

		public void CopyPointsFromLineRenderer(int state, int line)
		{
			states[state].CopyPointsFromLineRenderer(line);
		}

		public void CopyPointsFromLineRenderers(int state)
		{
			states[state].CopyPointsFromLineRenderers();
		}

		public void ApplyState(int state)
		{
			states[state].Apply();
		}

		public void ApplyState(string state)
		{
			GetStateByName(state).Apply();
		}

		public void TransitionToState(string stateName, float time)
		{
			LineAnimationState animState=GetStateByName(stateName);
			if(animState==null)
			{
				Debug.LogError("Unable to find animation state with name "+stateName);
				return;
			}
			// Only one transition runs at a time; a new call stops the old one.
			if(transitionRoutine!=null)
			{
				StopCoroutine(transitionRoutine);
			}
			transitionRoutine=transition(animState, time);
			StartCoroutine(transitionRoutine);
		}

		/// <summary>
		/// Returns the first state whose name matches exactly, or null if none does.
		/// </summary>
		public LineAnimationState GetStateByName(string stateName)
		{
			LineAnimationState state=null;
			foreach(LineAnimationState s in states)
			{
				if(s.Name.Equals(stateName))
				{
					state=s;
					break;
				}
			}
			return state;
		}

		private IEnumerator transition(LineAnimationState state, float time)
		{
			float elapsed=0.0f;
			// Start points come from the renderers as they are now, so a transition that
			// interrupts another continues from where the lines are.
			state.CaptureInitialPositions();
			while(elapsed<time)
			{
				// Yields first, so the first change lands a frame later; t is clamped so the last
				// step hits the target exactly. With time 0 the loop never runs, and the target is
				// applied below.
				yield return null;
				elapsed+=Time.deltaTime;
				float t=elapsed/time;
				t=Mathf.Min(1.0f, t);
				state.Lerp(t);
			}
			state.Lerp(1.0f);
			transitionRoutine=null;
		}
	}
}
