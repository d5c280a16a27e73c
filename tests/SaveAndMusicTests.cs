/*
 * Tests the saved high-score table, the preferences helpers and the MusicController. ScoreTable
 * flattens the stored table into initials and score pairs so whole tables can be compared. Music
 * builds a fresh World and returns its controller, audio source and animator, so the tests can
 * read the pitch and instant parameters the controller sets. The score tests check order, ties,
 * reload, and storage that holds neither the plain score nor the initials, plus a one-time
 * migration from the v1 keys. The music tests trace swaps, queues and fades frame by frame.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Save;
using Sound;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>High-score table, settings and progress, music.</summary>
    public class SaveAndMusicTests : EngineTest
    {
        static (string Initials, int Score)[] ScoreTable() => HighScores.GetHighScores().Select(h => (h.Initials, h.Score)).ToArray();

        [Fact]
        public void HighScoreTableDefaultsTiesInsertEncryptedAndPersisted()
        {
            var table = ScoreTable();
            // The default table runs from 10000 down to 1000 in steps of 1000.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => 10000 - i * 1000), table.Select(t => t.Score));
            // Only the set of initials is checked, after sorting, not which score each one holds.
            Assert.Equal(new[] { "ARS", "DER", "IGO", "JEF", "LEX", "PJG", "ROB", "SAT", "VEK", "VRA" }, table.Select(t => t.Initials).OrderBy(n => n));
            // Ties count neither as a high score nor as a top score.
            Assert.Equal((false, true, false, true), (HighScores.IsHighScore(1000), HighScores.IsHighScore(1001),
                HighScores.IsTopScore(10000), HighScores.IsTopScore(10001)));

            // 5500 falls between 6000 at index 4 and 5000 at index 5, so it goes in at index 5 and
            // the 1000 entry drops off the end.
            HighScores.InsertHighScore("NEW", 5500);

            var expected = table.Take(5).Append(("NEW", 5500)).Concat(table.Skip(5).Take(4)).ToArray();
            Assert.Equal(expected, ScoreTable());
            // The v2 keys for slot 5 hold neither the plain score nor the initials.
            Assert.NotEqual("5500", PlayerPrefs.GetString("hi.v2.score.5"));
            Assert.DoesNotContain("NEW", PlayerPrefs.GetString("hi.v2.name.5"));
            // Reloading PlayerPrefs shows the table is read back from storage and not only held in
            // memory.
            EngineHost.ReloadPlayerPrefs();
            Assert.Equal(expected, ScoreTable());
            // A tie with the top score of 10000 goes below the existing entry, at index 1.
            HighScores.InsertHighScore("TIE", 10000);
            Assert.Equal(("TIE", 10000), ScoreTable()[1]);
            AssertClean();
        }

        [Fact]
        public void PlainV1ScoresMigrateOnceWhenV2IsEmpty()
        {
            // The v1 keys hold plain values, here 500 down to 410, and the v2 keys are left empty.
            for (int i = 0; i < 10; i++)
            {
                PlayerPrefs.SetString("hi.v1.name." + i, "V" + i);
                PlayerPrefs.SetInt("hi.v1.score." + i, 500 - i * 10);
            }

            // The game-over check may come first: it still sees the old table.
            Assert.True(HighScores.IsHighScore(420));
            Assert.Equal(Enumerable.Range(0, 10).Select(i => ("V" + i, 500 - i * 10)), ScoreTable());

            // Changing v1 after the first read has no effect: the insert gives 600, 500, 490, so
            // the migrated copy is used and 99999 never appears.
            PlayerPrefs.SetInt("hi.v1.score.0", 99999);
            HighScores.InsertHighScore("NEW", 600);
            Assert.Equal(new[] { 600, 500, 490 }, ScoreTable().Take(3).Select(t => t.Score));
            AssertClean();
        }

        [Fact]
        public void PreferencesMixerVolumesFullScreenIndexAndSolidModeEvent()
        {
            // Records the event argument together with GetSolidMode at that moment, which shows
            // the new mode is already stored when listeners run.
            var seen = new List<(bool, bool)>();
            Preferences.OnGraphicsModeChange += solid => seen.Add((solid, Preferences.GetSolidMode()));
            Preferences.ToggleSolidMode();
            Assert.Equal(new[] { (true, true) }, seen);

            // Step 2 maps to 20 * log10(0.2), about -13.98 dB. Step 10 maps to 0 dB and step 0 to
            // -80.
            Assert.Equal(20 * Mathf.Log10(0.2f), Preferences.ToMixerVolume(2), 3);
            Assert.Equal((0f, -80f), (Preferences.ToMixerVolume(10), Preferences.ToMixerVolume(0)));

            // The stored int indexes Windowed, FullScreenWindow, ExclusiveFullScreen; others save as Windowed.
            Preferences.SetFullScreen(FullScreenMode.ExclusiveFullScreen);
            Assert.Equal(2, PlayerPrefs.GetInt("fullScreen"));
            Preferences.SetFullScreen(FullScreenMode.MaximizedWindow);
            Assert.Equal(FullScreenMode.Windowed, Preferences.GetFullScreen());
            AssertClean();
        }

        static (MusicController, AudioSource, Animator) Music()
        {
            var music = new World().Music;
            return (music, music.audioSource, Field<Animator>(music, "_animator"));
        }

        [Fact]
        public void PlayTrackSlidesDownSwapsClipAndSlidesUpResumesQueuesFadesOutAndPicksLevelTracks()
        {
            var (music, source, anim) = Music();
            // For levels 1 to 17, the first 12 tracks all differ and levels 13 to 17 repeat levels
            // 1 to 5, so the choice cycles every 12.
            string[] levels = Enumerable.Range(1, 17).Select(music.SelectLevelTrack).ToArray();
            Assert.Equal(12, levels.Take(12).Distinct().Count());
            Assert.Equal(levels.Take(5), levels.Skip(12));
            // Every fourth level is a boss wave.
            Assert.Equal(levels.Select((n, i) => (i + 1) % 4 == 0), levels.Select(n => n.Contains("Boss")));
            string one = levels[0], two = levels[1], three = levels[2];
            var second = music.tracks.First(t => t.clip.name == two);
            // Track two is given volume 0.8 and no looping; with MasterVolume 0.5 its expected
            // volume later is 0.8 * 0.5 = 0.4.
            second.volume = 0.8f;
            second.shouldLoop = false;
            music.MasterVolume = 0.5f;

            music.PlayTrack(one);
            // A first play starts with pitch 2 and instant set.
            Assert.Equal((one, true, 2, true), (source.clip.name, source.isPlaying, anim.GetInteger("pitch"), anim.GetBool("instant")));
            // The same track only resumes: not restarted while playing, played again once stopped.
            EngineHost.RunFor(1f);
            music.PlayTrack(one, true);
            Assert.True(source.time > 0.9f);
            source.Stop();
            music.PlayTrack(one, true, pitch: MusicController.Pitch.Half);
            Assert.Equal((true, 1, false), (source.isPlaying, anim.GetInteger("pitch"), anim.GetBool("instant")));

            // A queued track waits for the clip to end (a second request replaces it); the swap sets the track's loop.
            music.QueueTrack(two);
            music.QueueTrack(three);
            // Queueing three replaced two. Track one stays for 2 s because its clip has not ended,
            // and jumping to 59.9 s lets it end within the next 0.6 s.
            EngineHost.RunFor(2f);
            Assert.Equal(one, source.clip.name);
            source.time = 59.9f;
            EngineHost.RunFor(0.6f);
            // The swap to three turns looping on and resets the pitch to 2.
            Assert.Equal((three, true, true, 2), (source.clip.name, source.isPlaying, source.loop, anim.GetInteger("pitch")));

            // The same track again (a new wave after a quit) stops a running fade and puts back
            // its volume and the looping that a queue turned off.
            music.QueueTrack(one);
            music.FadeOut(0.25f);
            EngineHost.RunFor(0.1f);
            music.PlayTrack(three, true, true, delay: 1.25f);
            source.time = 59.9f;
            EngineHost.RunFor(0.6f);
            // The volume matches MasterVolume 0.5 again after the fade was cut short.
            Assert.Equal((three, true, 0.5f), (source.clip.name, source.isPlaying, source.volume));

            // Playing a track drops a pending queued one: nothing follows it when it ends.
            music.QueueTrack(one);
            music.PlayTrack(two, true, true);
            // The change is not instant: three keeps playing at pitch 0 with instant off, and two
            // only starts between 0.7 and 0.8 s.
            Assert.Equal((three, 0, false), (source.clip.name, anim.GetInteger("pitch"), anim.GetBool("instant")));
            EngineHost.RunFor(0.7f);
            Assert.Equal(three, source.clip.name);
            EngineHost.RunFor(0.1f);
            Assert.Equal((two, true, 2, false), (source.clip.name, source.isPlaying, anim.GetInteger("pitch"), anim.GetBool("instant")));
            // 0.8 track volume times 0.5 master gives 0.4.
            Assert.Equal(0.4f, source.volume, 4);

            // Over a 1 s fade the volume is 0.2 at the halfway point, half of 0.4, and 0 by 1.02
            // s. Two does not loop, so once its clip ends it stops and nothing follows.
            music.FadeOut(1f);
            EngineHost.RunFor(0.5f);
            Assert.Equal(0.2f, source.volume, 2);
            EngineHost.RunFor(0.52f);
            Assert.Equal(0f, source.volume);
            source.time = 59.9f;
            EngineHost.RunFor(0.6f);
            Assert.Equal((two, false), (source.clip.name, source.isPlaying));
            AssertClean();
        }

        [Fact]
        public void MusicSettingPersistsKeepsPitchAtZeroAndDuplicateDestroysItself()
        {
            var (music, source, anim) = Music();
            Assert.Equal((true, 1), (music.PlayMusic, PlayerPrefs.GetInt("PlayMusic")));
            bool? raised = null;
            music.OnMusicActiveUpdate += on => raised = on;
            music.PlayMusic = false;
            Assert.False(raised);

            EngineHost.Reset();
            EngineHost.ReloadPlayerPrefs();
            (music, source, anim) = Music();
            Assert.False(music.PlayMusic);
            music.PlayTrack(music.SelectLevelTrack(3));
            // With music turned off, a track still plays, but at pitch zero.
            Assert.Equal((true, 0, MusicController.Pitch.Zero), (source.isPlaying, anim.GetInteger("pitch"), music.CurrentPitch));

            // A second controller is destroyed on its first step, and Current remains the first
            // one.
            var other = new GameObject("Music 2");
            other.AddComponent<MusicController>();
            EngineHost.Step();
            Assert.True(other == null);
            Assert.Same(music, MusicController.Current);
            AssertClean();
        }
    }
}
