/*
 * Drives an enemy that flies to a point above a stealable crate, lowers onto it, grabs it and
 * climbs away, or wanders to random low points when no crate is free. A private State value steers
 * FixedUpdate. On each physics step, FixedUpdate retargets or aborts based on whether the crate is
 * still active, spins the body, and calls MovementUpdate. MovementUpdate interpolates from
 * initialPosition to destination over currentTravelTime. When it reaches the end, it moves the
 * state on: seeking, then landing, then escaping, then escaped, with attacking leading back to
 * seeking. OnSpawn starts the first seek, and HealthTracker events subscribed in OnEnable drive
 * damage sounds and crate drops.
 */
using System;
using Assets.Scripts.Effects;
using Assets.Scripts.Game;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Enemies
{
    [RequireComponent(typeof(SpawnEffect))]
    [RequireComponent(typeof(AudioSource))]
    public class Lander : MonoBehaviour
    {
        private Rigidbody rb;
        private Crate targetedCrate;
        private State state = State.SEEKING;
        private float elapsedTravelTime = 0f;
        private float currentTravelTime;
        private Vector3 destination;
        private Vector3 initialPosition;
        /// <summary>
        /// While positive, MovementUpdate only counts this down and skips movement, which makes the
        /// short pauses after arriving over a crate and after landing.
        /// </summary>
        private float waitTime;

        /// <summary>
        /// Captured in Awake and restored in OnEnable, so a re-enabled lander starts at its
        /// original scale.
        /// </summary>
        private Vector3 baseScale;
        [SerializeField]
        private GameObject[] claws;
        [SerializeField]
        private AudioClip[] damageSounds;
        
        private AudioSource damageAudioSource;
        private AudioSource clawAudioSource;
        private int damageSoundIndex = 0;
        private static readonly float ROTATION_SPEED = 20f;
        private static readonly float LAND_TIME = 3f;
        public static readonly float ATTACKING_ALTITUDE = -50f;
        /// <summary>
        /// Target height of the climb; reaching it ends the escape.
        /// </summary>
        private static readonly float ESCAPED_ALTITUDE = 0f;
        private static readonly float CRATE_ARRIVAL_PAUSE = 0.25f;
        private static readonly float CRATE_ESCAPE_PAUSE = 0.25f;
        private static readonly float ESCAPE_TIME = 4f;

        private void OnEnable()
        {
            damageSoundIndex = 0;
            
            // Subscribed here and removed in OnDisable so repeated enable and disable cycles never
            // stack duplicate handlers.
            GetComponent<HealthTracker>().OnOutOfHealth += OnDestroyed;
            GetComponent<HealthTracker>().OnDamageApplied += OnDamaged;
            transform.localScale = baseScale;
            GetComponent<Collider>().enabled = true;
            // Claws start hidden with zero height; StartLanding shows them again, but nothing here
            // restores their height.
            foreach (GameObject claw in claws)
            {
                claw.SetActive(false);
                claw.transform.localScale = new Vector3(claw.transform.localScale.x, 0, claw.transform.localScale.z);
            }
            
            MissileLauncher missileLauncher = GetComponent<MissileLauncher>();
            if (missileLauncher != null)
            {
                missileLauncher.SetMissileDelayRange(5, 7);
            }
        }

        private void OnDisable()
        {
            GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;
            GetComponent<HealthTracker>().OnDamageApplied -= OnDamaged;
        }
        
        private void Awake()
        {
            baseScale = transform.localScale;
            AudioSource[] audioSources = GetComponents<AudioSource>();
            // The first AudioSource plays damage sounds and the second plays the claw sound, so
            // the object needs at least two AudioSource components.
            damageAudioSource = audioSources[0];
            clawAudioSource = audioSources[1];
        }

        private void Start()
        {
            rb = GetComponent<Rigidbody>();
        }
        
        /// <summary>
        /// Called when created by the enemy spawner
        /// </summary>
        public void OnSpawn()
        {
            waitTime = 0;
            GetComponent<SpawnEffect>().SpawnIn();
            StartSeeking();
            
        }

        /// <summary>
        /// The Lander will begin seeking a new crate.
        /// </summary>
        private void StartSeeking(float seekTime = -1)
        {
            initialPosition = transform.position;
            elapsedTravelTime = 0;

            // A value of -1 means no duration was given, so one is drawn at random: 5 to 15
            // seconds above level 8, otherwise 10 to 18.
            if (seekTime == -1)
            {
                float lowerTimeBound = GameManager.Instance.Level > 8 ? 5 : 10;
                float upperTimeBound = GameManager.Instance.Level > 8 ? 15 : 18;
                seekTime = Random.Range(lowerTimeBound, upperTimeBound);
            }
            
            state = State.SEEKING;
            currentTravelTime = seekTime;
            
            // When no crate is stealable, this switches to ATTACKING, replacing the SEEKING state
            // and travel time set just above.
            SelectCrateToTarget();
        }

        private void SelectCrateToTarget()
        {
            targetedCrate = GameManager.Instance.GetStealableCrate();
            if (targetedCrate == null)
            {
                StartAttacking();
                return;
            }
            
            targetedCrate.targetedLander = gameObject;
            // The hover point sits 25 units above the crate.
            destination = new Vector3(targetedCrate.transform.position.x, targetedCrate.transform.position.y + 25,
                targetedCrate.transform.position.z);
        }

        private void FixedUpdate()
        {
            // While seeking, the destination is refreshed every step so the lander follows a crate
            // that moves.
            if (state == State.SEEKING)
            {
                // If the targeted crate was deactivated, seek another crate from here. That may
                // switch to ATTACKING when none is left.
                if (targetedCrate != null && targetedCrate.gameObject.activeSelf == false)
                {
                    StartSeeking();
                }
                else
                {
                    destination = new Vector3(targetedCrate.transform.position.x, targetedCrate.transform.position.y + 25,
                        targetedCrate.transform.position.z);
                }
            }
            else if (state == State.LANDING && targetedCrate != null && targetedCrate.gameObject.activeSelf == false)
            {
                StartEscaping();
            }

            // Spins about the vertical axis at ROTATION_SPEED degrees per second.
            rb.MoveRotation(Quaternion.Euler(0, rb.rotation.eulerAngles.y + ROTATION_SPEED * Time.fixedDeltaTime, 0));
            MovementUpdate();
        }

        /// <summary>
        /// Moves the lander toward its destination and increments the timer
        /// </summary>
        private void MovementUpdate()
        {
            if (waitTime > 0)
            {
                waitTime -= Time.fixedDeltaTime;
                return;
            }
            
            elapsedTravelTime += Time.fixedDeltaTime;

            // Fraction of the leg completed; it can exceed 1 if a step overshoots, which the clamp
            // below handles.
            float t = elapsedTravelTime / currentTravelTime;

            if (state == State.ESCAPING)
            {
                // Quadratic ease-in makes the escape start slowly and speed up: halfway through
                // the time, t is 0.25.
                t *= t;
                if (!targetedCrate || !targetedCrate.gameObject.activeSelf)
                {
                    // Once the carried crate is gone, the radar flashing started in StartEscaping
                    // is turned off.
                    GetComponent<RadarTrackable>().StopFlashing();
                }
            }
            else
            {
                // Smoothstep eases both ends: t of 0.25 becomes 0.15625, and t of 0.5 stays 0.5.
                t = t * t * (3.0f - 2.0f * t);
            }

            // Clamping to exactly 1 puts the lander on its destination and lets the equality test
            // below fire.
            if (elapsedTravelTime >= currentTravelTime)
            {
                t = 1f;
            }

            Vector3 newPosition = Vector3.Lerp(initialPosition, destination, t);
            rb.MovePosition(newPosition);

            if (t == 1f)
            {
                if (state == State.SEEKING)
                {
                    // The pause is set before StartLanding, so the lander hovers briefly before
                    // descending.
                    waitTime = CRATE_ARRIVAL_PAUSE;
                    StartLanding();
                }
                else if (state == State.LANDING)
                {
                    waitTime = CRATE_ESCAPE_PAUSE;
                    StartEscaping();
                }
                else if (state == State.ESCAPING)
                {
                    OnEscaped();
                }
                else if (state == State.ATTACKING)
                {
                    // After reaching an attack point, the lander tries a new seek with a 4 to 5
                    // second leg; if still no crate is free, it picks another attack point
                    // instead.
                    StartSeeking(Random.Range(4f, 5f));
                }
            }
        }

        /// <summary>
        /// Starts lowering onto the crate.
        /// </summary>
        private void StartLanding()
        {
            // If the crate is no longer active, the lander skips the descent and climbs
            // immediately.
            if (targetedCrate.isActiveAndEnabled)
            {
                elapsedTravelTime = 0;
                currentTravelTime = LAND_TIME;
                // Keeps the hover point's x and z and descends to 2 units above the crate.
                destination = new Vector3(destination.x, targetedCrate.transform.position.y + 2, destination.z);
                initialPosition = transform.position;
                foreach (GameObject claw in claws)
                {
                    claw.SetActive(true);
                }
                clawAudioSource.Play();
                state = State.LANDING;
            }
            else
            {
                StartEscaping();
            }
        }
        
        /// <summary>
        /// The lander lifts off with the crate.
        /// </summary>
        private void StartEscaping()
        {
            state = State.ESCAPING;
            elapsedTravelTime = 0;
            currentTravelTime = ESCAPE_TIME;
            // The crate is grabbed only if it is still active; otherwise the lander climbs away
            // empty-handed.
            if (targetedCrate.isActiveAndEnabled)
            {
                targetedCrate.OnGrabbed(gameObject);
                GetComponent<RadarTrackable>().StartFlashing();
            }
            initialPosition = transform.position;
            // Keeps the previous destination's x and z, so the climb is straight up only when the
            // lander is already above that point.
            destination = new Vector3(destination.x, ESCAPED_ALTITUDE, destination.z);
        }

        private void StartAttacking()
        {
            state = State.ATTACKING;
            PickAttackingDestination();
        }

        /// <summary>
        /// Handles when the lander has finished rising past the horizon.
        /// The player has failed to save the crate.
        /// </summary>
        private void OnEscaped()
        {
            state = State.ESCAPED;
            // The crate is destroyed only if it still exists and is active when the lander
            // escapes.
            if (targetedCrate && targetedCrate.gameObject.activeSelf)
            {
                targetedCrate.OnDestroyed();
            }
            
            GameManager.Instance.RemoveFromLiveEnemies(gameObject);
            GetComponent<SpawnEffect>().SpawnOut();
        }

        private void PickAttackingDestination()
        {
            elapsedTravelTime = 0;
            // Legs last 7 to 17 seconds above level 8, otherwise 10 to 20.
            float lowerBound = GameManager.Instance.Level > 8 ? 7 : 10;
            float upperBound = GameManager.Instance.Level > 8 ? 17 : 20;
            currentTravelTime =
                Random.Range(lowerBound, upperBound);
            // Picks a point within radius 50 of the world origin on the x-z plane, at
            // ATTACKING_ALTITUDE. Because the radius is drawn uniformly, points fall near the
            // centre more often than an even spread over the disc would.
            float radians = Random.Range(-Mathf.PI, Mathf.PI);
            float radius = Random.Range(0f, 50f);
            initialPosition = transform.position;
            destination = new Vector3(Mathf.Cos(radians) * radius, ATTACKING_ALTITUDE, Mathf.Sin(radians) * radius);
        }

        private void OnDestroyed()
        {
            DropCrate();
            GameManager.Instance.RemoveFromLiveEnemies(gameObject);
        }
        
        /// <summary>
        /// Drops any crate the Lander is carrying.
        /// </summary>
        private void DropCrate()
        {
            // A carried crate is looked up among this object's children.
            Crate crate = GetComponentInChildren<Crate>();
            if (crate != null)
            {
                crate.Drop();
                // Freeing a crate is worth twice this lander's score value.
                Player.Instance.Score += GetComponent<HealthTracker>().Score * 2;
            }
        }

        private void OnDamaged()
        {
            // The sound index advances with each hit and then sticks at the last clip. With three
            // clips, hits play 0, 1, 2, 2, and so on; OnEnable resets the index.
            damageAudioSource.clip = damageSounds[damageSoundIndex++];
            if (damageSoundIndex == damageSounds.Length)
            {
                damageSoundIndex = damageSounds.Length - 1;
            }
            damageAudioSource.Play();
        }

        /// <summary>
        /// MovementUpdate has no branch for ESCAPED, so it is a terminal state until OnSpawn starts
        /// a new seek.
        /// </summary>
        private enum State
        {
            SEEKING,
            LANDING,
            ESCAPING,
            ATTACKING,
            ESCAPED,
        }
    }
}
