/*
 * Starts a new game from the title menu at one of three difficulties, each setting a start level
 * and a score bonus in static fields. Any choice blows up the menu and fades the title. After half
 * a second it loads the Game scene additively and unloads the title screen.
 */
using System.Collections;
using Assets.Scripts.Rendering;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI.Menu
{
    [RequireComponent(typeof(MenuDestroyer))]
    public class LevelSelector : MonoBehaviour
    {

        /// <summary>
        /// These are static, so they keep their values after this scene is unloaded.
        /// </summary>
        public static int StartLevel = 1;
        public static int Bonus = 0;

        [SerializeField]
        private Selectable easy;
        [SerializeField]
        private Selectable medium;
        [SerializeField]
        private Selectable hard;
        [SerializeField]
        private Fader titleFader;

        void Start()
        {
            easy.OnSelection += OnEasy;
            medium.OnSelection += OnMedium;
            hard.OnSelection += OnHard;
        }

        private void OnEasy(GameObject obj)
        {
            StartLevel = 1;
            Bonus = 0;

            StartCoroutine(OnNewGameCo());
        }

        private void OnMedium(GameObject obj)
        {
            StartLevel = 5;
            Bonus = 15000;

            StartCoroutine(OnNewGameCo());
        }

        private void OnHard(GameObject obj)
        {
            StartLevel = 9;
            Bonus = 40000;

            StartCoroutine(OnNewGameCo());
        }

        private IEnumerator OnNewGameCo()
        {
            GetComponent<MenuDestroyer>().BlowUp();
            titleFader.FadeOut(0.5f, false);
            // The 0.5-second wait matches the fade duration above, so the scene switch begins as
            // the fade finishes.
            yield return new WaitForSeconds(0.5f);
            Player.Instance.HighlightCast = false;
            // Game is added next to the scenes already loaded instead of replacing them, and only
            // the title scene is then removed.
            SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync("Title Screen");
        }
    }
}
