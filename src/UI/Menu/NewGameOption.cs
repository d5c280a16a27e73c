/*
 * When selected, blows up the parent menu, turns off the player's highlight cast and waits 1.25 s.
 * It then loads the "Game" scene additively and unloads "Title Screen".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI.Menu
{
	[RequireComponent(typeof(Selectable))]
	public class NewGameOption : MonoBehaviour
	{
		private void Start()
		{
			GetComponent<Selectable>().OnSelection += OnSelection;
		}

		private void OnSelection(GameObject obj)
		{
			StartCoroutine(SelectCo());
		}

		private IEnumerator SelectCo()
		{
			// The parent object must carry a MenuDestroyer.
			transform.parent.GetComponent<MenuDestroyer>().BlowUp();
			Player.Instance.HighlightCast = false;
			yield return new WaitForSeconds(1.25f);
			SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
			SceneManager.UnloadSceneAsync("Title Screen");
		}
	}
}
