/*
 * Drives the enemies of the Game scene through the engine host and checks them by asserting on
 * live components, private fields read by reflection, score, announcements and a missile-alert
 * sound. The constructor builds a World and a GameScene with one boss prefab, and sets the missile
 * layer and the fighter body before any wave loads. Each test calls Load for a wave, which also
 * attaches the alert whose looping AudioSource is kept in beep. Time moves only through Step,
 * RunFor or Until, so every wait has a fixed simulated budget. Every test ends with AssertClean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Audio;
using Assets.Scripts.Enemies;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Lander, fighter and enemy missiles, abductor, on waves of the Game scene.</summary>
    public class EnemyTests : EngineTest
    {
        readonly World world;
        readonly GameScene game;
        /// <summary>
        /// Null until Load runs, so only tests that call Load may read it.
        /// </summary>
        AudioSource beep;

        public EnemyTests()
        {
            world = new World();
            game = new GameScene(world, "Boss");
            world.Prefab("Boss");
            // The project's layers: enemy missiles (11) pass through enemies (10) and hit the player.
            game.EnemyMissile.layer = 11;
            Physics.IgnoreLayerCollision(10, 11);
            // The orbiter steers the fighter by forces, so its body is not kinematic.
            game.Fighter.GetComponent<Rigidbody>().isKinematic = false;
        }

        /// <summary>
        /// The alert gets its AudioSource and MissileAlert before it is activated, so both exist
        /// when it wakes; the step after activation lets them start before the test acts.
        /// </summary>
        void Load(int level)
        {
            game.Load(level);
            var alert = Inactive("Missile Alert");
            beep = alert.AddComponent<AudioSource>();
            beep.clip = Clip("beep", 0.5f);
            beep.loop = true;
            // With playOnAwake off, isPlaying turns true only when something starts the sound, not
            // merely because the object was activated.
            beep.playOnAwake = false;
            alert.AddComponent<MissileAlert>();
            alert.SetActive(true);
            EngineHost.Step();
        }

        /// <summary>
        /// The default overload skips inactive objects, so enemies that have been deactivated drop
        /// out of the result.
        /// </summary>
        T[] Live<T>() where T : Component => game.Manager.GetComponentsInChildren<T>();

        /// <summary>Steps until done (failing after the given seconds) and returns the time it took.</summary>
        static float Until(Func<bool> done, float seconds = 60, Action eachFrame = null)
        {
            // t counts simulated seconds, one FrameTime per step; done is checked before any step,
            // so a condition already true returns 0 without stepping.
            float t = 0;
            for (; !done(); t += EngineHost.FrameTime)
            {
                // The budget is checked before each step, so the loop can take at most about
                // seconds / FrameTime steps before the assertion fails.
                Assert.True(t < seconds, "timed out");
                EngineHost.Step();
                // Runs after each step; tests pass a delegate here to clear landers every frame
                // while they wait.
                eachFrame?.Invoke();
            }
            return t;
        }

        /// <summary>
        /// The hit must land within this single step, because callers assert its result right after
        /// Shoot returns.
        /// </summary>
        void Shoot(Component target)
        {
            world.Camera.transform.LookAt(target.transform.position);
            EngineHost.PressButton("Fire1");
            EngineHost.Step();
        }

        /// <summary>
        /// Deals exactly one point, so it destroys only targets with one hit point left.
        /// </summary>
        static void Kill(Component c) => c.GetComponent<HealthTracker>().ApplyDamage(1);

        /// <summary>
        /// The private state is compared by its ToString text, such as "SEEKING" or "ATTACKING".
        /// </summary>
        static string State(Lander l) => Field<object>(l, "state").ToString();

        [Fact]
        public void LanderGrabsACrateAndEscapesWithIt()
        {
            Load(1);
            Lander lander = null;
            // The assignment inside the predicate keeps the first lander found with a crate under
            // it, so lander is not null once Until returns.
            Until(() => (lander = Live<Lander>().FirstOrDefault(l => l.GetComponentInChildren<Crate>())) != null);
            var crate = lander.GetComponentInChildren<Crate>();
            Assert.All(Field<GameObject[]>(lander, "claws"), c => Assert.True(c.activeSelf));
            Assert.Same(lander.gameObject, crate.targetedLander);
            Assert.True(crate.IsMoving());
            var blip = Field<GameObject>(lander.GetComponent<RadarTrackable>(), "blip");
            var shown = new HashSet<bool>();
            // Both true and false must be seen within one second, so the carrying lander's radar
            // blip has to switch on and off.
            Until(() => { shown.Add(blip.activeSelf); return shown.Count == 2; }, 1);

            Until(() => !crate.gameObject.activeSelf);
            // With the crate gone, the lander is expected to be at height 0, to three decimals,
            // and the crate count to drop from 8 to 7.
            Assert.Equal(0f, lander.transform.position.y, 3);
            Assert.Equal(7, game.Manager.LiveCrateCount);
            Assert.Equal("CrateLost", world.LastAnnouncement);
            Until(() => !lander.gameObject.activeSelf, 1);
            AssertClean();
        }

        [Fact]
        public void LanderShotWhileCarryingDropsTheCrateForDoubleScore()
        {
            Load(1);
            Lander lander = null;
            // Landers above -55 have lifted their crate at least 10 units above the -65 height
            // where a dropped crate is expected to settle.
            Until(() => (lander = Live<Lander>().FirstOrDefault(l => l.GetComponentInChildren<Crate>() && l.transform.position.y > -55)) != null);
            var crate = lander.GetComponentInChildren<Crate>();
            Shoot(lander);
            Assert.False(lander.gameObject.activeSelf);
            // The expected score is written as 150 * 3, that is 450.
            Assert.Equal(150 * 3, world.Player.Score);
            Assert.NotSame(lander.transform, crate.transform.parent);
            EngineHost.RunFor(3);
            Assert.Equal(-65f, crate.transform.position.y, 2);
            Assert.False(crate.IsMoving());
            Assert.Null(crate.targetedLander);
            // The dropped crate survives, so the count stays at 8.
            Assert.Equal(8, game.Manager.LiveCrateCount);
            AssertClean();
        }

        [Fact]
        public void LanderWhoseCrateIsGoneSeeksAnotherFromWhereItIs()
        {
            Load(1);
            // After five seconds the first lander is expected to be seeking its targeted crate.
            EngineHost.RunFor(5);
            var lander = Live<Lander>()[0];
            Assert.Equal("SEEKING", State(lander));
            Kill(Field<Crate>(lander, "targetedCrate"));
            Vector3 before = lander.transform.position;
            EngineHost.Step();
            // A move of at most 0.5 units in one step shows the lander picks a new crate from
            // where it is instead of jumping elsewhere.
            Assert.InRange(Vector3.Distance(before, lander.transform.position), 0, 0.5f);
            AssertClean();
        }

        [Fact]
        public void WithNoFreeCrateLandersAttackThenSeekAgainAndReusedLandersStartWhole()
        {
            Load(1);
            var first = Live<Lander>();
            var crates = Live<Crate>();
            // Destroys every unclaimed crate, leaving only crates already claimed by the first
            // landers.
            foreach (var crate in crates.Where(c => c.targetedLander == null))
            {
                Kill(crate);
            }
            // Read again because Live skips the crates just destroyed.
            crates = Live<Crate>();

            // Landers that arrive after the first group find no free crate and must be attacking.
            Until(() => Live<Lander>().Length == 6);
            var second = Live<Lander>().Except(first).ToArray();
            Assert.All(second, l => Assert.Equal("ATTACKING", State(l)));
            Assert.All(crates, c => Assert.Contains(c.targetedLander.GetComponent<Lander>(), first));

            // Landers shot before grabbing free their crates, and come back from the pool whole.
            foreach (var lander in first)
            {
                Kill(lander);
            }
            // One step is enough for every crate to drop its claim once its lander is destroyed.
            EngineHost.Step();
            Assert.All(crates, c => Assert.Null(c.targetedLander));
            Until(() => Live<Lander>().Length > 3);
            // Intersect compares by reference, so this checks the first landers' objects that came
            // back from the pool, which must have inactive claws with scale (1, 0, 1).
            foreach (var lander in Live<Lander>().Intersect(first))
            {
                Assert.All(Field<GameObject[]>(lander, "claws"), c =>
                {
                    Assert.False(c.activeSelf);
                    Assert.Equal(new Vector3(1, 0, 1), c.transform.localScale);
                });
            }
            // Once crates are free again, an attacking lander of the second group has to claim
            // one.
            Until(() => crates.Any(c => c.targetedLander != null && second.Contains(c.targetedLander.GetComponent<Lander>())));
            AssertClean();
        }

        [Fact]
        public void FighterOrbitsFiresWhenInViewAndScoresWhenShot()
        {
            // Set on the prefab before Load so spawned fighters get the 1000 range.
            EngineHost.SetField(game.Fighter.GetComponent<MissileLauncher>(), "maxFiringDistance", 1000f);
            Load(1);
            var fighter = Live<Fighter>().Single();
            Vector3 start = fighter.transform.position;
            Until(() => EnemyMissile.LiveEnemyMissiles.Count == 1);
            var missile = EnemyMissile.LiveEnemyMissiles.Single();
            Vector3 view = world.Camera.WorldToViewportPoint(fighter.transform.position);
            // Viewport x and y both inside (0, 1) with z above 0 means the fighter is on screen in
            // front of the camera.
            Assert.True(view.z > 0 && view.x > 0 && view.x < 1 && view.y > 0 && view.y < 1);
            Assert.True(Vector3.Distance(start, fighter.transform.position) > 50);
            Assert.InRange(Vector3.Distance(fighter.GetComponent<Orbiter>().CenterOfOrbit, fighter.transform.position), 50, 250);
            // The forward vector within one degree of -position means the fighter faces the world
            // origin.
            Assert.True(Vector3.Angle(fighter.transform.forward, -fighter.transform.position) < 1);
            Assert.True(beep.isPlaying);

            Until(() => !missile.activeSelf, 5);
            Assert.False(beep.isPlaying);
            // The explosion within 3 units of the origin shows the missile reached the player
            // rather than vanishing in flight.
            Assert.InRange(Live<Transform>().Single(t => t.name.StartsWith("Explosion")).position.magnitude, 0, 3);

            Shoot(fighter);
            Assert.False(fighter.gameObject.activeSelf);
            Assert.Equal(100, world.Player.Score);
            // The fighter must also leave the manager's private liveEnemies set.
            Assert.DoesNotContain(fighter.gameObject, Field<HashSet<GameObject>>(game.Manager, "liveEnemies"));
            AssertClean();
        }
        [Fact]
        public void MissilesSpareBossesExplodeWhenShotAndTheAlertBeepsWhileAnyLive()
        {
            Load(1);
            // The boss sits at z 50, between the origin and the first missile fired from z 100;
            // the second starts 60 units higher.
            var boss = new GameObject("Boss") { tag = "Boss" };
            boss.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
            boss.transform.position = new Vector3(0, 0, 50);
            var first = GameScene.FireMissile(new Vector3(0, 0, 100));
            var second = GameScene.FireMissile(new Vector3(0, 60, 200));
            Assert.True(beep.isPlaying);
            EngineHost.RunFor(1);
            // The first missile is expected to still be live after a second while the boss stands
            // in its path.
            Assert.True(first.activeSelf);
            boss.SetActive(false);
            Until(() => !first.activeSelf, 1);
            // The alert keeps beeping while the second missile is still live.
            Assert.True(beep.isPlaying);

            Shoot(second.transform);
            Assert.False(second.activeSelf);
            Assert.False(beep.isPlaying);
            AssertClean();
        }

        [Fact]
        public void FightersHoldFireOutOfRangeAndFireFasterAboveWave8()
        {
            // With the minimum range raised to 300, no missile may be fired during twenty seconds
            // of wave 9.
            EngineHost.SetField(game.Fighter.GetComponent<MissileLauncher>(), "minFiringDistance", 300f);
            EngineHost.SetField(game.Fighter.GetComponent<MissileLauncher>(), "maxFiringDistance", 1000f);
            Load(9);
            EngineHost.RunFor(20);
            Assert.Empty(EnemyMissile.LiveEnemyMissiles);
            Assert.All(Live<MissileLauncher>(), l => Assert.Equal((3f, 5f), (Field<float>(l, "missileDelayMin"), Field<float>(l, "missileDelayMax"))));
            AssertClean();
        }

        [Fact]
        public void NoMissileAlertOnBossWaves()
        {
            // Wave 4 is a boss wave, and the alert must stay silent even right after a missile is
            // fired.
            Load(4);
            GameScene.FireMissile(new Vector3(0, 0, 100));
            Assert.False(beep.isPlaying);
            AssertClean();
        }

        [Fact]
        public void AbductorLiftsThePlayerUntilShotAndTheNextOneFollows()
        {
            // Three hit points on the prefab mean three shots are needed, and the two damage
            // sounds let the clip order be checked.
            var health = game.Abductor.GetComponent<HealthTracker>();
            health.startingHitPoints = 3;
            EngineHost.SetField(game.Abductor.GetComponent<Abductor>(), "damageSounds", new[] { Clip("a"), Clip("b") });
            Load(5);
            // Destroys every live lander, used each frame while waiting.
            Action defend = () => { foreach (var l in Live<Lander>()) Kill(l); };
            Until(() => Live<Abductor>().Length == 1, 45, defend);
            var abductor = Live<Abductor>()[0];
            Until(() => TractorBeam.Instance.gameObject.activeSelf, 25, defend);
            Assert.Equal(new Vector3(0, 50, 0), abductor.transform.position);
            EngineHost.RunFor(5);
            // After five seconds of the beam, the rig is expected to have been lifted to height
            // 40.
            Assert.Equal(40f, world.Rig.transform.position.y);
            Assert.False(world.Player.IsLanded());

            var clips = new List<string>();
            int score = world.Player.Score;
            for (int i = 0; i < 3; i++)
            {
                Shoot(abductor);
                // The second AudioSource holds the damage clip, recorded after each shot.
                clips.Add(abductor.GetComponents<AudioSource>()[1].clip.name);
            }
            Assert.Equal(new[] { "a", "b", "b" }, clips);
            Assert.False(abductor.gameObject.activeSelf);
            Assert.False(TractorBeam.Instance.gameObject.activeSelf);
            Assert.Equal(score + 1000, world.Player.Score);
            float landing = Until(() => world.Player.IsLanded(), 5);
            // The time to land plus the wait for the next abductor must total between 20 and 40
            // seconds.
            Assert.InRange(landing + Until(() => Live<Abductor>().Length == 1, 41, defend), 20, 40);
            AssertClean();
        }
    }
}
