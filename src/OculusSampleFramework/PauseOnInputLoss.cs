/*
 * Freezes game time while input focus is lost and restores the earlier time scale when focus
 * returns. It subscribes on Start and unsubscribes on destroy.
 */
using UnityEngine;

namespace OculusSampleFramework
{
	public class PauseOnInputLoss : MonoBehaviour
	{
		private float timeScaleBeforeLoss = 1;

		void Start()
		{
			OVRManager.InputFocusAcquired += OnInputFocusAcquired;
			OVRManager.InputFocusLost += OnInputFocusLost;
		}

		void OnDestroy()
		{
			OVRManager.InputFocusAcquired -= OnInputFocusAcquired;
			OVRManager.InputFocusLost -= OnInputFocusLost;
		}

		void OnInputFocusLost()
		{
			// The scale is saved before zeroing so that regaining focus can restore it.
			timeScaleBeforeLoss = Time.timeScale;
			Time.timeScale = 0;
		}

		void OnInputFocusAcquired()
		{
			// A game paused from its menu stays paused.
			Time.timeScale = timeScaleBeforeLoss;
		}
	}
}
