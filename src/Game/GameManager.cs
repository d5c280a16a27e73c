/*
 * Runs the main wave loop. OnNewLevel advances Level and sets how many landers, fighters and
 * abductors the level will spawn, or spawns a boss on every fourth level. Update counts down the
 * spawn timers. It ends the level once every enemy, every pending spawn and every enemy missile is
 * gone, crates remain, and the player has landed with shields left. Live enemies and crates are
 * tracked in two hash sets that other objects update through RemoveFromLiveEnemies and
 * RemoveFromLiveCrates. Losing the last crate calls Lose, which plays the game-over sequence and
 * swaps scenes. Instance is set in Start.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Enemies;
using Assets.Scripts.Save;
using Assets.Scripts.Scenery;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Menu;
using Assets.Scripts.Utility;
using Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Game
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Raised from OnNewLevel only when Level equals the level chosen in the selector, that is,
        /// on the first level of a run.
        /// </summary>
        public static event Action OnGameStart;
        public static event Action OnLose;
        public static event Action<int> OnNewLevelListener;

        /// <summary>
        /// Null until Start has run on the scene's GameManager.
        /// </summary>
        public static GameManager Instance => instance;
        private static GameManager instance;

        /// <summary>
        /// Landers appear on a horizontal ring 240–260 units around the camera.
        /// </summary>
        static readonly float MIN_LANDER_SPAWN_DISTANCE = 240f;
        static readonly float MAX_LANDER_SPAWN_DISTANCE = 260f;

        /// <summary>
        /// Crates go 15–45 units from the camera horizontally, at a fixed height, with no two of
        /// them within 10 units of each other.
        /// </summary>
        static readonly float MIN_CRATE_DISTANCE = 15.0f;
        static readonly float MAX_CRATE_DISTANCE = 45.0f;
        static readonly float CRATE_ALTITUDE = -65.0f;
        static readonly float CRATE_EXCLUSION_DISTANCE = 10.0f;

        static readonly float ABDUCTOR_SPAWN_DISTANCE = 1500f;
        static readonly float ABDUCTOR_SPAWN_ALTITUDE = 300f;

        static readonly int MAX_LANDERS = 30;
        static readonly int MAX_FIGHTERS = 15;
        /// <summary>
        /// Remaining spawn quotas for the current level, set in OnNewLevel and lowered by each
        /// spawn.
        /// </summary>
        int landersLeftToSpawn;
        int fightersLeftToSpawn;
        /// <summary>
        /// Counted down in Update. They are zeroed at level start, so the first lander wave and
        /// first fighter come on the first frame Update runs its spawning.
        /// </summary>
        float timeToNextLanderSpawn;
        float timeToNextFighterSpawn;
        float timeToNextAbductorSpawn;

        int landersPerWave;

        public int Level { get; private set; } = 0;
        public bool Lost { get; private set; } = false;

        [SerializeField]
        GameObject levelInterstitial = null;

        [SerializeField]
        GameOverText gameOverSign = null;

        [SerializeField]
        GameObject defendCratesSign = null;

        [SerializeField]
        DynamicText levelTimer = null;

        [SerializeField]
        string[] bossPrefabNames = null;

        [SerializeField]
        WorldColour[] worldColours = null;

        [SerializeField]
        GameObject horizon = null;

        [SerializeField]
        GameObject ground = null;

        [SerializeField, Tooltip("If set to > 0 then the game will start on this level. Should be zero on release.")]
        int debugWave = 0;

        bool bossLevel = false;
        bool bossDestroyed = false;

        float elapsedLevelTime = 0.0f;

        int spawnedAbductors = 0;
        int maxSpawnedAbductors;

        /// <summary>
        /// Only one abductor can be alive at a time. The next countdown starts only when
        /// OnAbductorDeath is called.
        /// </summary>
        bool liveAbductor;

        int worldColourIndex = 0;

        /// <summary>
        /// Level starts one below the selector's value because OnNewLevel increments it: a
        /// StartLevel of 5 gives Level 4 here and level 5 once OnNewLevel runs.
        /// </summary>
        void Start()
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Game"));
            instance = this;
            Player.Instance.Score = 0;
            defendCratesSign.SetActive(true);
            Level = LevelSelector.StartLevel - 1; // LevelSelector must set this variable.
            worldColourIndex = 0;
            MountainGenerator.LandscapeColor = worldColours[0].landscapeColour;
            horizon.SetActive(true);
            OnNewLevel();
            Player.Instance.HighlightCast = false;
        }

        /// <summary>
        /// The Lost guard means repeated calls start only one LeaveGame and raise OnLose once.
        /// </summary>
        public void Lose(GameOverReason reason)
        {
            if (!Lost)
            {
                Lost = true;
                if (OnLose != null)
                {
                    OnLose();
                }
                StartCoroutine(LeaveGame(reason));
            }
        }

        /// <summary>
        /// Game Over music, sign and announcement play for 5 seconds before the scene changes. A
        /// qualifying score goes to high-score entry; any other score goes to the title screen.
        /// </summary>
        IEnumerator LeaveGame(GameOverReason reason)
        {
            MusicController.Current.PlayTrack("Game_Over_Music", true, true, pitch: MusicController.Pitch.Full);
            gameOverSign.Show(reason);
            AnnouncerController.Current.PlayClip(Announcement.GameOver);

            yield return new WaitForSeconds(5.0f);
            Player.Instance.ResetHeight();
            ShieldDeco.Instance.gameObject.SetActive(false);

            string scene;
            if (HighScores.IsHighScore(Player.Instance.Score))
            {
                scene = "High Score Entry";
            }
            else
            {
                scene = "Title Screen";
            }

            // Master is made active before the additive load. Unloading Game then removes this
            // object and ends this coroutine.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Master"));
            SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
            SceneManager.UnloadSceneAsync("Game");
        }

        /// <summary>
        /// Called from Start and after a bonus round. It resets the level timer, advances Level and
        /// then either spawns a boss or sets the spawn quotas.
        /// </summary>
        public void OnNewLevel()
        {
            elapsedLevelTime = 0.0f;
            Player.Instance.CanFire = true;

            // debugWave takes effect only while Level is still 0, which happens on the first call
            // when StartLevel is 1.
            if (Level == 0 && debugWave > 0)
            {
                Level = debugWave;
            }
            else
            {
                Level++;
            }

            if (Level == LevelSelector.StartLevel && OnGameStart != null)
            {
                OnGameStart();
            }

            if (OnNewLevelListener != null)
            {
                OnNewLevelListener(Level);
            }

            // Crates are rebuilt on level 1, on each level right after a multiple of 4 (5, 9, 13,
            // …) and on the debug start level. Those are the levels following boss levels. Other
            // levels keep their surviving crates.
            if (Level == 1 || (Level - 1) % 4 == 0 || Level == debugWave)
            {
                MusicController.Current.FadeOut(0.25f);
                MusicController.Current.PlayTrack(MusicController.Current.SelectLevelTrack(Level), true, true, pitch: MusicController.Pitch.Full, delay: 1.25f);

                // Old crates go back to the pool before eight new ones are placed. This also
                // refills the set after FadeOutCrates has emptied it.
                foreach (GameObject crate in liveCrates)
                {
                    ObjectPool.PoolObject(crate);
                }
                liveCrates.Clear();
                for (int cratesToShow = 0; cratesToShow < MAX_CRATES; cratesToShow++)
                {
                    SpawnCrate();
                }

                AnnouncerController.Current.PlayClipDelayed(Announcement.DefendTheCrates, 1.0f);
            }
            else
            {
                MusicController.Current.PlayTrack(MusicController.Current.SelectLevelTrack(Level), true, true, pitch: MusicController.Pitch.Full, delay: 0.0f);
            }

            timeToNextLanderSpawn = 0.0f;
            timeToNextFighterSpawn = 0.0f;
            spawnedAbductors = 0;
            // Levels divisible by 4 are boss levels. Otherwise the quotas grow with Level. At
            // level 3 there are min(15, 5) = 5 fighters, min(30, 12) = 12 landers and min(5, 5) =
            // 5 landers per wave. Fighters reach their cap at level 8 and landers at level 12.
            if (Level % 4 == 0)
            {
                SpawnBoss();
            }
            else
            {
                bossLevel = false;

                fightersLeftToSpawn = Mathf.Min(MAX_FIGHTERS, 2 * Level - 1);
                landersLeftToSpawn = Mathf.Min(MAX_LANDERS, 6 + Level * 2);
                landersPerWave = Mathf.Min(5, 3 + (Level - 1)); // 3, 4, 5, 5, 5...

                SetMaxAbductorsForLevel();
                StartAbductorSpawnCountdownIfNecessary();
            }
        }

        /// <summary>
        /// Level 1 gets no abductors, levels 2–4 get one, 5–9 get two, 10–14 get three, and every
        /// later level gets four.
        /// </summary>
        private void SetMaxAbductorsForLevel()
        {
            if (Level == 1)
            {
                maxSpawnedAbductors = 0;
            }
            else if (Level < 5)
            {
                maxSpawnedAbductors = 1;
            }
            else if (Level < 10)
            {
                maxSpawnedAbductors = 2;
            }
            else if (Level < 15)
            {
                maxSpawnedAbductors = 3;
            }
            else
            {
                maxSpawnedAbductors = 4;
            }
        }

        /// <summary>
        /// Nothing here runs while the level interstitial or the game-over sign is showing, so
        /// timers and the end-of-level check freeze. When paused, Time.timeScale of 0 makes
        /// deltaTime 0 as well.
        /// </summary>
        void Update()
        {
            if (!levelInterstitial.activeSelf && !gameOverSign.gameObject.activeSelf)
            {
                elapsedLevelTime += Time.deltaTime;
                if (levelTimer.gameObject.activeSelf)
                {
                    levelTimer.SetText(elapsedLevelTime.ToString("n2"));
                }

                // On boss levels no timed spawns happen. The level ends only when liveEnemies
                // empties, as through the boss being removed.
                if (!bossLevel)
                {
                    timeToNextLanderSpawn -= Time.deltaTime;
                    timeToNextFighterSpawn -= Time.deltaTime;

                    // The abductor countdown advances only while none is alive and this level's
                    // quota is not used up.
                    if (!liveAbductor && spawnedAbductors < maxSpawnedAbductors)
                    {
                        timeToNextAbductorSpawn -= Time.deltaTime;
                        if (timeToNextAbductorSpawn <= 0.0f)
                        {
                            SpawnAbductor();
                        }
                    }

                    if (timeToNextLanderSpawn <= 0.0f && landersLeftToSpawn > 0)
                    {
                        SpawnLanderWave();
                    }
                    if (timeToNextFighterSpawn <= 0.0f && fightersLeftToSpawn > 0)
                    {
                        SpawnFighter();
                        // Count is 1 when the fighter just added is the only live enemy. With no
                        // landers left, the rest of the fighters then come at once instead of one
                        // every 3–5 seconds. From level 10 on, each spawn otherwise brings a
                        // second fighter.
                        if (landersLeftToSpawn == 0 && fightersLeftToSpawn > 0 && liveEnemies.Count == 1)
                        {
                            while (fightersLeftToSpawn > 0)
                            {
                                SpawnFighter();
                            }
                        }
                        else if (Level > 9 && fightersLeftToSpawn > 0)
                        {
                            SpawnFighter();
                        }
                    }
                }

                ReadKeyboard();

                // The crate check matters because with no crates left, Lose has already been
                // called, so the level cannot also count as won.
                if (liveEnemies.Count == 0 && landersLeftToSpawn == 0 && fightersLeftToSpawn == 0 && liveCrates.Count > 0
                  && EnemyMissile.LiveEnemyMissiles.Count == 0 && Player.Instance.IsLanded() && Player.Instance.CurrentShields > 0)
                {
                    EndLevel();
                }
            }
        }

        void ReadKeyboard()
        {
            if (Input.GetKeyDown(KeyCode.F1))
            {
                levelTimer.gameObject.SetActive(!levelTimer.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Works on a copy because damaged enemies may leave liveEnemies while the loop is still
        /// running.
        /// </summary>
        public void CheatEndLevel()
        {
            GameObject[] killList = new GameObject[liveEnemies.Count];
            liveEnemies.CopyTo(killList);
            foreach (GameObject enemy in killList)
            {
                enemy.GetComponent<HealthTracker>().ApplyDamage(10);
                landersLeftToSpawn = 0;
                fightersLeftToSpawn = 0;
            }
        }

        /// <summary>
        /// Landers are spread out from a random angle in steps of 0.2 radians, on a ring 240–260
        /// units around the camera. A wave of five covers about one radian. Heights fall between 10
        /// below and 50 above Lander.ATTACKING_ALTITUDE. Above level 8, only the first lander of
        /// each wave is a SuperLander.
        /// </summary>
        void SpawnLanderWave()
        {
            int spawnCount = Mathf.Min(landersPerWave, landersLeftToSpawn);

            float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            bool shouldSpawnSuperLander = Level > 8;
            for (int i = 0; i < spawnCount; i++)
            {
                string enemyToSpawn = "Lander";

                if (shouldSpawnSuperLander)
                {
                    enemyToSpawn = "SuperLander";
                    shouldSpawnSuperLander = false;
                }

                GameObject lander = ObjectPool.GetObjectForType(enemyToSpawn);
                liveEnemies.Add(lander);

                float distance = UnityEngine.Random.Range(MIN_LANDER_SPAWN_DISTANCE, MAX_LANDER_SPAWN_DISTANCE);
                angle += 0.2f;
                Vector3 position = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * distance + new Vector3(Camera.main.transform.position.x, 0.0f, Camera.main.transform.position.z);
                position.y = UnityEngine.Random.Range(Lander.ATTACKING_ALTITUDE - 10.0f, Lander.ATTACKING_ALTITUDE + 50.0f);
                lander.transform.position = position;
                lander.transform.parent = transform;

                lander.GetComponent<Lander>().OnSpawn();
            }
            // The quota drops by what actually spawned, so the last wave can be smaller. For
            // example, 12 landers at 5 per wave spawn as 5, 5 and 2.
            landersLeftToSpawn -= spawnCount;

            timeToNextLanderSpawn = UnityEngine.Random.Range(5.0f, 10.0f);
        }

        void SpawnFighter()
        {
            // Fighters start at the world origin. Their own OnSpawn runs after parenting and after
            // the next-fighter delay of 3–5 seconds is set.
            GameObject fighter = ObjectPool.GetObjectForType("Fighter");
            fighter.transform.position = new Vector3();
            fighter.transform.parent = transform;
            timeToNextFighterSpawn = UnityEngine.Random.Range(3.0f, 5.0f);

            fighter.GetComponent<Fighter>().OnSpawn();
            liveEnemies.Add(fighter);

            fightersLeftToSpawn--;
        }

        /// <summary>
        /// The wait before the next abductor shrinks with level: 30–50 seconds below level 5, 20–40
        /// seconds below level 10, and 10–30 seconds from then on.
        /// </summary>
        void StartAbductorSpawnCountdownIfNecessary()
        {
            if (spawnedAbductors < maxSpawnedAbductors)
            {
                if (Level < 5)
                {
                    timeToNextAbductorSpawn = UnityEngine.Random.Range(30.0f, 50.0f);
                }
                else if (Level < 10)
                {
                    timeToNextAbductorSpawn = UnityEngine.Random.Range(20.0f, 40.0f);
                }
                else
                {
                    timeToNextAbductorSpawn = UnityEngine.Random.Range(10.0f, 30.0f);
                }
            }
        }

        /// <summary>
        /// Abductors spawn 1500 units from the world origin, not from the camera, at a height of
        /// 300.
        /// </summary>
        void SpawnAbductor()
        {
            GameObject abductor = ObjectPool.GetObjectForType("Abductor");
            float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            Vector3 position = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * ABDUCTOR_SPAWN_DISTANCE;
            position.y = ABDUCTOR_SPAWN_ALTITUDE;
            abductor.transform.position = position;
            abductor.transform.parent = transform;

            abductor.GetComponent<Abductor>().OnSpawn();
            liveEnemies.Add(abductor);
            liveAbductor = true;
            ++spawnedAbductors;
        }
        /// <summary>
        /// Clears the single-abductor lock and starts the next countdown if the quota allows.
        /// </summary>
        public void OnAbductorDeath()
        {
            liveAbductor = false;
            StartAbductorSpawnCountdownIfNecessary();
        }

        void SpawnCrate()
        {
            GameObject crate = ObjectPool.GetObjectForType("Crate");
            crate.transform.parent = transform;
            liveCrates.Add(crate);

            Vector3 position = PickClearCratePosition();
            crate.transform.position = position;
            crate.transform.Rotate(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f);
        }

        /// <summary>
        /// Draws candidate points until one is more than 10 units from every crate already placed.
        /// The crate being placed is already in the set, but it still sits at its pooled position
        /// at this point.
        /// </summary>
        Vector3 PickClearCratePosition()
        {
            Vector3 position = PickCratePosition();
            while (IsTooCloseToCrate(position))
            {
                position = PickCratePosition();
            }

            return position;
        }

        Vector3 PickCratePosition()
        {
            float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            float distance = UnityEngine.Random.Range(MIN_CRATE_DISTANCE, MAX_CRATE_DISTANCE);
            Vector3 position = new Vector3(Mathf.Cos(angle), 0.0f, Mathf.Sin(angle)) * distance + new Vector3(Camera.main.transform.position.x, 0.0f, Camera.main.transform.position.z);
            position.y = CRATE_ALTITUDE;

            return position;
        }

        bool IsTooCloseToCrate(Vector3 position)
        {
            foreach (GameObject crate in liveCrates)
            {
                if (Vector3.Distance(position, crate.transform.position) <= CRATE_EXCLUSION_DISTANCE)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hash sets make removal by reference direct, and they ignore a second add of an object
        /// already present.
        /// </summary>
        HashSet<GameObject> liveEnemies = new HashSet<GameObject>();
        HashSet<GameObject> liveCrates = new HashSet<GameObject>();

        public void RemoveFromLiveEnemies(GameObject enemy)
        {
            liveEnemies.Remove(enemy);
        }

        int MAX_CRATES = 8;

        /// <summary>
        /// The announcement depends on the cause: a crate shot by the player gets one clip, any
        /// other loss gets another. Removing the last crate ends the game through Lose.
        /// </summary>
        public void RemoveFromLiveCrates(GameObject crate, bool destroyedByPlayer)
        {
            liveCrates.Remove(crate);

            if (destroyedByPlayer)
            {
                AnnouncerController.Current.PlayClip(Announcement.DontShootCrates);
            }
            else
            {
                AnnouncerController.Current.PlayClip(Announcement.CrateLost);
            }

            if (liveCrates.Count == 0)
            {
                Lose(GameOverReason.NoMoreCrates);
            }
        }

        public int LiveCrateCount =>
            liveCrates.Count;

        /// <summary>
        /// Returns the first crate in set order that has no lander assigned and is not moving. It
        /// returns null when no crate qualifies, so callers must handle null.
        /// </summary>
        public Crate GetStealableCrate()
        {
            Crate crate = null;
            foreach (GameObject crateObj in liveCrates)
            {
                Crate c = crateObj.GetComponent<Crate>();
                if (c.targetedLander == null && !c.IsMoving())
                {
                    crate = c;
                    break;
                }
            }

            return crate;
        }

        /// <summary>
        /// The set is copied to an array for indexing. The int overload of Random.Range excludes
        /// its upper bound, so indices run from 0 to Count-1. Returns null when no crates are left.
        /// </summary>
        public Crate GetRandomCrate()
        {
            Crate crate = null;
            if (liveCrates.Count > 0)
            {
                GameObject[] crateArr = new GameObject[liveCrates.Count];
                liveCrates.CopyTo(crateArr);
                crate = crateArr[UnityEngine.Random.Range(0, crateArr.Length)].GetComponent<Crate>();
            }

            return crate;
        }

        /// <summary>
        /// Showing the interstitial halts Update and blocks pausing. The highest completed wave is
        /// only ever raised, never lowered.
        /// </summary>
        void EndLevel()
        {
            Player.Instance.CanFire = false;
            levelInterstitial.SetActive(true);
            MusicController.Current.PlayTrack("Wave_Victory_Stinger", true, true, pitch: MusicController.Pitch.Full, delay: 0.00f);

            if (Progress.GetHighestCompletedWave() < Level)
            {
                Progress.SetHighestCompletedWave(Level);
            }
        }

        /// <summary>
        /// The boss index is ((Level - 4) / 4) modulo the number of names: level 4 gives 0, level 8
        /// gives 1, and level 12 gives 2. With three names, level 16 wraps back to 0. A BossSpawn
        /// component is optional.
        /// </summary>
        void SpawnBoss()
        {
            bossLevel = true;
            bossDestroyed = false;

            int index = ((Level - 4) / 4) % bossPrefabNames.Length;
            GameObject boss = ObjectPool.GetObjectForType(bossPrefabNames[index]);
            boss.transform.parent = transform;
            BossSpawn bossSpawn = boss.GetComponent<BossSpawn>();
            if (bossSpawn != null)
            {
                bossSpawn.Spawn();
            }
            liveEnemies.Add(boss);
        }

        /// <summary>
        /// The set is emptied at once while the crates are still fading. GetStealableCrate and
        /// GetRandomCrate then find nothing, and the next crate-rebuild level places fresh ones.
        /// </summary>
        public void FadeOutCrates(float time)
        {
            foreach (GameObject crate in liveCrates)
            {
                crate.GetComponent<Assets.Scripts.Rendering.Fader>().FadeOut(time, true);
            }
            liveCrates.Clear();
        }

        public bool IsBossLevel()
        {
            return bossLevel;
        }

        /// <summary>
        /// Wraps around the colour list: with three entries the index goes 0, 1, 2, 0. The ground
        /// material changes immediately. The static landscape colour is used by the next mountain
        /// generation.
        /// </summary>
        public void AdvanceWorldColour()
        {
            worldColourIndex++;
            if (worldColourIndex == worldColours.Length)
            {
                worldColourIndex = 0;
            }
            MountainGenerator.LandscapeColor = worldColours[worldColourIndex].landscapeColour;
            ground.GetComponent<MeshRenderer>().material.color = worldColours[worldColourIndex].groundColour;
        }
    }
}
