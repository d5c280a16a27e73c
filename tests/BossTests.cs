/*
 * Plays the cannon boss and head boss waves from arrival to explosion in a frame-stepped engine
 * and checks each stage. The constructor builds every prefab the waves use: explosions, the warp
 * portal, the suction ring, and both bosses assembled part by part, with private fields set by
 * name. Each test starts a level with Play, whose sceneLoaded handler sets the manager's debug
 * wave once the load completes. Time then advances through Until and EngineHost.RunFor, and damage
 * goes straight to HealthTracker components. Clones are looked up as direct children of the
 * manager, while gibs are looked up among the Game scene's roots.
 */
using System;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Anim;
using Assets.Scripts.Audio;
using Assets.Scripts.Effects;
using Assets.Scripts.Enemies;
using Assets.Scripts.Enemies.HeadBoss;
using Assets.Scripts.Rendering;
using Assets.Scripts.Scenery;
using Assets.Scripts.Utility;
using Tests.Support;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests;

/// <summary>Cannon boss and head boss.</summary>
public class BossTests : EngineTest
{
    readonly World world;
    readonly GameScene game;

    public BossTests()
    {
        world = new World();
        game = new GameScene(world, "Boss1", "HeadBoss");
        foreach (var name in new[] { "SmallExplosion", "LargeExplosion" })
            world.Prefab(name);
        With(world.Prefab("PersistentAudioPlayer"), typeof(AudioSource), typeof(PersistentAudioPlayer));
        With(world.Prefab("WarpPortal"), typeof(SpawnEffect), typeof(WarpPortal));
        With(world.Prefab("SuctionRing"), typeof(LineRenderer), typeof(LineGroup), typeof(SuctionRing));
        // The bosses fire the enemy missile, slowed so none reaches the player.
        game.EnemyMissile.name = "BossMissile";
        // Both difficulty velocities get the same value, so the missile speed is 5 whichever
        // difficulty the level picks.
        foreach (var (field, value) in new (string, object)[] { ("easyVelocity", 5f), ("hardVelocity", 5f) })
            EngineHost.SetField(game.EnemyMissile.GetComponent<EnemyMissile>(), field, value);
        CannonBoss();
        HeadBoss();
    }

    /// <summary>
    /// Components are added in the order given and the same object is returned, so a Prefab or
    /// Inactive call can be built up and returned in one expression.
    /// </summary>
    static GameObject With(GameObject go, params Type[] components)
    {
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    // debugWave lays out the crates on a boss wave.
    void Play(int level)
    {
        // The handler fires when the scene load completes, so the level reaches the new scene's
        // manager before any later frame runs.
        SceneManager.sceneLoaded += (s, m) => EngineHost.SetField(game.Manager, "debugWave", level);
        game.Load(level);
    }

    /// <summary>
    /// Searches only the direct children, through the Transform enumerator's copy of the child
    /// list; deeper descendants are not found.
    /// </summary>
    static GameObject[] Under(Transform parent, string name) =>
        parent.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToArray();

    /// <summary>
    /// Instantiated copies carry the "(Clone)" suffix, so Spawned("Boss1") matches objects named
    /// "Boss1(Clone)" directly under the manager.
    /// </summary>
    GameObject[] Spawned(string name) => Under(game.Manager.transform, name + "(Clone)");

    static void Until(Func<bool> done, float seconds)
    {
        // done is checked before each step, so a condition that is already true costs no frame.
        // Each step adds EngineHost.FrameTime, and the test fails once that total reaches seconds
        // with done still false.
        for (float t = 0; !done(); t += EngineHost.FrameTime)
        {
            Assert.True(t < seconds);
            EngineHost.Step();
        }
    }

    /// <summary>
    /// Damage is dealt straight to the part's HealthTracker, without any collision.
    /// </summary>
    static void Hit(GameObject part, int damage) => part.GetComponent<HealthTracker>().ApplyDamage(damage);

    // With the missiles shot the wave ends: the boss left the live enemies.
    void ClearMissilesAndEndWave()
    {
        // Iterates a copy, so changes the hits make to the live list don't disturb the loop.
        foreach (var m in EnemyMissile.LiveEnemyMissiles.ToArray())
            Hit(m, 1);
        // One frame is enough for the manager to see the wave is over and show the interstitial.
        EngineHost.Step();
        Assert.True(game.Interstitial.activeSelf);
    }

    // Height, and distance from the middle.
    static Vector2 Place(GameObject boss) =>
        new Vector2(boss.transform.position.y, Mathf.Round(new Vector2(boss.transform.position.x, boss.transform.position.z).magnitude));

    // Its tag and body (its parts have neither) let its missiles out.
    GameObject Boss(string name)
    {
        var boss = With(world.Prefab(name), typeof(Rigidbody), typeof(LineRenderer), typeof(LineGroup), typeof(Gibber));
        boss.tag = "Boss";
        boss.GetComponent<Rigidbody>().isKinematic = true;
        return boss;
    }

    static GameObject Part(string name, GameObject boss, float x, float y, int hitPoints, params Type[] components)
    {
        // Parts start inactive and the boss code switches them on; the tests wait for a cannon's
        // activeSelf to know the boss has arrived.
        var part = Inactive(name, boss);
        part.transform.localPosition = new Vector3(x, y, 0);
        part.AddComponent<HealthTracker>().startingHitPoints = hitPoints;
        return With(part, components);
    }

    void CannonBoss()
    {
        var boss = Boss("Boss1");
        boss.AddComponent<SpawnEffect>();
        // The test sees these two scales at work: the boss starts at zero scale and reaches 2 on
        // every axis by 0.8 s.
        var spawn = Add<BossSpawn>(boss, ("warpPortalScale", 300f), ("bossScale", 2f));
        var cannons = new[] { -20f, 20f }.Select(x =>
        {
            // Cannons start with 0 hit points; the values the tests read later (3, 5 or 7) come
            // from BossCannon's per-difficulty settings.
            var cannon = Part("Cannon", boss, x, 0, 0);
            // This child becomes the "Model (Gib)" root when its cannon dies. Its red initial
            // colour is what the respawn check expects back instead of white.
            var model = With(Inactive("Model", cannon), typeof(LineRenderer), typeof(Gibber));
            Add<LineGroup>(model, ("initialColor", Color.red));
            Add<BossCannon>(cannon, ("missileDelayEasy", 2f), ("hitPointsEasy", 3), ("missileDelayMedium", 1.5f),
                ("hitPointsMedium", 5), ("missileDelayHard", 1f), ("hitPointsHard", 7), ("model", model));
            return cannon;
        }).ToArray();
        EngineHost.SetField(spawn, "mainBossController", Add<Boss1>(boss, ("score", 5000), ("cannons", cannons),
            ("smallExplosionPrefab", "SmallExplosion"), ("largeExplosionPrefab", "LargeExplosion"), ("dyingSound", Clip("Dying", 3))));
    }

    // The behaviours switch these by state name.
    static void Anim(GameObject boss, params string[] names) =>
        Add<LineAnimation>(boss, ("states", names.Select(name =>
        {
            // Each state holds one line on the boss's own LineRenderer with two zero points, which
            // is enough for the states to be switched by name.
            var lineState = new IndividualLineState();
            EngineHost.SetField(lineState, "lineRenderer", boss.GetComponent<LineRenderer>());
            EngineHost.SetField(lineState, "points", new Vector3[2]);
            var state = new LineAnimationState { Name = name };
            EngineHost.SetField(state, "lines", new[] { lineState });
            return state;
        }).ToArray()));

    void HeadBoss()
    {
        var boss = Boss("HeadBoss");
        // Two separate LineAnimation components are added: one holds the mouth states and the
        // other the eye states.
        Anim(boss, "Mouth Closed", "Mouth Open");
        Anim(boss, "Eyes Closed", "Eyes Open");
        // Eyes sit 10 either side and 10 up, with 2 hit points each, exactly the damage the head
        // boss test deals per eye.
        var eyes = new[] { -10f, 10f }.Select(x => Part("Eye", boss, x, 10, 2, typeof(MeshRenderer), typeof(MeshCollider))).ToArray();
        foreach (var eye in eyes)
            Add<HeadBossEye>(eye, ("missileSource", eye.transform), ("destroyedExplosionPrefab", "Explosion"));
        // Its 3 hit points match the Hit(mouth, 3) used to end each sucking phase.
        var mouth = Part("Mouth", boss, 0, -10, 3, typeof(MeshRenderer), typeof(BoxCollider));
        Add<HeadBossMouth>(mouth, ("suctionTarget", mouth.transform), ("destroyedExplosionPrefab", "Explosion"));

        // Only LandingBehaviour starts enabled; the others are switched on in turn, which the test
        // follows by waiting on their enabled flags.
        Add<LandingBehaviour>(boss, ("eyes", eyes), ("mouth", mouth));
        Add<PoweringUpBehaviour>(boss, ("eyes", eyes)).enabled = false;
        // timeToSwitch is the 8 s after which unhurt eyes shut and the mouth opens, as the test's
        // second cycle shows.
        Add<AttackingBehaviour>(boss, ("eyes", eyes), ("timeToSwitch", 8f), ("firingRates", new[] { 2f, 1f }),
            ("minTravelTimes", new[] { 1f, 0.5f }), ("pauseTimes", new[] { 0.5f, 0.2f })).enabled = false;
        Add<SuckingBehaviour>(boss, ("eyes", eyes), ("mouth", mouth), ("score", 10000)).enabled = false;
        Add<SuckToAttackTransitionBehaviour>(boss, ("eyes", eyes)).enabled = false;
        Add<ExplodingBehaviour>(boss, ("smallExplosionPrefab", "SmallExplosion"), ("largeExplosionPrefab", "LargeExplosion"),
            ("eyes", eyes), ("dyingSound", Clip("Roar", 3))).enabled = false;
    }

    /// <summary>
    /// Reads the mouth's private crate field, so each call returns whichever crate is being pulled
    /// at that moment.
    /// </summary>
    static Crate Pulled(GameObject mouth) => Field<Crate>(mouth.GetComponent<HeadBossMouth>(), "crate");

    [Fact]
    public void CannonBossWarpsInFightsAndExplodes()
    {
        // Level 4 is the first cannon boss wave, so the cannons get the easy 3 hit points.
        Play(4);
        var boss = Spawned("Boss1").Single();
        var controller = boss.GetComponent<Boss1>();
        var portal = Spawned("WarpPortal").Single();
        // While it warps in, the boss is disabled, at zero scale and far out, with the portal
        // opened on its spot.
        Assert.False(controller.enabled);
        Assert.Equal(Vector3.zero, boss.transform.localScale);
        Assert.Equal(new Vector2(1000, 2000), Place(boss));
        Assert.Equal(boss.transform.position, portal.transform.position);

        EngineHost.RunFor(0.8f);
        Assert.Equal(new Vector3(2, 2, 2), boss.transform.localScale);
        var cannons = Field<GameObject[]>(controller, "cannons");
        // The cannons show once the boss has flown in to 100 up and 500 out; 5.1 s bounds that
        // flight.
        Until(() => cannons[0].activeSelf, 5.1f);
        Assert.Equal(new Vector2(100, 500), Place(boss));
        Assert.All(cannons, c => Assert.Equal(3, c.GetComponent<HealthTracker>().hitPoints));
        Assert.False(portal.activeSelf);

        EngineHost.RunFor(3.1f);
        // The constructor slowed the missiles, so those fired during the 3.1 s are still live.
        Assert.Equal(2, EnemyMissile.LiveEnemyMissiles.Count);
        // The first dead cannon leaves its model's gib in the scene but no score; the 5000 comes
        // only with the second.
        Hit(cannons[0], 3);
        var scene = SceneManager.GetSceneByName("Game");
        Assert.Single(scene.GetRootGameObjects(), g => g.name == "Model (Gib)");
        Assert.Equal(0, world.Player.Score);

        Hit(cannons[1], 3);
        Assert.Equal(5000, world.Player.Score);
        // The boss then explodes and deactivates, spawning 8 small explosions and one large one
        // and leaving its own gib at the scene root.
        Until(() => !boss.activeSelf, 4.5f);
        Assert.Equal(8, Spawned("SmallExplosion").Length);
        Assert.Single(Spawned("LargeExplosion"));
        Assert.Single(scene.GetRootGameObjects(), g => g.name == "Boss1(Clone) (Gib)");
        ClearMissilesAndEndWave();

        // A later wave spawns the pooled boss again, and its cannons take their tint again.
        Assert.Same(boss, ObjectPool.GetObjectForType("Boss1"));
        // Spawn is called directly on the same pooled object, without a new wave.
        boss.GetComponent<BossSpawn>().Spawn();
        Until(() => cannons[0].activeSelf, 6f);
        EngineHost.RunFor(0.2f);
        Assert.All(cannons, c => Assert.NotEqual(Color.white, c.GetComponentInChildren<LineGroup>().LineColor));
        AssertClean();
    }

    // Each later cannon boss wave is harder: medium on the second, hard from the third.
    [Theory]
    [InlineData(12, 5, 1.5f)]
    [InlineData(20, 7, 1f)]
    public void CannonDifficultyFollowsTheLevel(int level, int hitPoints, float missileDelay)
    {
        // Levels 12 and 20 are the second and third cannon boss waves. The tuple checks hit points
        // and the private missileDelay together; 1.5 and 1 are exact float values.
        Play(level);
        var cannons = Field<GameObject[]>(Spawned("Boss1").Single().GetComponent<Boss1>(), "cannons");
        // The values are read once the cannons show, as in the easy test.
        Until(() => cannons[0].activeSelf, 6f);
        Assert.All(cannons, c => Assert.Equal((hitPoints, missileDelay),
            (c.GetComponent<HealthTracker>().hitPoints, Field<float>(c.GetComponent<BossCannon>(), "missileDelay"))));
        AssertClean();
    }

    [Fact]
    public void HeadBossAttacksSucksThreeTimesAndExplodes()
    {
        // Level 24 is past the firing-rate table: the last rate holds.
        Play(24);
        // The eyes and mouth are read back from the behaviours' fields; they are the objects the
        // constructor built.
        var boss = Spawned("HeadBoss").Single();
        var landing = boss.GetComponent<LandingBehaviour>();
        var attacking = boss.GetComponent<AttackingBehaviour>();
        var eyes = Field<GameObject[]>(attacking, "eyes");
        var mouth = Field<GameObject>(boss.GetComponent<SuckingBehaviour>(), "mouth");

        // Landing ends at the same spot as the cannon boss. The eye colliders are still off until
        // attacking starts, so the eyes cannot be hit yet.
        Until(() => !landing.enabled, 3.1f);
        Assert.Equal(new Vector2(100, 500), Place(boss));
        Assert.All(eyes, e => Assert.False(e.GetComponent<MeshCollider>().enabled));
        Until(() => attacking.enabled, 1.1f);
        EngineHost.Step();
        // One frame after attacking turns on, the eye colliders are on.
        Assert.All(eyes, e => Assert.True(e.GetComponent<MeshCollider>().enabled));
        Assert.All(eyes, e => Assert.Equal(1f, e.GetComponent<HeadBossEye>().missileDelay));
        EngineHost.RunFor(3.1f);
        // The range, not an exact count, leaves room for when each eye's first missile falls.
        Assert.InRange(EnemyMissile.LiveEnemyMissiles.Count, 4, 6);

        // First cycle: the eyes are shot (before the 8 s switch); the mouth opens, spawns rings, drops its crate when shot.
        foreach (var eye in eyes)
            Hit(eye, 2);
        // With both eyes dead the attack ends early. The mouth appears within 5.3 s, already
        // pulling a crate.
        Until(() => mouth.activeSelf, 5.3f);
        var crate = Pulled(mouth);
        EngineHost.RunFor(0.6f);
        // After 0.6 s a suction ring has been spawned as a child of the mouth, 45 to 50 units away
        // from it.
        var ring = Under(mouth.transform, "SuctionRing(Clone)").Single();
        Assert.InRange(Vector3.Distance(ring.transform.position, mouth.transform.position), 45, 50);
        // Killing the mouth hides its ring at once.
        Hit(mouth, 3);
        Assert.False(ring.activeSelf);
        EngineHost.Step();
        // A negative dot product of the crate's velocity with its direction to the mouth means the
        // dropped crate is moving away from the mouth.
        Assert.True(Vector3.Dot(crate.GetComponent<Rigidbody>().velocity, mouth.transform.position - crate.transform.position) < 0);
        Until(() => attacking.enabled, 3.1f);
        Assert.All(eyes, e => Assert.True(e.activeSelf));

        // Second cycle: time runs out and the eyes shut; the mouth swallows a crate and pulls the next.
        Until(() => mouth.activeSelf, 13f);
        Assert.All(eyes, e => Assert.False(e.activeSelf));
        crate = Pulled(mouth);
        // This time the pulled crate is swallowed within 3 s; the manager's count drops to 7 and
        // it announces the loss.
        Until(() => !crate.gameObject.activeSelf, 3f);
        Assert.Equal(7, game.Manager.LiveCrateCount);
        Assert.Equal("CrateLost", world.LastAnnouncement);
        // One frame later the mouth pulls the next crate, with gravity off while it is held.
        EngineHost.Step();
        Assert.True(Pulled(mouth).gameObject.activeSelf);
        Assert.False(Pulled(mouth).GetComponent<Rigidbody>().useGravity);

        // Third: the boss explodes.
        Hit(mouth, 3);
        // That kill ended the second sucking phase. The mouth opens a third time after another
        // attack phase, and no score has been given yet.
        Until(() => mouth.activeSelf, 17f);
        Assert.Equal(0, world.Player.Score);
        Hit(mouth, 3);
        // Only the third mouth kill pays SuckingBehaviour's 10000.
        Assert.Equal(10000, world.Player.Score);
        Until(() => !boss.activeSelf, 4.5f);
        // Once the boss is gone, LandingBehaviour is enabled again.
        Assert.True(landing.enabled);
        Assert.Equal(8, Spawned("SmallExplosion").Length);
        ClearMissilesAndEndWave();
        AssertClean();
    }
}
