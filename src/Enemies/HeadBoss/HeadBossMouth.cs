/*
 * Drives the boss's damageable mouth. While enabled it keeps one random crate gravity-free and
 * pulls it toward suctionTarget every physics step, spawns a pooled suction ring every 0.5 s, and
 * blinks its first material between two colours. A HealthTracker on the same object reports damage
 * and death. Damage flashes white, fades toward a blue-to-red health tint and briefly weakens the
 * pull. Death pushes the crate away, spawns an explosion, raises OnOutOfHealth, pools the tracked
 * rings and deactivates the object.
 */
using Assets.Scripts.Scenery;
using Assets.Scripts.Utility;
using Assets.Scripts.Game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Enemies.HeadBoss
{
    [RequireComponent(typeof(Collider))]
    public class HeadBossMouth : MonoBehaviour
    {
        private static readonly float FLASH_TIME = 0.25f;
        private static readonly float BLINK_TIME = 0.1f;

        /// <summary>
        /// Force per second; FixedUpdate scales it by fixedDeltaTime. Each hit drops it to the
        /// reduced value for REDUCED_SUCTION_FORCE_TIME seconds.
        /// </summary>
        private static readonly float FULL_SUCTION_FORCE = 50000f;        
        private static readonly float REDUCED_SUCTION_FORCE = 30000f;
        private static readonly float REDUCED_SUCTION_FORCE_TIME = 1.0f;

        private static readonly Color DAMAGED_COLOR = Color.white;

        public event System.Action OnOutOfHealth;

        private IEnumerator ringSpawnRoutine;
        private IEnumerator blinkingRoutine;
        private Crate crate;
        /// <summary>
        /// Blink alternates between these two colours. Flash animates them, so the damage fade
        /// shows through the blinking.
        /// </summary>
        private Color flashColor1 = Color.blue;
        private Color flashColor2 = Color.black;
        private new Collider collider;
        [SerializeField] private Transform suctionTarget;
        private float suctionForce = FULL_SUCTION_FORCE;
        private Coroutine reduceSuctionForceCo;
        private IEnumerator colourChangeRoutine;
        /// <summary>
        /// Rings that have spawned but not yet arrived; OnDestroyed pools whatever is left here.
        /// </summary>
        private HashSet<GameObject> activeRings = new HashSet<GameObject>();

        public string destroyedExplosionPrefab;

        /// <summary>
        /// Looked up again on every access.
        /// </summary>
        private MeshRenderer meshRenderer => GetComponent<MeshRenderer>();

        //Advanced Stuff
        private HealthTracker healthTracker;

        public void OnEnable()
        {
            crate = null;
            flashColor1 = Color.blue;
            flashColor2 = Color.black;

            collider = GetComponent<Collider>();
            collider.enabled = true;

            suctionForce = FULL_SUCTION_FORCE;

            healthTracker = GetComponent<HealthTracker>();
            // Handlers are added on each enable and removed in OnDisable, so reusing the object
            // does not stack duplicate subscriptions.
            healthTracker.OnOutOfHealth += OnDestroyed;
            healthTracker.OnDamageApplied += OnDamaged;

            // Fresh enumerators are made on every enable, because deactivating the object stops
            // the previous coroutines.
            ringSpawnRoutine = SpawnRings();
            blinkingRoutine = Blink();
            StartCoroutine(ringSpawnRoutine);
            StartCoroutine(blinkingRoutine);

            PickCrate();
        }

        private void OnDisable()
        {
            healthTracker.OnOutOfHealth -= OnDestroyed;
            healthTracker.OnDamageApplied -= OnDamaged;

            // Gives the held crate its gravity back, so it does not stay floating once the mouth
            // is gone.
            if(crate != null)
            {
                crate.SetGravity(true);
                crate = null;
            }
        }

        public void FixedUpdate()
        {
            //Always have a crate to grab, even if the player is destroying them
            if (crate != null &&
                !crate.gameObject.activeSelf)
            {
                // Replaces a crate that was deactivated while held, so the suction always has a
                // target.
                PickCrate();
            }

            if (crate != null)
            {
                Vector3 direction = suctionTarget.position - crate.transform.position;
                direction = direction.normalized;

                // The pull is along the unit direction, so its size does not depend on distance.
                // At a 0.02 s fixed step, full force adds 1000 per step and reduced force adds
                // 600.
                crate.AddForce(direction * suctionForce * Time.fixedDeltaTime);
            }
        }

        private IEnumerator SpawnRings()
        {
            var wait = new WaitForSeconds(0.5f);
            // Taken once when the coroutine starts, so later rotation of suctionTarget does not
            // move the spawn point: 50 units in front of the target, along its forward axis.
            Vector3 spawnPoint = suctionTarget.position + suctionTarget.transform.forward * 50f;

            while (true)
            {
                yield return wait;
                GameObject ring = ObjectPool.GetObjectForType("SuctionRing", null, null, null);
                // Parented to suctionTarget, so rings move with the boss.
                ring.transform.parent = suctionTarget;
                ring.transform.position = spawnPoint;
                ring.transform.LookAt(suctionTarget);

                SuctionRing suctionRing = ring.GetComponent<SuctionRing>();
                suctionRing.OnSpawn(suctionTarget.position);
                // Each ring is unsubscribed again in ForgetRing or OnDestroyed, so a reused ring
                // does not carry this handler twice.
                suctionRing.ReachedDestination += ForgetRing;
                activeRings.Add(ring);
            }
        }

        private void ForgetRing(GameObject ringObj)
        {
            activeRings.Remove(ringObj);
            ringObj.GetComponent<SuctionRing>().ReachedDestination -= ForgetRing;
        }

        private IEnumerator Blink()
        {
            var wait = new WaitForSeconds(BLINK_TIME);
            while (true)
            {
                SetMaterialColor(flashColor1);                

                yield return wait;

                SetMaterialColor(flashColor2);

                yield return wait;
            }
        }

        private void SetMaterialColor(Color color)
        {
            // Renderer.materials hands back an array of per-renderer material instances, so the
            // colour is set on that array and the array is assigned back.
            Material[] materials = meshRenderer.materials;
            materials[0].color = color;
            meshRenderer.materials = materials;
        }

        private Color GetMaterialColor()
        {
            return meshRenderer.materials[0].color;
        }

        private void PickCrate()
        {
            crate = GameManager.Instance.GetRandomCrate();  
            // Gravity is off, so suction alone moves the crate; OnDisable turns it back on.
            crate.SetGravity(false);
        }

        private void OnDestroyed()
        {
            // The collider goes off immediately, so no further hits land during teardown.
            collider.enabled = false;

            // OnDisable removes this handler again, and removing an absent handler does nothing.
            GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;

            flashColor1 = Color.blue;
            flashColor1 = Color.black;

            if (destroyedExplosionPrefab != null)
            {
                ObjectPool.GetObjectForType(destroyedExplosionPrefab, GameManager.Instance.transform, suctionTarget.position, Quaternion.identity);
            }

            if (crate != null)
            {                
                Vector3 direction = suctionTarget.position - crate.transform.position;
                direction = direction.normalized;

                // A one-off push of twice the full force away from the target, with no time-step
                // scaling.
                crate.AddForce(direction * -FULL_SUCTION_FORCE * 2.0f);
            }

            if(OnOutOfHealth != null)
            {
                OnOutOfHealth();
            }

            foreach (GameObject ring in activeRings)
            {
                // Each remaining ring is unsubscribed before it goes back to the pool; the set is
                // cleared afterwards.
                ring.GetComponent<SuctionRing>().ReachedDestination -= ForgetRing;
                ObjectPool.PoolObject(ring);
            }

            activeRings.Clear();
            // Deactivating stops the ring, blink and colour coroutines and runs OnDisable, which
            // gives the crate its gravity back.
            gameObject.SetActive(false);
        }

        private void OnDamaged()
        {
            // Only one fade runs at a time, so a new hit restarts it from white.
            if (colourChangeRoutine != null)
            {
                StopCoroutine(colourChangeRoutine);
            }            
                        
            // The cast keeps the division fractional. Full health gives pure blue and zero gives
            // pure red; for example, 30 of 40 hit points gives (0.25, 0, 0.75).
            float normalizedHealth = (float)healthTracker.hitPoints / healthTracker.startingHitPoints;
            Color destinationColor = new Color(1.0f - normalizedHealth, 0.0f, normalizedHealth);
            // Both blink colours start at white. The first fades to black and the second to the
            // health tint, so afterwards Blink alternates between black and the tint.
            colourChangeRoutine = Flash(DAMAGED_COLOR, Color.black, destinationColor, FLASH_TIME);
            StartCoroutine(colourChangeRoutine);

            if (reduceSuctionForceCo != null)
            {
                StopCoroutine(reduceSuctionForceCo);
            }
            // Restarting the timer on every hit keeps suction reduced until one second after the
            // last hit.
            reduceSuctionForceCo = StartCoroutine(ReduceSuctionForce());
        }

        private IEnumerator Flash(Color flashCol, Color destinationCol1, Color destinationCol2, float time)
        {
            flashColor1 = flashCol;
            flashColor2 = flashCol;

            SetMaterialColor(flashCol);

            float elapsed = 0f;

            while (flashColor1 != destinationCol1 || flashColor2 != destinationCol2)
            {
                yield return null;

                elapsed += Time.deltaTime;
                // Clamped to 1 so both lerps land on their targets, give or take a float rounding
                // step that the approximate != allows, and the loop can end.
                float lerp = Mathf.Min(elapsed / time, 1f);

                flashColor1 = Color.Lerp(flashCol, destinationCol1, lerp);
                flashColor2 = Color.Lerp(flashCol, destinationCol2, lerp);
            }

            // Cleared on finish, so OnDamaged does not stop a routine that has already ended.
            colourChangeRoutine = null;
        }

        private IEnumerator ReduceSuctionForce()
        {
            suctionForce = REDUCED_SUCTION_FORCE;
            yield return new WaitForSeconds(REDUCED_SUCTION_FORCE_TIME);
            suctionForce = FULL_SUCTION_FORCE;
            reduceSuctionForceCo = null;
        }
    }
}
