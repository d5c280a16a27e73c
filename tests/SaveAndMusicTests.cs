using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Save;
using Sound;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>J7 high-score table, J8 settings and progress, J9 music.</summary>
    public class SaveAndMusicTests : EngineTest
    {
        static int[] Scores() => HighScores.GetHighScores().Select(h => h.Score).ToArray();
        static string[] Names() => HighScores.GetHighScores().Select(h => h.Initials).ToArray();

        [Fact]
        public void HighScoreTableDefaultsInsertEncryptedAndPersisted()
        {
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 10000 - i * 1000), Scores());
            string[] names = Names();
            Assert.Equal(new[] { "ARS", "DER", "IGO", "JEF", "LEX", "PJG", "ROB", "SAT", "VEK", "VRA" }, names.OrderBy(n => n));

            HighScores.InsertHighScore("NEW", 5500);

            var expected = new[] { 10000, 9000, 8000, 7000, 6000, 5500, 5000, 4000, 3000, 2000 };
            var expectedNames = names.Take(5).Append("NEW").Concat(names.Skip(5).Take(4)).ToArray();
            Assert.Equal(expected, Scores());
            Assert.Equal(expectedNames, Names());
            for (int i = 0; i < 10; i++)
            {
                Assert.NotEqual(expected[i].ToString(), PlayerPrefs.GetString("hi.v2.score." + i));
                Assert.DoesNotContain(expectedNames[i], PlayerPrefs.GetString("hi.v2.name." + i));
            }
            EngineHost.ReloadPlayerPrefs();
            Assert.Equal(expected, Scores());
            Assert.Equal(expectedNames, Names());
            AssertClean();
        }

        [Fact]
        public void TiesDoNotCountAndLowScoresAreNotInserted()
        {
            Assert.False(HighScores.IsHighScore(1000));
            Assert.True(HighScores.IsHighScore(1001));
            Assert.False(HighScores.IsTopScore(10000));
            Assert.True(HighScores.IsTopScore(10001));

            HighScores.InsertHighScore("LOW", 1000);
            HighScores.InsertHighScore("TIE", 10000);
            Assert.Equal(new[] { 10000, 10000, 9000, 8000, 7000, 6000, 5000, 4000, 3000, 2000 }, Scores());
            Assert.Equal("TIE", Names()[1]);
            Assert.DoesNotContain("LOW", Names());
            AssertClean();
        }

        [Fact]
        public void PlainV1ScoresMigrateOnceWhenV2IsEmpty()
        {
            for (int i = 0; i < 10; i++)
            {
                PlayerPrefs.SetString("hi.v1.name." + i, "V" + i);
                PlayerPrefs.SetInt("hi.v1.score." + i, 500 - i * 10);
            }

            Assert.Equal(Enumerable.Range(0, 10).Select(i => 500 - i * 10), Scores());
            Assert.Equal(Enumerable.Range(0, 10).Select(i => "V" + i), Names());

            PlayerPrefs.SetInt("hi.v1.score.0", 99999);
            HighScores.InsertHighScore("NEW", 600);
            Assert.Equal(new[] { 600, 500, 490 }, Scores().Take(3));
            AssertClean();
        }

        [Fact]
        public void PreferencesDefaultsRoundTripsAndSolidModeEvent()
        {
            Assert.Equal((5, 5, 5), (Preferences.GetSfxVolume(), Preferences.GetMusicVolume(), Preferences.GetBloom()));
            Assert.Equal(new Resolution(), Preferences.GetResolution());
            Assert.Equal(FullScreenMode.FullScreenWindow, Preferences.GetFullScreen());
            Assert.Equal((true, false, false), (Preferences.GetVRPreferred(), Preferences.GetLeftHandPreferred(), Preferences.GetSolidMode()));
            Assert.Equal(0, Progress.GetHighestCompletedWave());

            var seen = new List<(bool, bool)>();
            Preferences.OnGraphicsModeChange += solid => seen.Add((solid, Preferences.GetSolidMode()));
            var res = new Resolution { width = 1280, height = 720, refreshRate = 75 };
            Preferences.SetSfxVolume(2);
            Preferences.SetMusicVolume(10);
            Preferences.SetBloom(0);
            Preferences.SetResolution(res);
            Preferences.SetFullScreen(FullScreenMode.ExclusiveFullScreen);
            Preferences.SetVRPreferred(false);
            Preferences.SetLeftHandPreferred(true);
            Preferences.ToggleSolidMode();
            Assert.Equal(new[] { (true, true) }, seen);

            EngineHost.ReloadPlayerPrefs();
            Assert.Equal((2, 10, 0), (Preferences.GetSfxVolume(), Preferences.GetMusicVolume(), Preferences.GetBloom()));
            Assert.Equal(res, Preferences.GetResolution());
            Assert.Equal(FullScreenMode.ExclusiveFullScreen, Preferences.GetFullScreen());
            Assert.Equal((false, true, true), (Preferences.GetVRPreferred(), Preferences.GetLeftHandPreferred(), Preferences.GetSolidMode()));
            Assert.Equal(20 * Mathf.Log10(0.2f), Preferences.GetSfxMixerVolume(), 3);
            Assert.Equal(0f, Preferences.GetMusicMixerVolume());
            Assert.Equal(-80f, Preferences.ToMixerVolume(0));
            Assert.Equal(-20f, Preferences.ToMixerVolume(1), 3);

            // The stored int indexes Windowed, FullScreenWindow, ExclusiveFullScreen; others save as Windowed.
            Assert.Equal(2, PlayerPrefs.GetInt("fullScreen"));
            PlayerPrefs.SetInt("fullScreen", 0);
            Assert.Equal(FullScreenMode.Windowed, Preferences.GetFullScreen());
            Preferences.SetFullScreen(FullScreenMode.FullScreenWindow);
            Assert.Equal(1, PlayerPrefs.GetInt("fullScreen"));
            Preferences.SetFullScreen(FullScreenMode.MaximizedWindow);
            Assert.Equal(FullScreenMode.Windowed, Preferences.GetFullScreen());
            AssertClean();
        }

        [Theory]
        [InlineData(4, 5)]
        [InlineData(9, 9)]
        public void WaveEndRaisesBestWaveButNeverLowersIt(int saved, int expected)
        {
            Progress.SetHighestCompletedWave(saved);
            var game = new GameScene(new World());
            game.Load(5);
            for (int i = 0; i < 20000 && !game.Interstitial.activeSelf; i++)
            {
                foreach (var enemy in Field<HashSet<GameObject>>(game.Manager, "liveEnemies").ToArray())
                {
                    enemy.GetComponent<HealthTracker>().Die();
                }
                EngineHost.Step();
            }
            Assert.True(game.Interstitial.activeSelf);
            Assert.Equal(expected, Progress.GetHighestCompletedWave());
            AssertClean();
        }

        static (MusicController, AudioSource, Animator) Music()
        {
            var music = new World().Music;
            return (music, music.audioSource, Field<Animator>(music, "_animator"));
        }

        [Fact]
        public void PlayTrackSlidesDownSwapsClipAndSlidesUp()
        {
            var (music, source, anim) = Music();
            string one = music.SelectLevelTrack(1), two = music.SelectLevelTrack(2);
            var track = music.tracks.First(t => t.clip.name == two);
            track.volume = 0.8f;
            track.shouldLoop = false;
            music.MasterVolume = 0.5f;

            music.PlayTrack(one);
            Assert.Equal((one, true, 2, true), (source.clip.name, source.isPlaying, anim.GetInteger("pitch"), anim.GetBool("instant")));

            music.PlayTrack(two, true, true, pitch: MusicController.Pitch.Full);
            Assert.Equal((one, 0, false), (source.clip.name, anim.GetInteger("pitch"), anim.GetBool("instant")));
            EngineHost.RunFor(0.7f);
            Assert.Equal(one, source.clip.name);
            EngineHost.RunFor(0.1f);
            Assert.Equal((two, true, false), (source.clip.name, source.isPlaying, source.loop));
            Assert.Equal(0.4f, source.volume, 4);
            Assert.Equal((2, false), (anim.GetInteger("pitch"), anim.GetBool("instant")));
            Assert.Same(track, music.ActiveTrack);
            AssertClean();
        }

        [Fact]
        public void ActiveTrackResumesQueueWaitsForClipEndFadeOutAndLevelTracks()
        {
            var (music, source, anim) = Music();
            string[] levels = Enumerable.Range(1, 17).Select(music.SelectLevelTrack).ToArray();
            Assert.Equal(12, levels.Take(12).Distinct().Count());
            Assert.Equal((levels[0], levels[4]), (levels[12], levels[16]));
            Assert.All(levels.Where((n, i) => (i + 1) % 4 == 0), n => Assert.Contains("Boss", n));
            Assert.DoesNotContain(levels.Where((n, i) => (i + 1) % 4 != 0), n => n.Contains("Boss"));

            music.PlayTrack(levels[0]);
            EngineHost.RunFor(1f);
            music.PlayTrack(levels[0], true);
            Assert.True(source.time > 0.9f);
            source.Stop();
            music.PlayTrack(levels[0], true, pitch: MusicController.Pitch.Half);
            Assert.Equal((true, 1, false), (source.isPlaying, anim.GetInteger("pitch"), anim.GetBool("instant")));

            music.QueueTrack(levels[1]);
            music.QueueTrack(levels[2]);
            Assert.False(source.loop);
            EngineHost.RunFor(2f);
            Assert.Equal(levels[0], source.clip.name);
            source.time = 59.9f;
            EngineHost.RunFor(0.6f);
            Assert.Equal((levels[2], true, 2), (source.clip.name, source.isPlaying, anim.GetInteger("pitch")));

            music.FadeOut(1f);
            EngineHost.RunFor(0.5f);
            Assert.Equal(0.5f, source.volume, 2);
            EngineHost.RunFor(0.52f);
            Assert.Equal(0f, source.volume);
            AssertClean();
        }

        [Fact]
        public void MusicSettingPersistsKeepsPitchAtZeroAndDuplicateDestroysItself()
        {
            var (music, source, anim) = Music();
            Assert.True(music.PlayMusic);
            Assert.Equal(1, PlayerPrefs.GetInt("PlayMusic"));
            bool? raised = null;
            music.OnMusicActiveUpdate += on => raised = on;
            music.PlayMusic = false;
            Assert.False(raised);

            EngineHost.Reset();
            EngineHost.ReloadPlayerPrefs();
            (music, source, anim) = Music();
            Assert.False(music.PlayMusic);
            music.PlayTrack(music.SelectLevelTrack(3));
            Assert.Equal((true, 0, MusicController.Pitch.Zero), (source.isPlaying, anim.GetInteger("pitch"), music.CurrentPitch));

            var other = Inactive("Music 2");
            other.AddComponent<MusicController>();
            other.SetActive(true);
            EngineHost.Step();
            Assert.True(other == null);
            Assert.Same(music, MusicController.Current);
            AssertClean();
        }
    }
}
