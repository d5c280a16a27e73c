/*
 * Builds the Game scene's hierarchy and the enemy prefabs the way the scene and prefab files
 * would. The constructor registers the prefabs with the World's pool first. This needs World's
 * Master content to exist already, because Prefab parents each template under PrefabRoot and
 * writes it into Pool. It then registers Build as the filler for "Game", so a fresh hierarchy is
 * built and the public references are reassigned each time Game loads. Build creates everything
 * under an inactive root, sets serialized fields by name, and activates the root last, so every
 * component wakes already wired.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Effects;
using Assets.Scripts.Enemies;
using Assets.Scripts.Game;
using Assets.Scripts.Game.BonusRound;
using Assets.Scripts.Rendering;
using Assets.Scripts.Scenery;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using Assets.Scripts.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tests.Support
{
    /// <summary>
    /// What the Game scene holds (GameManager with its signs, interstitial, bonus round, horizon,
    /// ground, shield deco, radar and wave text) and the prefabs a wave asks the pool for (crates,
    /// landers, fighters with their missiles, abductors), built as the scene and prefabs would.
    /// </summary>
    public class GameScene
    {
        /// <summary>
        /// The fields from Manager down to TargetSpawner point at the objects from the latest Game
        /// load. The prefab fields are set once, by the constructor.
        /// </summary>
        public readonly World World;
        public GameManager Manager;
        public GameObject Interstitial, DefendSign, Horizon, Ground, Bonus, PrepareForWarpSign, PerfectSign;
        public CrateBonusCounter CrateCounter;
        public DynamicText NextBonusText, WaveLabel, LevelTimer;
        public GameOverText GameOver;
        public BonusRoundManager BonusRound;
        public TargetSpawner TargetSpawner;
        public GameObject Lander, SuperLander, Fighter, Abductor, Crate, EnemyMissile;

        public GameScene(World world, params string[] bossPrefabNames)
        {
            World = world;
            // Prefabs must exist before Game loads, because the filler only builds the scene
            // objects.
            BuildPrefabs();
            // Fill keeps one filler per scene name, so a second GameScene on the same World
            // replaces this one.
            world.Fill("Game", () => Build(bossPrefabNames));
        }

        /// <summary>Starts a run as the level selection does: start wave, bonus, then Game loads.</summary>
        public void Load(int startLevel = 1, int bonus = 0)
        {
            // These statics are set before the load so Game's scripts read them when the scene
            // comes up.
            LevelSelector.StartLevel = startLevel;
            LevelSelector.Bonus = bonus;
            SceneManager.LoadSceneAsync("Game", LoadSceneMode.Additive);
            // Two frames are stepped so the additive load can complete and the Game filler run
            // before the caller continues.
            EngineHost.Step(2);
        }

        /// <summary>An enemy missile from the pool, fired from a point as a launcher fires it.</summary>
        public static GameObject FireMissile(Vector3 from)
        {
            // The pool is asked by name, which matches the "EnemyMissile" prefab registered in
            // BuildPrefabs.
            var missile = ObjectPool.GetObjectForType("EnemyMissile");
            // The global:: qualifier is needed because inside this class the name EnemyMissile
            // refers to the GameObject field, not the type.
            missile.GetComponent<global::EnemyMissile>().Fire(from);
            return missile;
        }

        /// <summary>
        /// The object is parented before its active state is set and is inactive by default.
        /// Passing active true only makes it active once its parent is.
        /// </summary>
        static GameObject Child(string name, GameObject parent, bool active = false)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// This adds a DynamicText and returns the component of type T from the same object. Every
        /// call here passes DynamicText, so it returns the component just added.
        /// </summary>
        static T Text<T>(GameObject go) where T : Component
        {
            go.AddComponent<DynamicText>();
            return go.GetComponent<T>();
        }

        /// <summary>
        /// The root stays inactive until the end, so no component wakes before its fields are set.
        /// </summary>
        void Build(string[] bossPrefabNames)
        {
            var root = new GameObject("Game");
            root.SetActive(false);
            Manager = root.AddComponent<GameManager>();

            Interstitial = Child("Level Interstitial", root);
            var counterObj = Child("Crate Bonus Value", Interstitial);
            // The return value is discarded because only the text's presence matters. It is added
            // before CrateBonusCounter, on the same object.
            Text<DynamicText>(counterObj);
            CrateCounter = counterObj.AddComponent<CrateBonusCounter>();
            var nextParent = Child("Next Bonus", Interstitial);
            // The text child is active but sits under inactive parents, so it only shows when the
            // interstitial and Next Bonus are shown.
            NextBonusText = Text<DynamicText>(Child("Next Bonus Text", nextParent, true));
            Bonus = Child("Bonus Round", root);
            PrepareForWarpSign = Child("Prepare For Warp", Bonus);
            PerfectSign = Child("Perfect", Bonus);
            var particles = Child("Warp Particles", Bonus);
            particles.AddComponent<ParticleSystem>();
            var spawnerObj = Child("Target Spawner", Bonus);
            TargetSpawner = spawnerObj.AddComponent<TargetSpawner>();
            // An empty routes array gives the target spawner no routes to spawn along.
            EngineHost.SetField(TargetSpawner, "routes", new Route[0]);
            BonusRound = Bonus.AddComponent<BonusRoundManager>();
            var interstitial = Interstitial.AddComponent<LevelInterstitial>();
            // Each pair wires one LevelInterstitial field by name. counterObj and the next-bonus
            // text object are the same objects built above.
            foreach (var (field, obj) in new[] { ("completeText", Child("Complete", Interstitial)),
                ("crateBonusText", Child("Crate Bonus", Interstitial)), ("crateBonusValueText", counterObj),
                ("startBonusText", Child("Start Bonus", Interstitial)), ("nextBonusParent", nextParent),
                ("nextBonusText", NextBonusText.gameObject), ("prepareText", Child("Prepare", Interstitial)),
                ("bonusRound", Bonus) })
            {
                EngineHost.SetField(interstitial, field, obj);
            }

            var gameOverObj = Child("Game Over", root);
            GameOver = gameOverObj.AddComponent<GameOverText>();
            // The reason text is created active under the inactive Game Over object.
            EngineHost.SetField(GameOver, "reasonText", Text<DynamicText>(Child("Reason", gameOverObj, true)));
            DefendSign = Child("Defend The Crates", root);
            LevelTimer = Text<DynamicText>(Child("Level Timer", root));

            Horizon = Child("Horizon", root);
            var floor = Horizon.AddComponent<LineRenderer>();
            // The 80 points lie on a circle of radius 2000 at height -66. The angle step of 0.0785
            // gives about 6.28 after 80 points, close to one full turn. For example, i = 20 gives
            // angle 1.57, which is about (0, -66, 2000).
            floor.positionCount = 80;
            floor.SetPositions(Enumerable.Range(0, 80)
                .Select(i => new Vector3(Mathf.Cos(i * 0.0785f) * 2000f, -66f, Mathf.Sin(i * 0.0785f) * 2000f)).ToArray());
            Horizon.AddComponent<LineGroup>();
            Horizon.AddComponent<Fader>();
            Horizon.AddComponent<MountainGenerator>();
            Ground = Child("Ground", root, true);
            // The box is centred at -71 and is 10 high, so its top face sits at -66, the same
            // height as the horizon line.
            Ground.transform.position = new Vector3(0, -71f, 0);
            Ground.AddComponent<MeshRenderer>();
            Ground.AddComponent<BoxCollider>().size = new Vector3(4000f, 10f, 4000f);

            // GameManager gets the boss prefab names passed to the constructor and a single world
            // colour.
            foreach (var (field, value) in new (string, object)[] { ("levelInterstitial", Interstitial),
                ("gameOverSign", GameOver), ("defendCratesSign", DefendSign), ("levelTimer", LevelTimer),
                ("bossPrefabNames", bossPrefabNames), ("horizon", Horizon), ("ground", Ground),
                ("worldColours", new[] { new WorldColour { landscapeColour = Color.green, groundColour = Color.black } }) })
            {
                EngineHost.SetField(Manager, field, value);
            }
            // BonusRoundManager shares the horizon and ground objects with GameManager. It gets
            // the spawner's GameObject, not the TargetSpawner component.
            foreach (var (field, value) in new (string, object)[] { ("prepareForWarpSign", PrepareForWarpSign),
                ("horizon", Horizon), ("ground", Ground), ("warpParticles", particles),
                ("targetSpawner", spawnerObj), ("perfectSign", PerfectSign) })
            {
                EngineHost.SetField(BonusRound, field, value);
            }

            Child("Shield Deco", root, true).AddComponent<ShieldDeco>();
            Child("Radar", root, true).AddComponent<Radar>();
            WaveLabel = Text<DynamicText>(Child("Wave", root, true));
            WaveLabel.gameObject.AddComponent<WaveText>();
            Child("Tractor Beam", root, true).AddComponent<TractorBeam>();
            // Activating the root last wakes every component built above at once.
            root.SetActive(true);
        }

        void BuildPrefabs()
        {
            World.Prefab("SpawnFlash").AddComponent<SpawnFlash>();
            World.Prefab("EnemyFireSparks");
            // The name "Explosion" is what the missile's explosionPrefab field refers to below.
            World.Prefab("Explosion");
            // The player's head, which enemy missiles hit.
            World.Camera.gameObject.AddComponent<BoxCollider>();
            var mountain = World.Prefab("Mountain");
            mountain.AddComponent<LineRenderer>();

            Crate = World.Prefab("Crate");
            Crate.AddComponent<Rigidbody>();
            Crate.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
            // One hit point, so a single hit destroys a crate.
            Crate.AddComponent<HealthTracker>().startingHitPoints = 1;
            Crate.AddComponent<LaserTarget>();
            Crate.AddComponent<LineRenderer>();
            Crate.AddComponent<LineGroup>();
            Crate.AddComponent<Fader>();
            Crate.AddComponent<Assets.Scripts.Crate>();

            EnemyMissile = World.Prefab("EnemyMissile");
            // Gravity is off so a fired missile keeps its course.
            EnemyMissile.AddComponent<Rigidbody>().useGravity = false;
            EnemyMissile.AddComponent<BoxCollider>();
            EnemyMissile.AddComponent<AudioSource>();
            EnemyMissile.AddComponent<HealthTracker>().startingHitPoints = 1;
            EnemyMissile.AddComponent<LaserTarget>();
            // The global:: qualifier again selects the EnemyMissile type over the field of the
            // same name.
            EngineHost.SetField(EnemyMissile.AddComponent<global::EnemyMissile>(), "explosionPrefab", "Explosion");

            // Score values passed in are 150, 300, 100 and 1000. Only the two lander kinds get the
            // lander extras.
            Lander = Enemy("Lander", 150, true);
            SuperLander = Enemy("SuperLander", 300, true);
            Fighter = Enemy("Fighter", 100, false);
            Fighter.AddComponent<Orbiter>();
            Fighter.AddComponent<Flasher>();
            Fighter.AddComponent<MissileLauncher>();
            var fighter = Fighter.AddComponent<Fighter>();
            // The fighter's sounds are short clips: 0.5 s to spawn and 0.2 s for a hit.
            EngineHost.SetField(fighter, "spawnSound", World.Clip("spawn", 0.5f));
            EngineHost.SetField(fighter, "damageSounds", new[] { World.Clip("hit", 0.2f) });
            Abductor = Enemy("Abductor", 1000, false);
            Abductor.AddComponent<AudioSource>();
            // The abductor gets an AudioSource of its own besides the one that Enemy adds.
            EngineHost.SetField(Abductor.AddComponent<Abductor>(), "damageSounds", new[] { World.Clip("hit", 0.2f) });
        }

        /// <summary>The parts every enemy prefab shares; landers also get their claws, second audio source and radar blip.</summary>
        GameObject Enemy(string name, int score, bool lander)
        {
            // The rigidbody is kinematic with gravity off, so physics does not move the enemy. Its
            // 6-unit box collider makes it a target for hits.
            var go = World.Prefab(name);
            var rb = go.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.isKinematic = true;
            go.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 6f);
            go.layer = 10;
            go.AddComponent<AudioSource>();
            go.AddComponent<LineRenderer>();
            go.AddComponent<LineGroup>();
            go.AddComponent<SpawnEffect>();
            var health = go.AddComponent<HealthTracker>();
            health.startingHitPoints = 1;
            EngineHost.SetField(health, "score", score);
            // With poolOnDeath set, a killed enemy's HealthTracker is told to return it to the
            // pool.
            EngineHost.SetField(health, "poolOnDeath", true);
            go.AddComponent<LaserTarget>();
            go.AddComponent<Assets.Scripts.Obstacle.PlayerMissileTarget>();
            if (lander)
            {
                go.AddComponent<AudioSource>();
                // The two claws are inactive children. The blip is created active.
                var claws = new[] { Child("Claw", go), Child("Claw", go) };
                EngineHost.SetField(go.AddComponent<RadarTrackable>(), "blip", Child("Blip", go, true));
                EngineHost.SetField(go.AddComponent<Lander>(), "claws", claws);
                // GetComponent finds the Lander just added on the line above.
                EngineHost.SetField(go.GetComponent<Lander>(), "damageSounds", new[] { World.Clip("hit", 0.2f) });
            }
            return go;
        }
    }
}
