using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Rendering;
using Assets.Scripts.Save;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using Assets.Scripts.Utility;
using Tests.Support;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>J4 new game, J5 options, J6 reset scores; items chosen with the laser.</summary>
    public class NewGameAndOptionsTests : EngineTest
    {
        static Resolution Mode(int w, int h, int hz) => new Resolution { width = w, height = h, refreshRate = hz };
        static readonly Resolution Small60 = Mode(1280, 720, 60), Hd60 = Mode(1920, 1080, 60), Hd144 = Mode(1920, 1080, 144);

        readonly AudioMixer mixer = new AudioMixer();
        World world;
        int slot;
        LineGroup title;
        GameObject levels, options, mainMenu, confirm, message;
        Selectable easy, medium, hard, apply, cancel, resetScores, yes, no;
        Component sfx, music, bloom, full, res, vr;
        PostProcessingController post;

        void Begin(bool headset = false)
        {
            EngineHost.HeadsetPresent = headset;
            world = new World();
            world.Player.HighlightCast = true; // as the title leaves it
        }

        Selectable Item(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = new Vector3(3 * slot++, 0, 20);
            go.AddComponent<BoxCollider>(); go.AddComponent<LaserTarget>();
            return go.AddComponent<Selectable>();
        }

        // Aims the current camera at the item and fires.
        void Choose(Selectable item)
        {
            world.Player.CurrentCameraObj.transform.LookAt(item.transform);
            EngineHost.PressButton("Fire1");
            EngineHost.Step();
        }

        static GameObject Menu(string name)
        {
            var go = Inactive(name);
            go.AddComponent<AudioSource>(); go.AddComponent<MenuDestroyer>();
            return go;
        }

        void LoadTitle(System.Action build)
        {
            world.Fill("Title Screen", build);
            SceneManager.LoadSceneAsync("Title Screen", LoadSceneMode.Additive);
            EngineHost.Step(2);
        }

        void LevelSelection() => LoadTitle(() =>
        {
            var logo = Inactive("Title");
            title = Add<LineGroup>(logo);
            var fader = Add<Fader>(logo);
            logo.SetActive(true);
            levels = Menu("Level Selection");
            easy = Item("Easy", levels);
            medium = Lockable("Medium", 4);
            hard = Lockable("Hard", 8);
            Add<LevelSelector>(levels, ("easy", easy), ("medium", medium), ("hard", hard), ("titleFader", fader));
            levels.SetActive(true);
        });

        Selectable Lockable(string name, int wave)
        {
            var item = Item(name, levels);
            var go = item.gameObject;
            Add<LineGroup>(go); Add<Highlighter>(go);
            Add<LockableStartingWaveSelection>(go, ("minimumCompletedWave", wave), ("waveText", Inactive("Wave", go)),
                ("bonusText", Inactive("Bonus", go)), ("lockedText", Inactive("Locked", go)));
            return item;
        }

        static void AssertLocked(Selectable item, bool locked)
        {
            var lockable = item.GetComponent<LockableStartingWaveSelection>();
            Assert.Equal(!locked, item.GetComponent<Collider>().enabled);
            Assert.Equal(!locked, item.GetComponent<Highlighter>().enabled);
            Assert.Equal(new[] { !locked, !locked, locked },
                new[] { "waveText", "bonusText", "lockedText" }.Select(f => Field<GameObject>(lockable, f).activeSelf));
        }

        [Theory]
        [InlineData(0, 1, 0)]
        [InlineData(1, 5, 15000)]
        [InlineData(2, 9, 40000)]
        public void LevelChoiceSetsStartAndBonusFadesTitleAndSwapsToGame(int choice, int wave, int bonus)
        {
            Begin();
            Progress.SetHighestCompletedWave(8);
            LevelSelection();
            LevelSelector.StartLevel = LevelSelector.Bonus = -1;

            Choose(new[] { easy, medium, hard }[choice]);

            Assert.Equal((wave, bonus), (LevelSelector.StartLevel, LevelSelector.Bonus));
            EngineHost.RunFor(0.4f);
            Assert.Contains("Title Screen", World.LoadedScenes());
            EngineHost.RunFor(0.2f);
            Assert.Equal(0f, title.LineColor.a);
            Assert.False(world.Player.HighlightCast);
            Assert.Equal(new[] { "Master", "Game" }, World.LoadedScenes());
            AssertClean();
        }

        [Fact]
        public void EntryStaysLockedUntilBestWaveReachesItsThreshold()
        {
            Begin();
            Progress.SetHighestCompletedWave(3);
            LevelSelection();
            AssertLocked(medium, true); AssertLocked(hard, true);
            LevelSelector.StartLevel = -1;

            Choose(medium); // the laser passes through
            EngineHost.RunFor(1f);
            Assert.Equal(-1, LevelSelector.StartLevel);
            Assert.Contains("Title Screen", World.LoadedScenes());

            Progress.SetHighestCompletedWave(4);
            levels.SetActive(false); levels.SetActive(true); // shown again
            AssertLocked(medium, false); AssertLocked(hard, true);
            AssertClean();
        }

        [Fact]
        public void NewGameOptionBlowsUpItsMenuThenSwapsToGame()
        {
            Begin();
            Selectable option = null; GameObject piece = null;
            LoadTitle(() =>
            {
                var menu = Menu("Main Menu");
                piece = Inactive("Piece", menu);
                piece.AddComponent<Gibber>();
                piece.SetActive(true);
                option = Item("New Game", menu);
                option.gameObject.AddComponent<NewGameOption>();
                menu.SetActive(true);
            });

            Choose(option);

            Assert.False(piece.activeSelf);
            Assert.False(world.Player.HighlightCast);
            EngineHost.RunFor(1.15f);
            Assert.Contains("Title Screen", World.LoadedScenes());
            EngineHost.RunFor(0.2f);
            Assert.Equal(new[] { "Master", "Game" }, World.LoadedScenes());
            AssertClean();
        }

        void OptionsMenu()
        {
            post = new GameObject("Post Processing").AddComponent<PostProcessingController>();
            mainMenu = Menu("Main Menu");
            options = Menu("Options");
            confirm = Menu("Reset Scores");
            message = Inactive("Scores Reset");
            apply = Item("Apply", options);
            cancel = Item("Cancel", options);
            resetScores = Item("Reset Scores", options);
            yes = Item("Yes", confirm);
            no = Item("No", confirm);
            Add<OptionsMenu>(options, ("cancelOption", cancel), ("applyOption", apply), ("resetScoresOption", resetScores),
                ("resetScoresConfirmation", confirm), ("mainMenu", mainMenu));
            Add<ResetScoresConfirmation>(confirm, ("cancelOption", no), ("applyOption", yes), ("optionsMenu", options),
                ("resetConfirmationMessage", message));
            sfx = Volume(VolumeSelector.MixerType.SFX);
            music = Volume(VolumeSelector.MixerType.MUSIC);
            bloom = Row<BloomSelector>("bloomLabel", ("applyOption", apply), ("cancelOption", cancel));
            full = Row<FullScreenSelector>("selectionLabel");
            res = Row<ScreenResolutionSelector>("resolutionLabel", ("applyOption", apply), ("fullScreenSelector", full));
            vr = Row<VRModeSelector>("vrLabel", ("applyOption", apply));
            options.SetActive(true);
            EngineHost.Step();
        }

        // A selector row with its label and arrows.
        T Row<T>(string label, params (string, object)[] fields) where T : Component
        {
            var go = Inactive(typeof(T).Name, options);
            go.SetActive(true);
            return Add<T>(go, fields.Concat(new (string, object)[]
                { (label, go.AddComponent<DynamicText>()), ("downArrow", Item("Down", go)), ("upArrow", Item("Up", go)) }).ToArray());
        }

        Component Volume(VolumeSelector.MixerType type) =>
            Row<VolumeSelector>("volumeLabel", ("applyOption", apply), ("cancelOption", cancel), ("mixer", mixer), ("type", type));

        static string Label(Component row) => Field<string>(row.GetComponent<DynamicText>(), "text");

        (string, string, string, string, string) Labels => (Label(sfx), Label(music), Label(bloom), Label(res), Label(full));

        void Press(Component row, string arrow) => Choose(Field<Selectable>(row, arrow + "Arrow"));

        float Mixer(string name) => mixer.GetFloat(name, out float value) ? value : float.NaN;

        float Bloom => Field<float>(post, "bloomIntensity");

        static (int, int, int) Saved => (Preferences.GetSfxVolume(), Preferences.GetMusicVolume(), Preferences.GetBloom());

        static void AssertScreen(Resolution r, FullScreenMode m)
        {
            Assert.Equal((r, m), (Screen.currentResolution, Screen.fullScreenMode));
            Assert.Equal((r, m), (Preferences.GetResolution(), Preferences.GetFullScreen()));
        }

        [Fact]
        public void OptionsApplySetsAndSavesEveryRowThenReturnsToMainMenu()
        {
            Begin();
            EngineHost.SetDisplayModes(new[] { Small60, Hd60, Hd144 }, Hd60);
            Preferences.SetResolution(Hd60);
            OptionsMenu();
            Assert.False(vr.gameObject.activeSelf); // no headset
            Assert.Equal(("5", "5", "5", "1920X1080 60HZ", "BORDERLESS"), Labels);

            Press(sfx, "up"); Press(music, "down"); Press(bloom, "up"); Press(res, "up"); Press(full, "up");
            Assert.Equal(("6", "4", "6", "1920X1080 144HZ", "EXCLUSIVE"), Labels);
            Assert.Equal((Preferences.ToMixerVolume(6), Preferences.ToMixerVolume(4)), (Mixer("SfxVol"), Mixer("MusicVol")));
            Assert.Equal(1.2f, Bloom, 4);
            Assert.Equal((5, 5, 5), Saved);

            Choose(apply);

            Assert.Equal((6, 4, 6), Saved);
            AssertScreen(Hd144, FullScreenMode.ExclusiveFullScreen);
            EngineHost.RunFor(0.6f);
            Assert.True(mainMenu.activeSelf);
            EngineHost.RunFor(1f);
            Assert.False(options.activeSelf);
            AssertClean();
        }

        [Fact]
        public void ArrowsWrapAndCancelRestoresWithoutSaving()
        {
            Begin();
            Preferences.SetSfxVolume(10); Preferences.SetMusicVolume(0); Preferences.SetBloom(10);
            OptionsMenu();

            Press(sfx, "up"); Press(music, "down"); Press(bloom, "up");
            Assert.Equal(("0", "10", "0"), (Label(sfx), Label(music), Label(bloom)));
            Assert.Equal((-80f, 0f, 0f), (Mixer("SfxVol"), Mixer("MusicVol"), Bloom));
            Press(sfx, "down"); Press(bloom, "down");
            Assert.Equal(("10", "10"), (Label(sfx), Label(bloom)));

            Choose(cancel);

            Assert.Equal((0f, -80f), (Mixer("SfxVol"), Mixer("MusicVol")));
            Assert.Equal(2f, Bloom, 4);
            Assert.Equal((10, 0, 10), Saved);
            EngineHost.RunFor(0.6f);
            Assert.True(mainMenu.activeSelf);
            AssertClean();
        }

        [Fact]
        public void ResolutionAndModeArrowsWrapAndRatesHideWhenAllMatch()
        {
            Begin();
            EngineHost.SetDisplayModes(new[] { Small60, Hd60 }, Hd60);
            Preferences.SetResolution(Hd60);
            OptionsMenu();
            Assert.Equal("1920X1080", Label(res)); // no refresh rate

            Press(res, "up");
            Assert.Equal("1280X720", Label(res));
            Press(res, "down");
            Assert.Equal("1920X1080", Label(res));
            Press(res, "down");
            Press(full, "down"); Press(full, "down");
            Assert.Equal("EXCLUSIVE", Label(full));
            Press(full, "up"); // wraps

            Choose(apply);

            AssertScreen(Small60, FullScreenMode.Windowed);
            AssertClean();
        }

        [Fact]
        public void VrRowTogglesAndAppliesWithHeadset()
        {
            Begin(headset: true);
            OptionsMenu();
            Assert.Equal("ON", Label(vr));

            Press(vr, "up");
            Assert.Equal("OFF", Label(vr));
            Press(vr, "down"); Press(vr, "up");
            Choose(apply);

            Assert.Equal((false, false), (world.Player.VR, Preferences.GetVRPreferred()));
            Assert.True(world.Camera.gameObject.activeSelf);
            Assert.False(world.VrCamera.activeSelf);
            VRToggle.SetVREnabled(true); // switched elsewhere
            Assert.Equal("ON", Label(vr));
            AssertClean();
        }

        [Fact]
        public void ResetScoresCancelKeepsTableAndApplyRestoresDefaults()
        {
            Begin();
            HighScores.InsertHighScore("AAA", 50000);
            OptionsMenu();

            Choose(resetScores);
            EngineHost.RunFor(0.6f);
            Assert.True(confirm.activeSelf);
            Choose(no);
            EngineHost.RunFor(1.6f);
            Assert.Equal((true, false), (options.activeSelf, confirm.activeSelf));
            Assert.Equal(50000, HighScores.GetHighScores()[0].Score);

            Choose(resetScores);
            EngineHost.RunFor(0.6f);
            Choose(yes);
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 10000 - 1000 * i), HighScores.GetHighScores().Select(s => s.Score));
            Assert.True(message.activeSelf);
            EngineHost.RunFor(1.1f);
            Assert.Equal((true, false), (options.activeSelf, confirm.activeSelf));
            AssertClean();
        }
    }
}
