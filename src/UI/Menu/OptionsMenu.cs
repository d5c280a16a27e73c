/*
 * Closes the options menu in two ways: cancel and apply both return to the main menu, while reset
 * scores opens the reset confirmation. CloseMenu blows up this menu and waits 0.5 s. If the next
 * menu is already active it cancels that menu's MenuDestroyer; otherwise it activates the menu.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI.Menu
{
	[RequireComponent(typeof(MenuDestroyer))]
	public class OptionsMenu : MonoBehaviour
	{
		[SerializeField]
		private Selectable cancelOption;
		[SerializeField]
		private Selectable applyOption;
		[SerializeField]
		private Selectable resetScoresOption;
		[SerializeField]
		private GameObject resetScoresConfirmation;
		[SerializeField]
		private GameObject mainMenu;

		private void Start()
		{
			cancelOption.OnSelection += OnClose;
			// Apply and cancel share the same handler and both lead back to the main menu.
			applyOption.OnSelection += OnClose;
			resetScoresOption.OnSelection += OnResetScores;
		}

		private void OnClose(GameObject obj)
		{
			StartCoroutine(CloseMenu(mainMenu));
		}

		private void OnResetScores(GameObject obj)
		{
			StartCoroutine(CloseMenu(resetScoresConfirmation));
		}

		private IEnumerator CloseMenu(GameObject nextMenu)
		{
			GetComponent<MenuDestroyer>().BlowUp();
			yield return new WaitForSeconds(0.5f);
			// A menu that is still active would ignore SetActive(true), so its MenuDestroyer is
			// cancelled instead.
			if (nextMenu.activeSelf)
			{
				nextMenu.GetComponent<MenuDestroyer>().Cancel();
			}
			else
			{
				nextMenu.SetActive(true);
			}
		}
	}
}
