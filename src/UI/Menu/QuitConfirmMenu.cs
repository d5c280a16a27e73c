/*
 * Subscribes its yes and no handlers only while enabled. Yes leaves the game for the title screen,
 * and no returns to the pause menu.
 */
using Assets.Scripts.Game;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI.Menu
{
	public class QuitConfirmMenu : MonoBehaviour
	{
		[SerializeField]
		private Selectable yesOption;
		[SerializeField]
		private Selectable noOption;
		[SerializeField]
		private GameObject pauseMenu;

		public void OnEnable() {
			yesOption.OnSelection += OnYes;
			noOption.OnSelection += OnNo;
		}

		public void OnDisable() {
			yesOption.OnSelection -= OnYes;
			noOption.OnSelection -= OnNo;
		}

		private void OnYes(GameObject obj)
		{
			// Time scale is reset to normal and the player stops levitating before the scenes
			// change.
			Time.timeScale = 1;
			Player.Instance.StopLevitating();
			// Makes "Master" the active scene before "Game" is unloaded, then loads the title
			// screen additively alongside it.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName("Master"));
			SceneManager.LoadSceneAsync("Title Screen", LoadSceneMode.Additive);
			SceneManager.UnloadSceneAsync("Game");
		}

		private void OnNo(GameObject obj)
		{
			pauseMenu.SetActive(true);
			gameObject.SetActive(false);
		}
	}
}
