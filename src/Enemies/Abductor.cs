/*
 * Flies an enemy from its spawn point to a spot at a fixed altitude above the player, then holds
 * it over the main camera's horizontal position while a tractor beam lifts the player. OnSpawn
 * sets up each approach, and FixedUpdate eases the body toward the player's moving position over a
 * random duration before switching to tracking. Handlers on HealthTracker, attached while the
 * object is enabled, play escalating damage sounds and, on death, turn off the beam, release the
 * player and notify GameManager.
 */
using System;
using Assets.Scripts.Effects;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Enemies {
    [RequireComponent(typeof(SpawnEffect), typeof(AudioSource))]
    public class Abductor : MonoBehaviour {
        private bool seeking;
        private Rigidbody rb;
        private float elapsedTravelTime;
        private float currentTravelTime;
        private Vector3 initialPosition;
        private static readonly float CAPTURE_ALTITUDE = 50.0f;
        private static readonly float ROTATION_SPEED = 30.0f;
        private Vector3 destination = new Vector3(0,CAPTURE_ALTITUDE,0);
        [SerializeField] private AudioClip[] damageSounds;
        private AudioSource damageAudioSource;
        private int damageSoundIndex;
        
        public void Awake()
        {
            // Takes the second AudioSource on the object, so at least two must be attached.
            damageAudioSource = GetComponents<AudioSource>()[1]; // Getting the sfx handling audio source.
        }

        private void OnEnable() {
            // Restarts the damage sound sequence each time a pooled instance is enabled.
            damageSoundIndex = 0;
            GetComponent<HealthTracker>().OnOutOfHealth += OnDestroyed;
            GetComponent<HealthTracker>().OnDamageApplied += OnDamaged;
        }
        
        private void OnDisable() {
            GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;
            GetComponent<HealthTracker>().OnDamageApplied -= OnDamaged;
        }

        private void Start() {
            rb = GetComponent<Rigidbody>();
        }

        public void OnSpawn() {
            GetComponent<SpawnEffect>().SpawnIn();
            elapsedTravelTime = 0;
            initialPosition = transform.position;
            seeking = true;
            // Levels above 8 shorten the approach: level 9 draws 7 to 17 seconds, level 8 draws 10
            // to 20.
            float minTravelTime = GameManager.Instance.Level > 8 ? 7 : 10;
            float maxTravelTime = GameManager.Instance.Level > 8 ? 17 : 20;
            currentTravelTime = UnityEngine.Random.Range(minTravelTime, maxTravelTime);
        }

        private void FixedUpdate() {
            if (seeking) {
                elapsedTravelTime += Time.fixedDeltaTime;
                float t = elapsedTravelTime / currentTravelTime;
                // Only x and z follow the player each step; y stays at CAPTURE_ALTITUDE.
                destination.x = Player.Instance.transform.position.x;
                destination.z = Player.Instance.transform.position.z;
                
                // Ease-in-out function
                t = t * t * (3.0f - 2.0f * t);
                
                // Check if it reached its destination
                if (elapsedTravelTime >= currentTravelTime) {
                    t = 1.0f;
                    TractorBeam.Instance.gameObject.SetActive(true);
                    Player.Instance.StartLevitating();
                    seeking = false;
                }
                rb.MovePosition(Vector3.Slerp(initialPosition, destination, t));
            }
            else {
                // Follow player
                GameObject player = Camera.main!.gameObject;
                // Keeps the abductor's own height and copies only the camera's x and z.
                Vector3 position = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);
                rb.MovePosition(position);
            }
            // Spins 30 degrees per second about the local Y axis in both phases.
            rb.MoveRotation(rb.rotation * Quaternion.Euler(0, ROTATION_SPEED * Time.fixedDeltaTime, 0));
        }

        private void OnDestroyed() {
            TractorBeam.Instance.gameObject.SetActive(false);
            Player.Instance.StopLevitating();
            GameManager.Instance.RemoveFromLiveEnemies(gameObject);
            GameManager.Instance.OnAbductorDeath();
        }

        private void OnDamaged()
        {
            // The index is post-incremented and then held at the last clip, so with three clips
            // the sounds play 0, 1, 2, 2, 2.
            damageAudioSource.clip = damageSounds[damageSoundIndex++];
            if (damageSoundIndex == damageSounds.Length)
            {
                damageSoundIndex = damageSounds.Length - 1;
            }
            damageAudioSource.Play();
        }
    }
}
