/*
 * Checks the player's laser and missile, and the bonus round that follows the fourth wave, by
 * driving the game through EngineHost. The constructor builds a world and boss scene, registers
 * missile, explosion and fizzle prefabs, and hooks two static events into counters. Each test
 * loads the scene, places targets or routes, presses buttons and steps frames, then asserts on
 * score, hit points and which pooled instances are active. Pooled reads the pool's own
 * bookkeeping, so instances already returned and inactive are found too.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Effects;
using Assets.Scripts.Enemies;
using Assets.Scripts.Game.BonusRound;
using Assets.Scripts.Obstacle;
using Assets.Scripts.Rendering;
using Assets.Scripts.Scenery;
using Assets.Scripts.UI;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class WeaponsAndBonusTests : EngineTest
    {
        readonly World world;
        readonly GameScene game;
        /// <summary>
        /// Last count reported by OnMissileCountUpdate; it stays -1 until the launcher reports one.
        /// </summary>
        int missilesLeft = -1;
        int fired;

        public WeaponsAndBonusTests()
        {
            world = new World();
            game = new GameScene(world, "Boss");
            world.Prefab("Boss");
            var missile = world.Prefab("PlayerMissile");
            // Gravity is off so the missile's path is not pulled downward while it flies.
            missile.AddComponent<Rigidbody>().useGravity = false;
            missile.AddComponent<BoxCollider>();
            missile.AddComponent<PlayerMissile>();
            world.Prefab("SphericalExplosion").AddComponent<SphericalExplosion>();
            world.Prefab("PlayerRocketFizzle");
            PlayerMissileLauncher.OnMissileCountUpdate += n => missilesLeft = n;
            Player.OnFire += () => fired++;
        }

        /// <summary>
        /// Builds a 6-unit box on layer 10 that both weapons can hit and that pools itself when it
        /// dies. It is activated only after its fields are set, so its components start with these
        /// values.
        /// </summary>
        static HealthTracker Target(Vector3 position, int hitPoints)
        {
            var go = Inactive("Target");
            go.layer = 10;
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(6, 6, 6);
            var health = Add<HealthTracker>(go, ("startingHitPoints", hitPoints), ("score", 100), ("poolOnDeath", true));
            go.AddComponent<LaserTarget>();
            go.AddComponent<PlayerMissileTarget>();
            go.SetActive(true);
            return health;
        }

        /// <summary>
        /// Maps each instance in the pool's typeOfInstance table back to its prefab name and keeps
        /// those matching name, whether active or not.
        /// </summary>
        GameObject[] Pooled(string name) =>
            Field<Dictionary<GameObject, string>>(world.Pool, "typeOfInstance").Where(p => p.Value == name).Select(p => p.Key).ToArray();

        /// <summary>
        /// One press is followed by one frame so the button is seen before the caller asserts.
        /// </summary>
        static void Press(string button)
        {
            EngineHost.PressButton(button);
            EngineHost.Step();
        }

        [Fact]
        public void LaserAndMissileDamageWhatTheyHit()
        {
            game.Load();
            var shot = Target(new Vector3(0, 0, 100), 1);
            Press("Fire1");
            // A 1 HP target dies to a single laser shot, is pooled rather than destroyed, and adds
            // its score of 100.
            Assert.Equal((1, false, 100), (fired, shot.gameObject.activeSelf, world.Player.Score));

            var picked = Target(new Vector3(25, 0, 200), 20);
            var beside = Target(new Vector3(25, 2, 200), 10);
            var far = Target(new Vector3(25, 20, 200), 10);
            Press("Fire2");
            EngineHost.RunFor(2);
            // The missile hits picked (20 to 10) and its blast takes 10 from beside, 2 units away,
            // which dies and brings the score to 200. far, 20 units off, keeps its 10, and one of
            // three missiles is spent.
            Assert.Equal((10, 0, 10, 200, 2), (picked.hitPoints, beside.hitPoints, far.hitPoints, world.Player.Score, missilesLeft));
            AssertClean();
        }

        [Fact]
        public void WeaponsKeepToTheirRules()
        {
            game.Load();
            var shot = Target(new Vector3(0, 0, 100), 1);
            world.Player.CanFire = false;
            Press("Fire1");
            Press("Fire2");
            // With CanFire off, neither button harms the target or puts a missile in the pool.
            Assert.Equal((1, true, 0), (fired, shot.gameObject.activeSelf, Pooled("PlayerMissile").Length));
            world.Player.CanFire = true;
            world.Launcher.CanFireMissile = false;
            Press("Fire2");
            Assert.Empty(Pooled("PlayerMissile"));

            // Nothing up there to pick: the missile fizzles after 10 s and is pooled still.
            world.Launcher.CanFireMissile = true;
            world.Camera.transform.rotation = Quaternion.Euler(-90, 0, 0);
            Press("Fire2");
            var missile = Pooled("PlayerMissile").Single();
            EngineHost.RunFor(9.9f);
            Assert.Empty(Pooled("PlayerRocketFizzle"));
            // The fizzle must not appear at 9.9 s but must appear by 10.1 s, with the missile
            // inactive and its velocity cleared.
            EngineHost.RunFor(0.2f);
            Assert.Equal((true, false, Vector3.zero), (Pooled("PlayerRocketFizzle").Single().activeSelf, missile.activeSelf, missile.GetComponent<Rigidbody>().velocity));

            // Down into the ground, which is no target: it explodes all the same.
            world.Camera.transform.rotation = Quaternion.Euler(90, 0, 0);
            Press("Fire2");
            Press("Fire2");
            Press("Fire2");
            // One missile went upward, so the first two presses use the last two and the third
            // finds none: 0 left and 2 in flight.
            Assert.Equal((0, 2), (missilesLeft, Pooled("PlayerMissile").Count(m => m.activeSelf)));
            EngineHost.RunFor(0.5f);
            // Each missile explodes on the ground, while the target at z 100 in front stays
            // active.
            Assert.Equal((2, true), (Pooled("SphericalExplosion").Count(e => e.activeSelf), shot.gameObject.activeSelf));
            game.Manager.OnNewLevel();
            // Starting a new level refills the launcher to three.
            Assert.Equal(3, missilesLeft);
            AssertClean();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BonusRoundAfterTheFourthWave(bool shootAll)
        {
            world.Prefab("EnemyScore").AddComponent<DynamicText>();
            var ring = world.Prefab("WarpRing");
            ring.AddComponent<LineGroup>();
            ring.AddComponent<WarpRing>();
            var target = world.Prefab("WarpTarget");
            target.AddComponent<Rigidbody>().useGravity = false;
            target.AddComponent<BoxCollider>().size = new Vector3(6, 6, 6);
            Add<HealthTracker>(target, ("startingHitPoints", 1), ("poolOnDeath", true));
            target.AddComponent<LaserTarget>();
            target.AddComponent<SpawnEffect>();
            target.AddComponent<WarpTarget>();
            // The hook runs when the scene loads, so the wave and routes are in place before the
            // manager and spawner use them.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                EngineHost.SetField(game.Manager, "debugWave", 4);
                EngineHost.SetField(game.TargetSpawner, "routes", Enumerable.Range(0, 5).Select(i =>
                {
                    var route = Inactive("Route", game.TargetSpawner.gameObject);
                    Waypoint next = null;
                    // Waypoints are made from z 400 down to 100, each pointing at the one made
                    // before. The last one, at z 100, becomes the route's start, so targets move
                    // away from 100 to 400. The five routes sit at x -20, -10, 0, 10 and 20.
                    for (int z = 400; z > 0; z -= 100)
                    {
                        var point = Inactive("Waypoint", route);
                        point.transform.localPosition = new Vector3(i * 10 - 20, 0, z);
                        next = Add<Waypoint>(point, ("nextWaypoint", next));
                    }
                    return Add<Route>(route, ("firstWaypoint", next));
                }).ToArray());
            };
            game.Load();
            // Removing the only boss ends the fourth wave so the bonus round can begin.
            game.Manager.RemoveFromLiveEnemies(Pooled("Boss").Single());
            // The 750-frame cap keeps the test from hanging if the bonus round never starts.
            for (int frame = 0; frame < 750 && !game.Bonus.activeSelf; frame++)
            {
                EngineHost.Step();
            }
            int score = world.Player.Score;
            Assert.Equal((true, "PrepareForWarp", false), (game.PrepareForWarpSign.activeSelf, world.LastAnnouncement, world.Launcher.CanFireMissile));
            EngineHost.RunFor(3.1f);
            Assert.Equal((0f, false, false, false, false, false), (game.Horizon.GetComponent<LineGroup>().LineColor.a, Pooled("Crate").Any(c => c.activeSelf), game.PrepareForWarpSign.activeSelf, game.Ground.activeSelf, ShieldDeco.Instance.gameObject.activeSelf, Radar.Instance.gameObject.activeSelf));
            string mountains = Mountains();

            EngineHost.RunFor(2);
            var rings = Pooled("WarpRing").Where(r => r.activeSelf).ToArray();
            Assert.InRange(rings.Length, 7, 8);
            Assert.Equal(rings.Length, rings.Select(r => r.GetComponent<LineGroup>().initialColor).Distinct().Count());
            // Rings must differ in colour, and the rig drops to y -45 for the warp.
            Assert.Equal((-45f, true), (world.Rig.transform.position.y, Field<GameObject>(game.BonusRound, "warpParticles").activeSelf));

            for (int frame = 0; frame < 5000 && game.Bonus.activeSelf; frame++)
            {
                // A player shoots them once they have grown to full size.
                var live = Pooled("WarpTarget").FirstOrDefault(t => t.activeSelf && t.transform.localScale.x == 1);
                if (shootAll && live != null)
                {
                    // Aims ahead of the target by its velocity times 0.02, so the laser meets it
                    // where it moves next.
                    world.Camera.transform.LookAt(live.transform.position + live.GetComponent<Rigidbody>().velocity * 0.02f);
                    EngineHost.PressButton("Fire1");
                }
                EngineHost.Step();
            }
            var scores = Pooled("EnemyScore").Select(t => Field<string>(t.GetComponent<DynamicText>(), "text"));
            Assert.Equal(shootAll ? string.Join(",", Enumerable.Repeat("25,50,100,200,400", 5)) : "", string.Join(",", scores));
            // The popups total 775 per route, 3875 for five, and the score rises by 1000 more when
            // all are shot and the perfect sign shows.
            Assert.Equal((shootAll ? 4875 : 0, shootAll), (world.Player.Score - score, game.PerfectSign.activeSelf));
            Assert.Equal((5, true, true, true, true), (game.Manager.Level, game.Ground.activeSelf, ShieldDeco.Instance.gameObject.activeSelf, Radar.Instance.gameObject.activeSelf, world.Launcher.CanFireMissile));
            Assert.NotEqual(mountains, Mountains());
            EngineHost.RunFor(5);
            Assert.Equal((1f, true), (game.Horizon.GetComponent<LineGroup>().LineColor.a, world.Player.IsLanded()));
            AssertClean();
        }

        /// <summary>
        /// Joins the second point of every horizon line after the first, as a fingerprint to tell
        /// whether the mountains were rebuilt.
        /// </summary>
        string Mountains() => string.Join(";", game.Horizon.GetComponentsInChildren<LineRenderer>().Skip(1).Select(l => l.GetPosition(1)));
    }
}
