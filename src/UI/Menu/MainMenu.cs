/*
 * Wires the five main-menu options through their Selectables. Each handler starts a coroutine that
 * first blows up this menu with its MenuDestroyer and then waits so the effect can play. After the
 * wait it shows the level selection, options, instructions or credits object, or quits the
 * application. Options is handled differently: if that menu is still active, its MenuDestroyer is
 * cancelled instead of the object being activated.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI.Menu
{
	[RequireComponent(typeof(MenuDestroyer))]
	public class MainMenu : MonoBehaviour
	{
		[SerializeField]
		private Selectable newGameOption;
		[SerializeField]
		private Selectable optionsOption;
		[SerializeField]
		private Selectable howToPlayOption;
		[SerializeField]
		private Selectable creditsOption;
		[SerializeField]
		private Selectable exitOption;
		[SerializeField]
		private GameObject optionsMenu;
		[SerializeField]
		private GameObject instructionsObject;
		[SerializeField]
		private GameObject creditsObject;
		[SerializeField]
		private GameObject levelSelectionObject;

		private void Start()
		{
			// Subscribed once in Start and never removed, so the handlers stay attached for the
			// component's lifetime.
			newGameOption.OnSelection += OnNewGame;
			optionsOption.OnSelection += OnOptions;
			howToPlayOption.OnSelection += OnInstructions;
			creditsOption.OnSelection += OnCredits;
			exitOption.OnSelection += OnExit;
		}

		private void OnNewGame(GameObject obj)
		{
			StartCoroutine(OnNewGameCo());
		}

		private IEnumerator OnNewGameCo()
		{
			GetComponent<MenuDestroyer>().BlowUp();
			yield return new WaitForSeconds(0.5f);
			levelSelectionObject.SetActive(true);
		}

		private void OnOptions(GameObject obj)
		{
			StartCoroutine(OnOptionsCo());
		}

		private IEnumerator OnOptionsCo()
		{
			GetComponent<MenuDestroyer>().BlowUp();
			yield return new WaitForSeconds(0.5f);
			// SetActive(true) on an object that is already active does nothing, so an options menu
			// that is still showing has its MenuDestroyer cancelled instead.
			if (optionsMenu.activeSelf)
			{
				optionsMenu.GetComponent<MenuDestroyer>().Cancel();
			}
			else
			{
				optionsMenu.SetActive(true);
			}
		}

		private void OnExit(GameObject obj)
		{
			StartCoroutine(OnExitCo());
		}

		private IEnumerator OnExitCo()
		{
			GetComponent<MenuDestroyer>().BlowUp();
			// The player's highlight cast is turned off before quitting, and the wait is longer
			// (0.75 s) than for the other options.
			Player.Instance.HighlightCast = false;
			yield return new WaitForSeconds(0.75f);
			// Application.Quit has no effect when running in the Unity editor.
			Application.Quit();
		}

		private void OnInstructions(GameObject obj)
		{
			StartCoroutine(OnInstructionsCo());
		}

		private IEnumerator OnInstructionsCo()
		{
			GetComponent<MenuDestroyer>().BlowUp();
			yield return new WaitForSeconds(0.5f);
			instructionsObject.SetActive(true);
		}

		private void OnCredits(GameObject obj)
		{
			StartCoroutine(OnCreditsCo());
		}

		private IEnumerator OnCreditsCo()
		{
			GetComponent<MenuDestroyer>().BlowUp();
			yield return new WaitForSeconds(0.5f);
			creditsObject.SetActive(true);
		}
	}
}
