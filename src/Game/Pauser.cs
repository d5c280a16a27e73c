/*
 * Toggles pause on Escape or when TogglePause is called. Pausing hides every enabled Renderer and
 * Canvas on active objects under this one, pauses child AudioSources and sets Time.timeScale to 0.
 * Resuming undoes each of these steps and also hides the quit confirmation. The toggle is ignored
 * while the level interstitial or the game-over sign is showing.
 */
using Assets.Scripts.Rendering;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class Pauser : MonoBehaviour
    {
        [SerializeField]
        GameObject pausedNotice = null;

        [SerializeField]
        GameObject quitConfirm = null;

        [SerializeField]
        GameObject levelInterstitial = null;

        [SerializeField]
        GameOverText gameOverSign = null;

        void Start()
        {
            
        }

        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                TogglePause();
            }
        }

        public void TogglePause()
        {
            // Time.timeScale itself is the pause state. Any value above zero counts as running,
            // and resuming always sets it back to exactly 1.
            if (!levelInterstitial.activeSelf && !gameOverSign.gameObject.activeSelf)
            {
                if (Time.timeScale > 0.0f)
                {
                    // Renderers are hidden before pausedNotice is switched on. The notice's own
                    // renderers are therefore not caught in this pass, even if it sits under this
                    // object.
                    SetChildRenderersEnabled(false);
                    PauseChildAudio(true);
                    Time.timeScale = 0.0f;

                    pausedNotice.SetActive(true);
                    Player.Instance.HighlightCast = true;
                }
                else
                {
                    SetChildRenderersEnabled(true);
                    PauseChildAudio(false);
                    Time.timeScale = 1.0f;

                    pausedNotice.SetActive(false);
                    quitConfirm.SetActive(false);
                    Player.Instance.HighlightCast = false;
                }
            }
        }

        void SetChildRenderersEnabled(bool enable)
        {
            // Uses the default GetComponentsInChildren, so it covers this object and its active
            // descendants but skips inactive ones.
            Renderer[] allRenderers = GetComponentsInChildren<Renderer>();
            foreach(Renderer outliner in allRenderers)
            {
                outliner.enabled = enable;
            }

            Canvas[] allCanvases = GetComponentsInChildren<Canvas>();
            foreach(Canvas canvas in allCanvases)
            {
                canvas.enabled = enable;
            }
        }

        void PauseChildAudio(bool pause)
        {
            // Time.timeScale does not stop AudioSource playback, so child sources are paused and
            // resumed by hand.
            AudioSource[] children = GetComponentsInChildren<AudioSource>();
            foreach (AudioSource audio in children)
            {
                if (pause)
                {
                    audio.Pause();
                }
                else
                {
                    audio.UnPause();
                }
            }
        }
    }
}
