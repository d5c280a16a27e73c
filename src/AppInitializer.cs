/*
 * Applies saved settings at startup: Awake checks the stored resolution against the display's
 * supported list and loads the title scene when it is alone, then Start applies bloom and the two
 * mixer volumes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using Assets.Scripts.Rendering;
using Assets.Scripts.Save;

namespace Assets.Scripts {

  public class AppInitializer : MonoBehaviour {
    [SerializeField] AudioMixer audioMixer;
    void Awake() {
      // ensure that the screen resolution is supported;        
      var oldResolution = Preferences.GetResolution();
      // Stays null unless the saved resolution equals one of Screen.resolutions.
      Resolution? resolution = null;
      foreach (var r in Screen.resolutions) {
        if (r.Equals(oldResolution)) {
          resolution = oldResolution;
        }
      }
      // use the current resolution if saved resolution setting is not supported
      if (!resolution.HasValue) {
        resolution = Screen.currentResolution;
        Preferences.SetResolution(resolution.Value);
      }

      Screen.SetResolution(resolution.Value.width, resolution.Value.height, Preferences.GetFullScreen(),
                           resolution.Value.refreshRate);

      // The title scene is loaded additively only while exactly one scene is open.
      if (SceneManager.sceneCount == 1) {
        SceneManager.LoadSceneAsync("Title Screen", LoadSceneMode.Additive);
      }
    }

    void Start() {
      PostProcessingController.Instance.SetBloom(Preferences.GetBloom());
      // SetFloat only affects parameters exposed on the mixer under these names.
      audioMixer.SetFloat("SfxVol", Preferences.GetSfxMixerVolume());
      audioMixer.SetFloat("MusicVol", Preferences.GetMusicMixerVolume());
    }
  }
}
