/*
 * Runs the title screen. Start queues the title music and an announcement. Each enable then cycles
 * the title, high-score and crawl displays until the player fires. Firing hides the controller
 * models and beam, stops the cycle and blows up the title, then shortly after activates the menu
 * and lets the player fire and highlight. The static HighScoreFirst flag makes the next cycle open
 * on the high-score display.
 */
using System.Collections;
using Assets.Scripts.Rendering;
using Sound;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(MenuDestroyer))]
    public class TitleScreenEvents : MonoBehaviour
    {
        [SerializeField]
        private GameObject title;
        [SerializeField]
        private GameObject highScore;
        [SerializeField]
        private GameObject menuObj;
        [SerializeField]
        private GameObject crawl;
        
        private float time;

        /// <summary>
        /// CycleDisplays reads and then clears this flag, so it affects only the next cycle
        /// started.
        /// </summary>
        public static bool HighScoreFirst = false;

        private IEnumerator cycleRoutine;

        void Start()
        {
            MusicController.Current.QueueTrack("Main_Title_NoDrums");
            AnnouncerController.Current.PlayClip(Announcement.VecWars);
        }

        public void OnEnable()
        {
            transform.localScale = Vector3.one;
            Player.OnFire += OnFire;
            cycleRoutine = CycleDisplays();
            StartCoroutine(cycleRoutine);


            ControllerModelToggler.Instance.SetControllersVisible(true);
            StartCoroutine(EnableTargetBeamDelayed());
        }

        private IEnumerator EnableTargetBeamDelayed()
        {
            yield return null;
            ControllerTargetBeam.Instance.SetLineVisibility(true);
        }

        public void OnDisable()
        {
            Player.OnFire -= OnFire;
        }

        IEnumerator CycleDisplays()
        {
            // The displays start switching one frame after enable.
            yield return null;
            var wait = new WaitForSeconds(10);
            // The crawl, at index 2, stays up for 53 seconds; the other two displays stay up for
            // 10 seconds each.
            var crawlWait = new WaitForSeconds(53);
            GameObject[] displays;
            if (HighScoreFirst)
            {
                displays = new GameObject[]{highScore, title, crawl};
                HighScoreFirst = false;
            }
            else
            {
                displays = new GameObject[]{title, highScore, crawl};
            }
            int curIndex = 0;
            for (;;)
            {
                displays[curIndex].SetActive(true);
                // The gibber list is rebuilt whenever a display changes, so BlowUp works from the
                // current set of children.
                GetComponent<MenuDestroyer>().Refresh();
                if (curIndex == 2)
                {
                    yield return crawlWait;
                }
                else
                {
                    yield return wait;
                }
                displays[curIndex].SetActive(false);
                // After the crawl, the cycle wraps back to the first display.
                if (++curIndex == displays.Length)
                {
                    curIndex = 0;
                }
            }
        }

        private void OnFire()
        {
            // Unsubscribing first means further fire events during the blow-up do nothing;
            // OnEnable subscribes again when the screen is shown.
            Player.OnFire -= OnFire;

            ControllerModelToggler.Instance.SetControllersVisible(false);
            ControllerTargetBeam.Instance.SetLineVisibility(false);

            // The stored enumerator is the one started in OnEnable, so exactly that cycle stops.
            StopCoroutine(cycleRoutine);
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            GetComponent<MenuDestroyer>().BlowUp(1.5f);
            // The menu appears 0.25 seconds into the 1.5-second blow-up, so the two overlap.
            yield return new WaitForSeconds(0.25f);
            menuObj.SetActive(true);
            Player.Instance.CanFire = true;
            Player.Instance.HighlightCast = true;
        }
    }
}
