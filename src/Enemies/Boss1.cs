/*
 * Runs a boss that flies in to a landing area, activates its cannons and then hops between random
 * points until every cannon is destroyed. OnEnable picks the landing spot and hop speeds from the
 * current level and resets cannon state. FixedUpdate drives each eased leg, and the end of the
 * first leg arms the cannons. Each cannon's destroyed event decrements a shared counter. The last
 * one awards the score and starts a coroutine that flashes the lines, scatters explosions, gibs
 * the boss and returns it to the object pool.
 */
using System.Collections;
using Assets.Scripts.Audio;
using Assets.Scripts.Game;
using Assets.Scripts.Rendering;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Enemies {
    [RequireComponent(typeof(LineGroup))]
    [RequireComponent(typeof(Gibber))]
    public class Boss1 : MonoBehaviour {
        private static readonly float ARRIVAL_TIME = 5.0f;
        private static readonly float EXPLOSION_TIME = 4.0f;
        private static readonly int FIRST_WAVE = 4;
        private static readonly int WAVE_CYCLE = 8;
        private float travelTime;
        private float elapsedTravelTime;
        private Vector3 landedPos;
        private Vector3 initialPos;
        private Vector3 destinationPos;
        private State state;
        private Rigidbody rb;
        private int iteration;
        private float minTravelTime;
        private float maxTravelTime;

        private enum State {
            LANDING, ATTACKING, EXPLODING
        }
        [SerializeField] private int score;
        [SerializeField] private GameObject[] cannons;
        private int liveCannons;
        
        [SerializeField] private string smallExplosionPrefab;
        [SerializeField] private string largeExplosionPrefab;
        [SerializeField] private AudioClip dyingSound;
        private void Start() {
            rb = GetComponent<Rigidbody>();
        }

        public void OnEnable()
        {
            // Integer division truncates toward zero, so level 1 gives (-3)/8+1 = 1, level 12
            // gives 2 and level 20 gives 3.
            iteration = (GameManager.Instance.Level - FIRST_WAVE) / WAVE_CYCLE + 1;
            if (iteration > 2)
            {
                minTravelTime = 0.5f;
                maxTravelTime = 2f;
            }
            else if(iteration == 2)
            {
                minTravelTime = 0.75f;
                maxTravelTime = 2.5f;
            }
            else
            {
                minTravelTime = 1.25f;
                maxTravelTime = 3f;
            }
            // The normalized direction scaled by 500 places the landing spot on a circle of radius
            // 500 around the origin, at height 100.
            Vector2 randomLocation = Random.insideUnitCircle.normalized * 500;
            landedPos = new Vector3(randomLocation.x, 100, randomLocation.y);
            state = State.LANDING;
            destinationPos = landedPos;
            elapsedTravelTime = 0;
            travelTime = ARRIVAL_TIME;
            initialPos = transform.position;
            // Resets the counter on each enable so a pooled boss starts with all cannons alive.
            liveCannons = cannons.Length;
            foreach (GameObject cannon in cannons) {
                // Cannons stay hidden until the landing leg finishes.
                cannon.SetActive(false);
                cannon.GetComponent<BossCannon>().SetIteration(iteration);
            }
        }

        private void FixedUpdate() {
            // Faces the player every physics step, whatever the state.
            transform.LookAt(Player.Instance.transform.position);
            // Because t is clamped to 1, the last step lands on destinationPos, and the leg ends
            // here once its travel time has passed; the position can end a float rounding step
            // off, so it is not compared.
            if (elapsedTravelTime < travelTime) {
                elapsedTravelTime += Time.fixedDeltaTime;
                float t = elapsedTravelTime / travelTime;
                t = Mathf.Clamp(t, 0.0f, 1.0f);
                // Ease-in-out function
                t = t * t * (3.0f - 2.0f * t);
                Vector3 position = Vector3.Lerp(initialPos, destinationPos, t);
                rb.MovePosition(position);
            }
            else {
                // Runs once, when the arrival leg ends; subscribing here rather than in OnEnable
                // means handlers are added only once the cannons go live.
                if (state == State.LANDING) {
                    state = State.ATTACKING;
                    foreach (GameObject cannon in cannons) {
                        cannon.SetActive(true);
                        cannon.GetComponent<BossCannon>().OnCannonDestroyed += OnCannonDestroyed;
                    }
                }

                else if (state == State.ATTACKING) {
                    // Each new leg starts where the last ended and aims within 300 units of the
                    // landing spot in x and z, and 0 to 100 units above it.
                    initialPos = transform.position;
                    destinationPos = new Vector3(landedPos.x + Random.Range(-300f, 300f), landedPos.y + Random.Range(0f, 100f), landedPos.z + Random.Range(-300f, 300f));
                    // For iteration 1, each hop takes 1.25 to 3 seconds.
                    travelTime = Random.Range(minTravelTime, maxTravelTime);
                    elapsedTravelTime = 0;
                }
            }
        }

        private void OnCannonDestroyed() {
            liveCannons--;
            // Unsubscribing every cannon keeps a reused boss from collecting duplicate handlers on
            // its next landing.
            if (liveCannons == 0) {
                foreach (GameObject cannon in cannons) {
                    cannon.GetComponent<BossCannon>().OnCannonDestroyed -= OnCannonDestroyed;
                }

                Player.Instance.Score += score;
                // The state stays ATTACKING, so the boss keeps hopping while the explosion
                // sequence plays.
                StartCoroutine(Explode());
            }
        }

        private IEnumerator Explode() {
            float elapsed = 0;
            ObjectPool.GetObjectForType("PersistentAudioPlayer").GetComponent<PersistentAudioPlayer>().Play(dyingSound, gameObject);
            LineGroup lineGroup = GetComponent<LineGroup>();
            Color initialColor = lineGroup.initialColor;
            
            // Each pass advances 0.5 seconds, so with EXPLOSION_TIME of 4 the boss flashes white
            // eight times and spawns up to eight small explosions.
            while (elapsed < EXPLOSION_TIME) {
                lineGroup.LineColor = Color.white;
                yield return new WaitForSeconds(0.25f);
                elapsed += 0.25f;
                lineGroup.LineColor = initialColor;
                yield return new WaitForSeconds(0.25f);
                elapsed += 0.25f;
                // Small explosions spawn only when a prefab name is set.
                if (smallExplosionPrefab != null) {
                    ObjectPool.GetObjectForType(smallExplosionPrefab, GameManager.Instance.transform, new Vector3(transform.position.x + Random.Range(-300f, 300f), transform.position.y + Random.Range(-100f, 100f), transform.position.z + Random.Range(-300f, 300f)), Quaternion.identity);
                }
            }
            
            ObjectPool.GetObjectForType(largeExplosionPrefab, GameManager.Instance.transform, transform.position, Quaternion.identity);
            
            GetComponent<Gibber>().Gib();
            // The boss is removed from the live enemy list before it goes back to the pool.
            GameManager.Instance.RemoveFromLiveEnemies(gameObject);
            ObjectPool.PoolObject(gameObject);
        }
    }
}
