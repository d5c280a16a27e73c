/*
 * Spawns the bonus round's targets in waves. Enabling the object starts the first wave after 3
 * seconds. Each wave picks a random route, rolls it to a random angle and releases five pooled
 * targets half a second apart along it. Targets report their removal through OnRemoval. When no
 * targets are left and the wave has finished spawning, the route is hidden and the next wave
 * starts. After five waves, OnDoneSpawning fires and the object deactivates.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Enemies;
using Assets.Scripts.Utility;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game.BonusRound
{
    public class TargetSpawner : MonoBehaviour
    {
        public event Action OnDoneSpawning;

        private static readonly int TOTAL_WAVES = 5;

        [SerializeField]
        Route[] routes;

        int spawnedWaves = 0;
        int liveTargets = 0;
        IEnumerator spawnRoutine;
        Route currentRoute;

        public void OnEnable()
        {
            spawnedWaves = 0;
            StartSpawning(3.0f);
        }

        void StartSpawning(float delay = 0.1f)
        {
            spawnRoutine = SpawnWave(delay);
            StartCoroutine(spawnRoutine);
        }

        IEnumerator SpawnWave(float delay)
        {
            // The wave is counted before the delay, so EndRoute compares against the number of
            // waves already started.
            spawnedWaves++;
            WarpTarget.NextScore = 25;
            yield return new WaitForSeconds(delay);

            // Random.Range with ints excludes the upper bound, so every index from 0 to Length-1
            // can be chosen.
            currentRoute = routes[UnityEngine.Random.Range(0, routes.Length)];
            Vector3 rot = currentRoute.transform.localEulerAngles;
            rot.z = UnityEngine.Random.Range(0, 360);
            currentRoute.transform.localEulerAngles = rot;
            currentRoute.gameObject.SetActive(true);

            WaitForSeconds spawnWait = new WaitForSeconds(0.5f);
            WarpTargetAudioCycler.SOUND_INDEX = 0;
            for (int i = 0; i < 5; i++)
            {
                yield return spawnWait;

                GameObject target = ObjectPool.GetObjectForType("WarpTarget");
                target.transform.position = currentRoute.transform.position;
                WarpTarget warpTarget = target.GetComponent<WarpTarget>();
                warpTarget.OnRemoval += OnTargetRemoval;
                warpTarget.OnSpawn(currentRoute.GetFirstWaypoint());
                // Targets are parented to the route, so the random roll applied above also turns
                // them.
                warpTarget.transform.parent = currentRoute.transform;
                liveTargets++;
            }

            // Cleared only once all five targets are out. Until then, liveTargets can hit zero
            // between spawns without ending the wave.
            spawnRoutine = null;
        }

        void OnTargetRemoval(WarpTarget target)
        {
            target.OnRemoval -= OnTargetRemoval;
            liveTargets--;
            // Example: if the first four targets are removed before the fifth spawns, the wave
            // does not end at zero. The count rises back to 1 and the route ends only when that
            // last target goes, with spawnRoutine already null.
            if (liveTargets == 0 && spawnRoutine == null)
            {
                StartCoroutine(EndRoute());
            }
        }

        IEnumerator EndRoute()
        {
            yield return new WaitForSeconds(0.1f);
            currentRoute.gameObject.SetActive(false);

            if (spawnedWaves < TOTAL_WAVES)
            {
                StartSpawning();
            }
            else
            {
                if (OnDoneSpawning != null)
                {
                    OnDoneSpawning();
                }
                gameObject.SetActive(false);
            }
        }
    }
}
