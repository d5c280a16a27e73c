/*
 * Tests the start-up path from a loading screen through Master to Title Screen. Each test saves
 * preferences first, then calls Start, so start-up reads them. Start registers the display modes
 * and hooks scene loading before anything loads. When Master loads, the hook builds an inactive
 * AppInitializer object with a PostProcessingController and this test's AudioMixer, then activates
 * it. The asserts then read the screen, the preferences, the loaded scenes, the bloom field and
 * the mixer to check which settings were applied.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Rendering;
using Assets.Scripts.Save;
using Assets.Scripts.UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Loading scene, then Master (AppInitializer), then Title Screen.</summary>
    public class StartTests : EngineTest
    {
        /// <summary>
        /// The display offers these three modes, and Hd60 is passed as the current mode. Hd60 and
        /// Hd144 differ only in refresh rate.
        /// </summary>
        static readonly Resolution Hd60 = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        static readonly Resolution Hd144 = new Resolution { width = 1920, height = 1080, refreshRate = 144 };
        static readonly Resolution Small60 = new Resolution { width = 1280, height = 720, refreshRate = 60 };

        /// <summary>
        /// The test creates the mixer itself so it can read back the volumes that AppInitializer
        /// writes into it.
        /// </summary>
        readonly AudioMixer mixer = new AudioMixer();
        PostProcessingController post;

        /// <summary>
        /// The display modes are set and the scene hook is subscribed before the loading screen
        /// exists, so the Master load cannot be missed.
        /// </summary>
        void Start()
        {
            EngineHost.SetDisplayModes(new[] { Small60, Hd60, Hd144 }, Hd60);
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Master")
                {
                    // The object stays inactive until its components' fields are set, so
                    // AppInitializer sees the mixer when it wakes.
                    var master = Inactive("AppInitializer");
                    post = Add<PostProcessingController>(master);
                    Add<AppInitializer>(master, ("audioMixer", mixer));
                    master.SetActive(true);
                }
            };
            new GameObject("Loading Screen").AddComponent<LoadingScreen>();
            // The asserts expect both Master and Title Screen to be loaded after these ten frames.
            EngineHost.Step(10);
        }

        static string[] LoadedScenes() =>
            Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name).ToArray();

        [Fact]
        public void UnlistedSavedResolutionFallsBackToCurrentAndSettingsApply()
        {
            // Same size as a listed mode, but a refresh rate the display doesn't offer.
            Preferences.SetResolution(new Resolution { width = 1280, height = 720, refreshRate = 75 });
            Preferences.SetFullScreen(FullScreenMode.Windowed);
            Preferences.SetBloom(3);
            Preferences.SetSfxVolume(10);
            Preferences.SetMusicVolume(0);

            Start();

            // 1280x720 at 75 Hz is not among the offered modes, so the current mode Hd60 is used
            // and also written back to preferences.
            Assert.Equal(Hd60, Screen.currentResolution);
            Assert.Equal(Hd60, Preferences.GetResolution());
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal(new[] { "Master", "Title Screen" }, LoadedScenes());
            // Bloom level 3 is expected to become an intensity of 0.6, which is 3 × 0.2.
            Assert.Equal(3 * 0.2f, Field<float>(post, "bloomIntensity"), 4);
            mixer.GetFloat("SfxVol", out float sfx);
            mixer.GetFloat("MusicVol", out float music);
            // SFX level 10 is expected to reach the mixer as 0, and music level 0 as -80.
            Assert.Equal(0f, sfx, 4);
            Assert.Equal(-80f, music, 4);
            AssertClean();
        }

        [Fact]
        public void ListedSavedResolutionIsKept()
        {
            Preferences.SetResolution(Hd144);

            Start();

            Assert.Equal(Hd144, Screen.currentResolution);
            Assert.Equal(Hd144, Preferences.GetResolution());
            // No full-screen mode was saved, so FullScreenWindow is the mode expected here.
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            AssertClean();
        }
    }
}
