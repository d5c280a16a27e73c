// The start: plays the host's part (the scenes' content) on the engine stand-in and runs the
// game's opening, Loading scene -> Master -> Title Screen.
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Rendering;
using Assets.Scripts.Save;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

static class Program
{
    static int Main()
    {
        EngineHost.Reset();
        EngineHost.LogToConsole = false;
        EngineHost.SetDisplayModes(new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 },
        }, new Resolution { width = 1920, height = 1080, refreshRate = 60 });

        var mixer = new AudioMixer();
        // Filled in only by the handler below when Master loads; the bloom line reads its field
        // afterwards.
        PostProcessingController post = null;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // The Master scene holds the app's set-up objects.
            if (scene.name == "Master")
            {
                var master = new GameObject("AppInitializer");
                // Components are added while the object is inactive so the mixer field is set
                // before they wake on SetActive(true).
                master.SetActive(false);
                post = master.AddComponent<PostProcessingController>();
                EngineHost.SetField(master.AddComponent<AppInitializer>(), "audioMixer", mixer);
                master.SetActive(true);
            }
        };

        // The first scene holds the loading screen.
        new GameObject("Loading Screen").AddComponent<LoadingScreen>();
        // Ten frames for the opening to run; everything printed below is the state after them.
        EngineHost.Step(10);

        float sfx, music;
        mixer.GetFloat("SfxVol", out sfx);
        mixer.GetFloat("MusicVol", out music);
        var resolution = Screen.currentResolution;
        Console.WriteLine($"settings: {EngineHost.PlayerPrefsPath}");
        Console.WriteLine($"screen: {resolution.width}x{resolution.height} {resolution.refreshRate}Hz {Screen.fullScreenMode}");
        var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name);
        Console.WriteLine($"scenes: {string.Join(", ", scenes)}");
        Console.WriteLine($"bloom: level {Preferences.GetBloom()}, intensity {EngineHost.GetField<float>(post, "bloomIntensity")}");
        Console.WriteLine($"mixer: SfxVol {sfx} dB, MusicVol {music} dB");
        foreach (var e in EngineHost.Exceptions)
        {
            Console.WriteLine($"error: {e}");
        }
        // Exit code is 0 only when no exception was recorded, otherwise 1.
        return EngineHost.Exceptions.Count == 0 ? 0 : 1;
    }
}
