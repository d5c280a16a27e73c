/*
 * Attaches the resume and quit handlers on enable and removes them on disable, so they respond
 * only while the menu is shown. Resume toggles the pause, and quit swaps this menu for the quit
 * confirmation.
 */
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.UI.Menu
{
	public class PauseMenu : MonoBehaviour
	{
		[SerializeField]
		private Pauser pauser;
		[SerializeField]
		private Selectable resumeGameOption;
		[SerializeField]
		private Selectable quitGameOption;
		[SerializeField]
		private GameObject quitConfirm;

		public void OnEnable() {
			resumeGameOption.OnSelection += OnResumeGame;
			quitGameOption.OnSelection += OnQuit;
			// Each time the menu is enabled it is placed 65 units above the current camera's
			// height, keeping its own x and z.
			transform.position = new Vector3(transform.position.x, Player.Instance.CurrentCameraObj.transform.position.y + 65, transform.position.z);
		}

		public void OnDisable() {
			resumeGameOption.OnSelection -= OnResumeGame;
			quitGameOption.OnSelection -= OnQuit;
		}

		private void OnResumeGame(GameObject obj)
		{
			pauser.TogglePause();
		}

		private void OnQuit(GameObject obj)
		{
			quitConfirm.SetActive(true);
			// Deactivating this menu runs OnDisable, which removes its handlers while the
			// confirmation is up.
			gameObject.SetActive(false);
		}
	}
}
