/*
 * Shows a scrolling text until timeToReturn seconds pass or the player fires, then hands control
 * back to the menu and deactivates itself. If the menu is still active, its MenuDestroyer's
 * blow-up is cancelled rather than the menu being reactivated. The fire handler is removed on
 * disable, and deactivating the object also stops the timer coroutine.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class ScrolltextController : MonoBehaviour
    {

        [SerializeField]
        private GameObject menuObject;
        [SerializeField]
        private float timeToReturn;

        public void OnEnable()
        {
            StartCoroutine(WaitForEndRoutine());
            Player.OnFire += ReturnToMenu;
        }

        public void OnDisable()
        {
            Player.OnFire -= ReturnToMenu;
        }

        private IEnumerator WaitForEndRoutine()
        {
            yield return new WaitForSeconds(timeToReturn);
            ReturnToMenu();
        }

        private void ReturnToMenu()
        {
            // An active menu may still be in its blow-up, so Cancel is used to stop it and bring
            // its children back.
            if (menuObject.activeSelf)
            {
                menuObject.GetComponent<MenuDestroyer>().Cancel();
            }
            else
            {
                menuObject.SetActive(true);
            }

            gameObject.SetActive(false);

        }

    }
}
