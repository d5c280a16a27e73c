/*
 * A confirmation dialog for resetting scores. Cancel blows up the dialog and, after 0.5 s, returns
 * to the options menu. Apply first resets the table through HighScores.InitDefaults, which reseeds
 * all ten entries with shuffled default initials and scores from 10000 down to 1000. It then blows
 * up the dialog, shows the confirmation message for one second and returns to the options menu.
 */
using Assets.Scripts.Save;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI.Menu
{
	[RequireComponent(typeof(MenuDestroyer))]
	public class ResetScoresConfirmation : MonoBehaviour
	{
		[SerializeField]
		private Selectable cancelOption;
		[SerializeField]
		private Selectable applyOption;
		[SerializeField]
		private GameObject optionsMenu;
		[SerializeField]
		private GameObject resetConfirmationMessage;

		private void Start()
		{
			cancelOption.OnSelection += OnCancel;
			applyOption.OnSelection += OnApply;
		}

		private void OnCancel(GameObject obj)
		{
			StartCoroutine(CancelRoutine());
		}

		private IEnumerator CancelRoutine()
		{
			GetComponent<MenuDestroyer>().BlowUp();
			yield return new WaitForSeconds(0.5f);
			ShowOptionsMenu();
		}

		private void ShowOptionsMenu()
		{
			// An options menu that is still active would ignore SetActive(true), so its
			// MenuDestroyer is cancelled instead.
			if (optionsMenu.activeSelf)
			{
				optionsMenu.GetComponent<MenuDestroyer>().Cancel();
			}
			else
			{
				optionsMenu.SetActive(true);
			}
		}

		private void OnApply(GameObject obj)
		{
			StartCoroutine(ApplyRoutine());
		}

		private IEnumerator ApplyRoutine()
		{
			// The scores are reset at once, before any animation plays. Only the V2 table is
			// rewritten, and since it now has entries, old V1 scores will not migrate back.
			HighScores.InitDefaults();
			GetComponent<MenuDestroyer>().BlowUp();
			resetConfirmationMessage.SetActive(true);
			yield return new WaitForSeconds(1);
			ShowOptionsMenu();
		}
	}
}
