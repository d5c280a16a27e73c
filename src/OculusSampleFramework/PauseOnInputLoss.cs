using UnityEngine;

namespace OculusSampleFramework
{
	public class PauseOnInputLoss : MonoBehaviour
	{
		void Start()
		{
			OVRManager.InputFocusAcquired += OnInputFocusAcquired;
			OVRManager.InputFocusLost += OnInputFocusLost;
		}

		void OnInputFocusLost()
		{
			// Freezes scaled time, and anything driven by Time.deltaTime, until focus returns.
			Time.timeScale = 0;
		}

		void OnInputFocusAcquired()
		{
			Time.timeScale = 1;
		}
	}
}
