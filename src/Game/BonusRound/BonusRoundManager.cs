/*
 * Runs a bonus round in three stages. StartBonusRoundCo fades the playfield out, hides the ground
 * and HUD objects and starts WarpRingSpawner, which places coloured rings far ahead every quarter
 * second until it is stopped. When the TargetSpawner raises OnDoneSpawning, ReturnToNormalCo
 * awards a perfect bonus if MissedTarget is still false, stops the rings, restores the scenery and
 * calls GameManager.OnNewLevel. MissedTarget is a static flag that is cleared at the start of each
 * round and read at its end. The component switches its own GameObject off once the round is over.
 */
using Assets.Scripts.Audio;
using Assets.Scripts.Enemies;
using Assets.Scripts.Rendering;
using Assets.Scripts.Scenery;
using Assets.Scripts.Utility;
using Sound;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Game.BonusRound
{
    public class BonusRoundManager : MonoBehaviour
    {
        /// <summary>
        /// Static so other objects can flag a miss without holding a reference to this manager.
        /// While it stays false through the round, the player gets the 1000-point perfect bonus.
        /// </summary>
        public static bool MissedTarget;
        /// <summary>
        /// Raised first in each round, before any scenery changes.
        /// </summary>
        public static event Action OnBonusRoundStartListener;

        [SerializeField]
        GameObject prepareForWarpSign = null;

        [SerializeField]
        GameObject horizon = null;

        [SerializeField]
        GameObject ground = null;

        [SerializeField]
        GameObject warpParticles = null;

        [SerializeField]
        GameObject targetSpawner = null;

        [SerializeField]
        GameObject perfectSign = null;

        /// <summary>
        /// Holds the running ring coroutine so that ReturnToNormalCo can stop that exact instance.
        /// It is replaced each round.
        /// </summary>
        IEnumerator spawnRoutine;

        /// <summary>
        /// The work is spread across frames by the coroutine so that its waits can happen.
        /// </summary>
        public void StartBonusRound()
        {
            StartCoroutine(StartBonusRoundCo());
        }

        IEnumerator StartBonusRoundCo()
        {
            if (OnBonusRoundStartListener != null)
            {
                OnBonusRoundStartListener();
            }
            MissedTarget = false;
            prepareForWarpSign.SetActive(true);
            AnnouncerController.Current.PlayClip(Announcement.PrepareForWarp);
            Player.Instance.StartLevitating(-45.0f);
            // Missiles stay off for the whole round, but ordinary fire is turned back on after the
            // fade (see below).
            Player.Instance.GetComponent<PlayerMissileLauncher>().CanFireMissile = false;

            // Crates and horizon fade over the same 3 seconds that the wait covers, so the ground
            // is hidden only after they are gone. FadeOutCrates also empties GameManager's crate
            // set.
            GameManager.Instance.FadeOutCrates(3.0f);
            horizon.GetComponent<Fader>().FadeOut(3.0f, false);
            yield return new WaitForSeconds(3.0f);

            prepareForWarpSign.SetActive(false);
            ground.SetActive(false);
            ShieldDeco.Instance.gameObject.SetActive(false);
            Radar.Instance.gameObject.SetActive(false);
            MusicController.Current.PlayTrack("VekWars_Bonus_Level", pitch: MusicController.Pitch.Full);

            Player.Instance.CanFire = true;

            // Kept in the field before it starts so that ReturnToNormalCo can stop it later.
            spawnRoutine = WarpRingSpawner();
            StartCoroutine(spawnRoutine);
        }

        /// <summary>
        /// Loops forever. Only the StopCoroutine call in ReturnToNormalCo ends it, so new rings
        /// keep coming until the targets are done.
        /// </summary>
        IEnumerator WarpRingSpawner()
        {
            // Drops the camera's pitch so rings travel level. A camera tilted down still gives a
            // unit vector lying in the XZ plane.
            Vector3 spawnLookDir = Player.Instance.CurrentCameraObj.transform.forward;
            spawnLookDir.y = 0.0f;
            spawnLookDir.Normalize();

            // Spawn and despawn points lie 4000 units either side of the world origin along the
            // flattened look axis, at the player's current height. Each ring flies from the first
            // toward the second.
            Vector3 spawnPoint = spawnLookDir * 4000.0f;
            spawnPoint.y = Player.Instance.transform.position.y;

            Vector3 despawnPoint = spawnLookDir * -4000.0f;
            despawnPoint.y = Player.Instance.transform.position.y;

            // Enabling the spawner runs its OnEnable, which begins the first wave after 3 seconds.
            // The position set here therefore applies before any target appears. Its y stays 0.
            targetSpawner.SetActive(true);
            targetSpawner.transform.position = spawnLookDir * 500.0f;
            targetSpawner.transform.LookAt(Player.Instance.gameObject.transform);
            // Subscribed every round and removed in ReturnToNormal, so the handler fires once per
            // round.
            targetSpawner.GetComponent<TargetSpawner>().OnDoneSpawning += ReturnToNormal;

            Vector3 particlesPoint = spawnLookDir * 2000.0f;
            particlesPoint.y = Player.Instance.transform.position.y;
            warpParticles.transform.position = particlesPoint;
            warpParticles.SetActive(true);
            warpParticles.transform.LookAt(Player.Instance.gameObject.transform);

            // Each channel starts at a random value and grows by a random 0.1–0.33 per ring.
            // PingPong folds the running sum back into 0..1; for example 0.9 + 0.2 = 1.1 gives
            // 0.9. Colours therefore drift back and forth instead of wrapping.
            float red = UnityEngine.Random.Range(0.0f, 1.0f);
            float green = UnityEngine.Random.Range(0.0f, 1.0f);
            float blue = UnityEngine.Random.Range(0.0f, 1.0f);

            float redIncrement = UnityEngine.Random.Range(0.1f, 0.33f);
            float greenIncrement = UnityEngine.Random.Range(0.1f, 0.33f);
            float blueIncrement = UnityEngine.Random.Range(0.1f, 0.33f);

            // Each ring is rolled one degree further than the one before it: the first is at 0,
            // the next at 1, and so on.
            float zRot = 0.0f;
            while (true)
            {
                // The wait comes first, so the first ring appears 0.25 seconds after this
                // coroutine starts.
                yield return new WaitForSeconds(0.25f);

                red += redIncrement;
                green += greenIncrement;
                blue += blueIncrement;
                Color color = new Color(Mathf.PingPong(red, 1.0f), Mathf.PingPong(green, 1.0f), Mathf.PingPong(blue, 1.0f));

                GameObject ring = ObjectPool.GetObjectForType("WarpRing");
                ring.transform.parent = GameManager.Instance.transform;
                ring.transform.position = spawnPoint;
                ring.transform.LookAt(Player.Instance.gameObject.transform);
                Vector3 r = ring.transform.rotation.eulerAngles;
                ring.transform.rotation = Quaternion.Euler(r.x, r.y, zRot++);
                ring.GetComponent<LineGroup>().initialColor = color;

                ring.GetComponent<WarpRing>().OnSpawn(despawnPoint);
            }
        }

        /// <summary>
        /// Unsubscribes before starting the coroutine, so a repeated OnDoneSpawning cannot start a
        /// second restore.
        /// </summary>
        void ReturnToNormal()
        {
            targetSpawner.GetComponent<TargetSpawner>().OnDoneSpawning -= ReturnToNormal;
            StartCoroutine(ReturnToNormalCo());
        }

        IEnumerator ReturnToNormalCo()
        {
            if (!MissedTarget)
            {
                Player.Instance.Score += 1000;

                // The spawner was aimed at the player, so its reversed, flattened forward points
                // back toward the spawner's side. The sign goes 150 units from the origin along
                // that direction, at the player's height.
                Vector3 perfectSpawn = targetSpawner.transform.forward;
                perfectSpawn.y = 0.0f;
                perfectSpawn.Normalize();
                perfectSpawn = perfectSpawn * -150.0f;
                perfectSpawn.y = Player.Instance.transform.position.y;

                perfectSign.transform.position = perfectSpawn;
                perfectSign.SetActive(true);

                AnnouncerController.Current.PlayClip(Announcement.Perfect);
                yield return new WaitForSeconds(2.0f);
            }

            // Ring spawning stops here, but the scenery returns only after a further 2 second gap.
            StopCoroutine(spawnRoutine);
            warpParticles.GetComponent<ParticleSystem>().Stop();

            yield return new WaitForSeconds(2f);

            // On levels that are multiples of 13 (13, 26, …) the world colour changes before
            // Generate runs below. The new mountains then pick up the new landscape colour.
            if (GameManager.Instance.Level % 13 == 0)
            {
                GameManager.Instance.AdvanceWorldColour();
            }

            ground.SetActive(true);
            Player.Instance.StopLevitating();
            Radar.Instance.gameObject.SetActive(true);
            horizon.GetComponent<MountainGenerator>().Generate();
            horizon.GetComponent<Fader>().FadeIn(1.0f);
            ShieldDeco.Instance.gameObject.SetActive(true);
            // Enabled before OnNewLevel, so GameManager's Update resumes with the counters of the
            // level being set up.
            GameManager.Instance.enabled = true;
            GameManager.Instance.OnNewLevel();

            warpParticles.SetActive(false);
            Player.Instance.GetComponent<PlayerMissileLauncher>().CanFireMissile = true;

            // StartCoroutine needs an active object, so StartBonusRound works only after something
            // switches this object back on.
            gameObject.SetActive(false);
        }
    }
}
