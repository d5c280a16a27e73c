/*
 * Drives the title screen's level selection and the options and reset-scores menus through the
 * player's laser, as a player would. Each menu item is a collider with a LaserTarget and a
 * Selectable, and Choose aims the camera at it and fires. The builder methods create each menu
 * inactive, wire its components by field name, then activate it. The created items are kept in
 * fields so the tests can press them and then read labels, mixer values, saved preferences and
 * screen mode. LevelSelection must run before the level test chooses anything, and OptionsMenu
 * must run before any Press, Label or Choose on its items.
 */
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
    /// <summary>New game, options, reset scores; items chosen with the laser.</summary>
    public class NewGameAndOptionsTests : EngineTest
    {
        /// <summary>
        /// The two modes differ only in refresh rate, so the resolution row has a rate to show and
        /// to cycle through once both are offered.
        /// </summary>
        static readonly Resolution Hd60 = new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            Hd144 = new Resolution { width = 1920, height = 1080, refreshRate = 144 };

        /// <summary>
        /// Both volume rows share this mixer, and Mixer reads its exposed parameters back from it.
        /// </summary>
        readonly AudioMixer mixer = new AudioMixer();
        readonly World world;
        /// <summary>
        /// Each Item call takes the next slot, which keeps items 3 units apart on x so aiming at
        /// one never hits another.
        /// </summary>
        int slot;
        LineGroup title;
        GameObject levels, options, mainMenu, confirm, message;
        Selectable easy, medium, hard, newGame, apply, cancel, resetScores, yes, no;
        Component sfx, music, bloom, full, res, vr;

        public NewGameAndOptionsTests()
        {
            world = new World();
            world.Player.HighlightCast = true; // as the title leaves it
        }

        /// <summary>
        /// Places the item 20 units ahead on z, at x = 3 * slot; for example, the fourth item
        /// created sits at x = 9. The box collider and LaserTarget are what let the laser ray hit
        /// it.
        /// </summary>
        Selectable Item(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = new Vector3(3 * slot++, 0, 20);
            go.AddComponent<BoxCollider>(); go.AddComponent<LaserTarget>();
            return go.AddComponent<Selectable>();
        }

        void Choose(Selectable item)
        {
            // Turning the camera onto the item makes the Fire1 laser strike that item's collider,
            // and the single Step lets the press be handled.
            world.Player.CurrentCameraObj.transform.LookAt(item.transform);
            EngineHost.PressButton("Fire1");
            EngineHost.Step();
        }

        static GameObject Menu(string name)
        {
            // Built inactive so the components added to it later get their fields before it is
            // activated, which LevelSelection and OptionsMenu do as their last step.
            var go = Inactive(name);
            go.AddComponent<AudioSource>(); go.AddComponent<MenuDestroyer>();
            return go;
        }

        void LevelSelection()
        {
            // The lambda builds the Title Screen contents, and the additive load below brings that
            // scene in; the two steps let the load finish before the test checks anything.
            world.Fill("Title Screen", () =>
            {
                title = Add<LineGroup>(new GameObject("Title"));
                levels = Menu("Level Selection");
                easy = Item("Easy", levels);
                // Medium needs a completed wave of 4 and hard needs 8, which matches the Progress
                // value of 4 * choice that the theory sets.
                medium = Lockable("Medium", 4);
                hard = Lockable("Hard", 8);
                Add<LevelSelector>(levels, ("easy", easy), ("medium", medium), ("hard", hard), ("titleFader", Add<Fader>(title.gameObject)));
                newGame = Item("New Game", levels);
                Add<NewGameOption>(newGame.gameObject);
                Add<Gibber>(easy.gameObject); // bursts with the menu
                levels.SetActive(true);
            });
            SceneManager.LoadSceneAsync("Title Screen", LoadSceneMode.Additive);
            EngineHost.Step(2);
        }

        /// <summary>
        /// Gives the item three inactive child texts in the order wave, bonus, locked. AssertLocked
        /// reads the children in exactly that order, so the two must stay in step.
        /// </summary>
        Selectable Lockable(string name, int wave)
        {
            var go = Item(name, levels).gameObject;
            Add<LineGroup>(go); Add<Highlighter>(go);
            Add<LockableStartingWaveSelection>(go, ("minimumCompletedWave", wave), ("waveText", Inactive("Wave", go)),
                ("bonusText", Inactive("Bonus", go)), ("lockedText", Inactive("Locked", go)));
            return go.GetComponent<Selectable>();
        }

        // Locked: collider, highlighter, wave and bonus texts off, locked text on.
        static void AssertLocked(Selectable item, bool locked) => Assert.Equal(new[] { !locked, !locked, !locked, !locked, locked },
            new[] { item.GetComponent<Collider>().enabled, item.GetComponent<Highlighter>().enabled }
                .Concat(item.GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject.activeSelf)));

        /// <summary>
        /// Choices 0 to 2 pick easy, medium and hard, and choice 3 picks New Game. Progress is 4 *
        /// choice, so 1 unlocks only medium and 2 unlocks both. A level choice fades the title to
        /// alpha 0, while New Game keeps it at 1 and leaves StartLevel and Bonus at -1.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0, 0f)]
        [InlineData(1, 5, 15000, 0f)]
        [InlineData(2, 9, 40000, 0f)]
        [InlineData(3, -1, -1, 1f)]
        public void LevelOrNewGameChoiceBlowsUpMenuSetsStartAndBonusAndSwapsToGame(int choice, int wave, int bonus, float titleAlpha)
        {
            // Medium unlocks at best wave 4, hard at 8.
            Progress.SetHighestCompletedWave(4 * choice);
            LevelSelection();
            AssertLocked(medium, choice < 1); AssertLocked(hard, choice < 2);
            // Both values are reset to -1 so nothing left from another case can satisfy the check;
            // New Game is expected to leave them at -1.
            LevelSelector.StartLevel = LevelSelector.Bonus = -1;

            Choose(new[] { easy, medium, hard, newGame }[choice]);

            // Easy being inactive in the same step as the choice shows the menu burst at once.
            Assert.Equal((wave, bonus, false), (LevelSelector.StartLevel, LevelSelector.Bonus, easy.gameObject.activeSelf));
            // 1.35 s covers the title fade and the swap to the Game scene, where the highlight
            // cast is expected to be off.
            EngineHost.RunFor(1.35f);
            Assert.Equal((titleAlpha, false), (title.LineColor.a, world.Player.HighlightCast));
            Assert.Equal(new[] { "Master", "Game" }, World.LoadedScenes());
            AssertClean();
        }

        /// <summary>
        /// Apply and cancel are created first because every row takes them as fields. The rows are
        /// then added under Options, and the menu is activated last.
        /// </summary>
        void OptionsMenu()
        {
            // This is created before any row so that PostProcessingController.Instance exists for
            // the bloom row and for the Bloom reader.
            new GameObject("Post Processing").AddComponent<PostProcessingController>();
            mainMenu = Menu("Main Menu");
            options = Menu("Options");
            confirm = Menu("Reset Scores");
            Add<OptionsMenu>(options, ("cancelOption", cancel = Item("Cancel", options)), ("applyOption", apply = Item("Apply", options)),
                ("resetScoresOption", resetScores = Item("Reset Scores", options)), ("resetScoresConfirmation", confirm), ("mainMenu", mainMenu));
            Add<ResetScoresConfirmation>(confirm, ("cancelOption", no = Item("No", confirm)), ("applyOption", yes = Item("Yes", confirm)),
                ("optionsMenu", options), ("resetConfirmationMessage", message = Inactive("Scores Reset")));
            Add<Gibber>(yes.gameObject); Add<Gibber>(no.gameObject); // burst with the confirmation
            sfx = Volume(VolumeSelector.MixerType.SFX);
            music = Volume(VolumeSelector.MixerType.MUSIC);
            bloom = Row<BloomSelector>("bloomLabel", ("applyOption", apply), ("cancelOption", cancel));
            full = Row<FullScreenSelector>("selectionLabel");
            res = Row<ScreenResolutionSelector>("resolutionLabel", ("applyOption", apply), ("fullScreenSelector", full));
            vr = Row<VRModeSelector>("vrLabel", ("applyOption", apply));
            options.SetActive(true);
            EngineHost.Step();
        }

        /// <summary>
        /// Each row is a child of Options with a DynamicText label and Down and Up arrow items. The
        /// name of the label field differs by row type, so the caller passes it in.
        /// </summary>
        T Row<T>(string label, params (string, object)[] fields) where T : Component
        {
            var go = Inactive(typeof(T).Name, options);
            // The row is active itself but sits under the inactive Options, so it only starts once
            // options.SetActive(true) runs.
            go.SetActive(true);
            return Add<T>(go, fields.Concat(new (string, object)[]
                { (label, go.AddComponent<DynamicText>()), ("downArrow", Item("Down", go)), ("upArrow", Item("Up", go)) }).ToArray());
        }

        Component Volume(VolumeSelector.MixerType type) =>
            Row<VolumeSelector>("volumeLabel", ("applyOption", apply), ("cancelOption", cancel), ("mixer", mixer), ("type", type));

        static string Label(Component row) => Field<string>(row.GetComponent<DynamicText>(), "text");

        void Press(Component row, string arrow) => Choose(Field<Selectable>(row, arrow + "Arrow"));

        /// <summary>
        /// Returns NaN when GetFloat reports that it has no value under that name.
        /// </summary>
        float Mixer(string name) => mixer.GetFloat(name, out float value) ? value : float.NaN;

        static float Bloom => Field<float>(PostProcessingController.Instance, "bloomIntensity");

        static (int, int, int) Saved => (Preferences.GetSfxVolume(), Preferences.GetMusicVolume(), Preferences.GetBloom());

        /// <summary>
        /// The test starts from sfx 10, music 0 and bloom 0. Up on sfx wraps 10 to 0, and down on
        /// music wraps 0 to 10, which the mixer previews at once as -80 and 0 dB. Down on bloom
        /// wraps 0 to 10, which previews as intensity 2. Cancel then restores the mixer and bloom
        /// and saves nothing.
        /// </summary>
        [Fact]
        public void OptionsArrowsWrapAndPreviewCancelRestoresApplySetsAndSavesEveryRow()
        {
            EngineHost.SetDisplayModes(new[] { Hd60 }, Hd60);
            Preferences.SetResolution(Hd60);
            Preferences.SetSfxVolume(10); Preferences.SetMusicVolume(0); Preferences.SetBloom(0);
            OptionsMenu();
            Assert.False(vr.gameObject.activeSelf); // no headset
            Assert.Equal("1920X1080", Label(res)); // one rate: not shown

            Press(sfx, "up"); Press(music, "down"); Press(bloom, "down");
            Assert.Equal(("0", "10", "10", -80f, 0f, 2f), (Label(sfx), Label(music), Label(bloom), Mixer("SfxVol"), Mixer("MusicVol"), Bloom));

            Choose(cancel);

            Assert.Equal((0f, -80f, 0f, (10, 0, 0)), (Mixer("SfxVol"), Mixer("MusicVol"), Bloom, Saved));
            // The main menu only shows after 1.6 s, once the options menu has finished closing.
            EngineHost.RunFor(1.6f);
            Assert.True(mainMenu.activeSelf);

            // Shown again with a second mode and a headset; bloom, resolution and mode wrap.
            EngineHost.SetDisplayModes(new[] { Hd60, Hd144 }, Hd60);
            // The VR row was turned off while there was no headset, so it is switched back on by
            // hand here.
            EngineHost.HeadsetPresent = true; VRToggle.SetVREnabled(true); vr.gameObject.SetActive(true);
            options.SetActive(true);
            // Sfx 10 down gives 9 and music 0 up gives 1. Bloom 0 goes down, up, up through 10 and
            // 0 to 1, so the saved values become (9, 1, 1) and bloom becomes 0.2.
            Press(sfx, "down"); Press(music, "up"); Press(bloom, "down"); Press(bloom, "up"); Press(bloom, "up");
            foreach (var row in new[] { res, full })
            {
                // With two modes, resolution goes 60, 144, 60, 144 Hz, so each row ends one step
                // on from where it started.
                Press(row, "up"); Press(row, "up"); Press(row, "down");
            }
            Press(vr, "up");
            Assert.Equal(("1920X1080 144HZ", "EXCLUSIVE", "OFF"), (Label(res), Label(full), Label(vr)));
            // VR has two values, so down and up leave it at OFF again. Apply then saves it as not
            // preferred and takes the player out of VR.
            Press(vr, "down"); Press(vr, "up");

            Choose(apply);
            // Shown again before it closes, as the main menu does: cancel keeps what was applied.
            options.GetComponent<MenuDestroyer>().Cancel();
            Choose(cancel);
            EngineHost.RunFor(1.6f);

            Assert.Equal(((9, 1, 1), false, false, false), (Saved, world.Player.VR, Preferences.GetVRPreferred(), options.activeSelf));
            Assert.Equal((Preferences.ToMixerVolume(9), Preferences.ToMixerVolume(1), 0.2f), (Mixer("SfxVol"), Mixer("MusicVol"), Bloom));
            // Applying sets both the live screen and the saved preferences to 144 Hz and exclusive
            // full screen.
            Assert.Equal((Hd144, Hd144, FullScreenMode.ExclusiveFullScreen, FullScreenMode.ExclusiveFullScreen),
                (Screen.currentResolution, Preferences.GetResolution(), Screen.fullScreenMode, Preferences.GetFullScreen()));
            AssertClean();
        }

        /// <summary>
        /// The first pass answers No and the second answers Yes. The 0.6 s wait lets the
        /// confirmation open, and the 1.6 s wait lets it close back to Options. Only Yes swaps the
        /// 50000 entry for the default top of 10000 and shows the Scores Reset message.
        /// </summary>
        [Fact]
        public void ResetScoresCancelKeepsTableAndApplyRestoresDefaults()
        {
            HighScores.InsertHighScore("AAA", 50000);
            OptionsMenu();

            foreach (var (answer, top) in new[] { (no, 50000), (yes, 10000) })
            {
                Choose(resetScores);
                EngineHost.RunFor(0.6f);
                Choose(answer);
                EngineHost.RunFor(1.6f);
                Assert.Equal((true, false, top, answer == yes),
                    (options.activeSelf, confirm.activeSelf, HighScores.GetHighScores()[0].Score, message.activeSelf));
            }
            // After a reset the confirmation opens whole again.
            Choose(resetScores);
            EngineHost.RunFor(0.6f);
            Assert.True(yes.gameObject.activeSelf && no.gameObject.activeSelf);
            AssertClean();
        }
    }
}
