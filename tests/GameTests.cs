/*
 * Plays whole waves of the Game scene and checks wave flow, boss and lander groups, the abductor
 * cap, both ways to lose, and the score, shield and missile HUD. The constructor registers two
 * boss prefabs and a player missile prefab with a Rigidbody and PlayerMissile. Tests subscribe to
 * static GameManager events, load a wave with game.Load, advance simulated time, and assert on
 * DynamicText strings, player state, saved progress and loaded scenes.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Enemies;
using Assets.Scripts.Game;
using Assets.Scripts.Save;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using Assets.Scripts.Utility;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Play a wave, lose, score and shields HUD, in the Master and Game scenes.</summary>
    public class GameTests : EngineTest
    {
        readonly World world;
        readonly GameScene game;

        public GameTests()
        {
            world = new World();
            game = new GameScene(world, "BossA", "BossB");
            world.Prefab("BossA");
            world.Prefab("BossB");
            var missile = world.Prefab("PlayerMissile");
            // Gravity is off so the physics engine does not pull fired missiles down.
            missile.AddComponent<Rigidbody>().useGravity = false;
            missile.AddComponent<PlayerMissile>();
        }


        /// <summary>
        /// Reads the private text field of DynamicText, not a rendered label.
        /// </summary>
        static string Text(Component c) => Field<string>(c.GetComponent<DynamicText>(), "text");

        T[] Live<T>() where T : Component => game.Manager.GetComponentsInChildren<T>();

        [Fact]
        public void NewGamePlaysAWaveAndTheInterstitialStartsTheNext()
        {
            int starts = 0;
            var levels = new List<int>();
            GameManager.OnGameStart += () => starts++;
            GameManager.OnNewLevelListener += levels.Add;
            // The 15000 passed here is expected to be added to the score during the interstitial,
            // after which LevelSelector.Bonus reads 0.
            game.Load(5, 15000);
            EngineHost.RunFor(2);

            Assert.Equal(8, Live<Crate>().Length);
            Assert.Equal(world.Music.SelectLevelTrack(5), world.Music.ActiveTrack.clip.name);
            Assert.Equal("DefendTheCrates", world.LastAnnouncement);
            Assert.Equal("WAVE 5", Text(game.WaveLabel));
            Assert.Equal(5, Live<Lander>().Length);
            Assert.Single(Live<Fighter>());
            EngineHost.PressKey(KeyCode.F1);
            // Two frames after F1 the level timer is shown and reads about two seconds.
            EngineHost.Step(2);
            Assert.True(game.LevelTimer.gameObject.activeSelf);
            Assert.StartsWith("2.", Text(game.LevelTimer));

            // The interstitial appears one step after the cheat ends the wave, firing stops, and
            // wave 5 is saved as the best completed.
            game.Manager.CheatEndLevel();
            EngineHost.Step();
            Assert.True(game.Interstitial.activeSelf);
            Assert.False(world.Player.CanFire);
            int kills = world.Player.Score;
            Assert.Equal(5, Progress.GetHighestCompletedWave());
            EngineHost.RunFor(1);
            Assert.Equal("Wave_Victory_Stinger", world.Music.ActiveTrack.clip.name);
            EngineHost.RunFor(6);
            // With 8 live crates the counter reads 800, and that 800 is added to the score
            // together with the bonus.
            Assert.Equal("800", Text(game.CrateCounter));
            Assert.Equal(kills + 800 + 15000, world.Player.Score);
            Assert.Equal(0, LevelSelector.Bonus);
            Assert.Equal(3, world.Player.CurrentShields);
            Assert.Equal("AT 20000 POINTS", Text(game.NextBonusText));
            EngineHost.RunFor(5);
            Assert.False(game.Interstitial.activeSelf);
            // The level event fires for wave 5 and then wave 6, while the start event fires only
            // once.
            Assert.Equal(new[] { 5, 6 }, levels);
            Assert.Equal(1, starts);
            Assert.Equal("WAVE 6", Text(game.WaveLabel));
            Assert.True(world.Player.CanFire);
            AssertClean();
        }

        [Fact]
        public void WaveEndWaitsForMissilesAndLandingAndOnlyRaisesTheBestWave()
        {
            // The saved best is 7, so completing wave 1 must leave it at 7.
            Progress.SetHighestCompletedWave(7);
            game.Load(1);
            world.Player.StartLevitating(10);
            game.Manager.CheatEndLevel();
            EngineHost.RunFor(2);
            // A levitating player holds back the interstitial.
            Assert.False(game.Interstitial.activeSelf);
            var missile = GameScene.FireMissile(new Vector3(0, 0, 900));
            world.Player.StopLevitating();
            EngineHost.RunFor(1.1f);
            Assert.True(world.Player.IsLanded());
            // Landed, but a live missile still holds back the interstitial; one step after it is
            // destroyed, the interstitial shows.
            Assert.False(game.Interstitial.activeSelf);
            missile.GetComponent<HealthTracker>().ApplyDamage(1);
            EngineHost.Step();
            Assert.True(game.Interstitial.activeSelf);
            Assert.Equal(7, Progress.GetHighestCompletedWave());
            AssertClean();
        }

        [Fact]
        public void EveryFourthWaveBringsABossAndFromWaveNineGroupsLeadWithASuperLander()
        {
            game.Load(8);
            EngineHost.RunFor(10);
            var names = game.Manager.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToList();
            Assert.Contains("BossB(Clone)", names);
            Assert.DoesNotContain("BossA(Clone)", names);
            Assert.Empty(Live<Lander>());
            Assert.Empty(Live<Fighter>());
            // The Game scene is unloaded and stepped once before wave 9 is loaded.
            SceneManager.UnloadSceneAsync("Game");
            EngineHost.Step();
            game.Load(9);
            // The order follows the manager's hierarchy: a SuperLander first, then four Landers.
            Assert.Equal(new[] { "SuperLander(Clone)" }.Concat(Enumerable.Repeat("Lander(Clone)", 4)), Live<Lander>().Select(l => l.name));
            AssertClean();
        }

        [Fact]
        public void AbductorsComeOneAtATimeUpToTheWavesCap()
        {
            game.Load(5);
            int spawns = 0, alive = 0, quiet = 0;
            // Landers are destroyed every second; an abductor counts as a new spawn only in the
            // second it first appears (alive goes 0 to 1), and is destroyed after five seconds
            // alive. Forty-five seconds with none alive after two spawns show that wave 5 stops at
            // two.
            while (quiet < 45)
            {
                foreach (var lander in Live<Lander>())
                {
                    lander.GetComponent<HealthTracker>().ApplyDamage(1);
                }
                var abductors = Live<Abductor>();
                Assert.True(abductors.Length <= 1);
                if (abductors.Length == 1 && alive++ == 0)
                {
                    spawns++;
                }
                if (alive == 5)
                {
                    abductors[0].GetComponent<HealthTracker>().ApplyDamage(1);
                    alive = 0;
                }
                quiet += spawns >= 2 && alive == 0 ? 1 : 0;
                EngineHost.RunFor(1);
            }
            Assert.Equal(2, spawns);
            AssertClean();
        }

        [Fact]
        public void LosingTheLastCrateToLandersEndsTheGameOnceAndReturnsToTheTitle()
        {
            int loses = 0;
            GameManager.OnLose += () => loses++;
            // A velocity of 1 keeps the missile fired from z 900 alive while landers take every
            // crate, within a 5000-frame cap.
            EngineHost.SetField(game.EnemyMissile.GetComponent<EnemyMissile>(), "easyVelocity", 1f);
            game.Load(1);
            var missile = GameScene.FireMissile(new Vector3(0, 0, 900));
            while (!game.Manager.Lost && EngineHost.FrameCount < 5000)
            {
                EngineHost.Step();
            }
            Assert.Equal(0, game.Manager.LiveCrateCount);
            // Killing the player after the loss must not raise OnLose a second time.
            world.Player.Health.ApplyDamage(3);
            EngineHost.Step();
            Assert.Equal(1, loses);
            Assert.True(game.GameOver.gameObject.activeSelf);
            Assert.Equal("ALL CRATES LOST", Text(Field<DynamicText>(game.GameOver, "reasonText")));
            Assert.Equal("GameOver", world.LastAnnouncement);
            Assert.False(missile.activeSelf);
            Assert.Contains(game.Manager.GetComponentsInChildren<Transform>(), t => t.name == "Explosion(Clone)");
            world.Player.StartLevitating(30);
            EngineHost.RunFor(2);
            Assert.Equal("Game_Over_Music", world.Music.ActiveTrack.clip.name);
            EngineHost.RunFor(3.1f);
            Assert.True(world.Player.IsLanded());
            // After the lost wave, the player lands and the Title Screen loads next to Master.
            Assert.Equal(new[] { "Master", "Title Screen" }, World.LoadedScenes());
            AssertClean();
        }

        [Fact]
        public void ShootingACrateIsAnnouncedAndLosingTheLastShieldEndsWithAHighScore()
        {
            game.Load(1);
            world.Camera.transform.LookAt(Live<Crate>()[0].transform.position);
            EngineHost.PressButton("Fire1");
            EngineHost.Step();
            Assert.Equal(7, game.Manager.LiveCrateCount);
            Assert.Equal("DontShootCrates", world.LastAnnouncement);
            // Three missiles at z 30, half a second apart, remove all three shields; with 5000
            // points the game then goes to High Score Entry.
            world.Player.Score = 5000;
            for (int i = 0; i < 3; i++)
            {
                GameScene.FireMissile(new Vector3(0, 0, 30));
                EngineHost.RunFor(0.5f);
            }
            Assert.Equal(0, world.Player.CurrentShields);
            Assert.True(game.Manager.Lost);
            Assert.Equal("SHIELDS DEPLETED", Text(Field<DynamicText>(game.GameOver, "reasonText")));
            EngineHost.RunFor(5.1f);
            Assert.Equal(new[] { "Master", "High Score Entry" }, World.LoadedScenes());
            AssertClean();
        }

        [Fact]
        public void HudShowsTheScoreAndFollowsShieldsAndMissiles()
        {
            var shieldIcons = Icons(5);
            var missileIcons = Icons(3);
            // Each indicator gets its icon array before its row is activated.
            Add<PlayerShieldIndicator>(shieldIcons[0].transform.parent.gameObject, ("icons", shieldIcons)).gameObject.SetActive(true);
            Add<PlayerMissileIndicator>(missileIcons[0].transform.parent.gameObject, ("icons", missileIcons)).gameObject.SetActive(true);
            game.Load(1);
            Assert.Equal("00000", Text(world.ScoreText));
            // At load three of five shield icons and all three missile icons show.
            Assert.Equal(new[] { true, true, true, false, false }, Shown(shieldIcons));
            Assert.Equal(new[] { true, true, true }, Shown(missileIcons));

            world.Player.Score = 42;
            // The score is padded to five digits; 123456 shows all six.
            Assert.Equal("00042", Text(world.ScoreText));
            world.Player.Score = 10000;
            Assert.Equal(20000, world.Player.NextRewardScore);
            // Reaching 10000 grants a fourth shield and moves the next reward to 20000.
            Assert.Equal(new[] { true, true, true, true, false }, Shown(shieldIcons));
            world.Player.SuppressBonusShields = true;
            world.Player.Score = 123456;
            Assert.Equal("123456", Text(world.ScoreText));
            // With bonus shields suppressed, 123456 points moves the next reward to 130000 but
            // shields stay at 4.
            Assert.Equal(130000, world.Player.NextRewardScore);
            Assert.Equal(4, world.Player.CurrentShields);

            world.Player.Health.ApplyDamage(1);
            EngineHost.PressButton("Fire2");
            EngineHost.RunFor(0.5f);
            Assert.Equal(new[] { true, true, true, false, false }, Shown(shieldIcons));
            // One point of damage hides the fourth shield icon and one Fire2 shot hides a missile
            // icon.
            Assert.Equal(new[] { true, true, false }, Shown(missileIcons));
            AssertClean();
        }

        static PlayerHUDIcon[] Icons(int count)
        {
            var row = Inactive("HUD Row");
            return Enumerable.Range(0, count).Select(i =>
            {
                var icon = new GameObject("Icon " + i);
                icon.transform.parent = row.transform;
                // Each icon needs an Animator because Shown reads its "Show" bool.
                icon.AddComponent<Animator>();
                return icon.AddComponent<PlayerHUDIcon>();
            }).ToArray();
        }

        static bool[] Shown(PlayerHUDIcon[] icons) => icons.Select(i => i.GetComponent<Animator>().GetBool("Show")).ToArray();
    }
}
