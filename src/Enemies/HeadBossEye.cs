using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Enemies {
	/// <summary>
	/// A glowing weak point.  
	/// </summary>
	[RequireComponent(typeof(MeshRenderer), typeof(HealthTracker))]
	public class HeadBossEye : MonoBehaviour {
		/// <summary>
		/// The time in seconds over which a damage flash should take.
		/// </summary>
		private readonly static float FLASH_TIME = 0.25f;

		/// <summary>
		/// The time in seconds it takes the glowing eyes to power up.
		/// </summary>
		private readonly static float POWER_UP_TIME = 1f;

		/// <summary>
		/// A reference to the bullet prefab.
		/// </summary>
		[SerializeField]
		private EnemyMissile missilePrefab;

		/// <summary>
		/// The point(s) from which the eye fires.
		/// </summary>
		[SerializeField]
		private Transform missileSource;

		/// <summary>
		/// How long between missile firings.
		/// </summary>
		public float missileDelay;

		/// <summary>
		/// A reference to the colour change coroutine.
		/// </summary>
		private IEnumerator colourChangeRoutine = null;

		/// <summary>
		/// Colour the eye settles back to after flashes; OnDamaged shifts it from blue towards red
		/// as health falls.
		/// </summary>
		private Color baseColor = INITIAL_COLOR;

		/// <summary>
		/// A reference to the mesh renderer attached to this object. 
		/// </summary>
		private MeshRenderer meshRenderer;

		/// <summary>
		/// A reference to the mesh collider attached to this object.
		/// </summary>
		private MeshCollider collider;

		/// <summary>
		/// A reference to the health tracker attached to this object.
		/// </summary>
		private HealthTracker healthTracker;

		/// <summary>
		/// A reference to the firing coroutine.
		/// </summary>
		private IEnumerator firingRoutine;

		/// <summary>
		/// The name of the prefab to show when the object has been destroyed.
		/// </summary>
		[SerializeField]
		public string destroyedExplosionPrefab;

		/// <summary>
		/// Set by OnBossDestroyed so an eye still powering up never starts firing.
		/// </summary>
		private bool bossExploding;

		/// <summary>
		/// Event that is fired when the eye is destroyed.
		/// </summary>
		public event System.Action OnEyeDestroyed;

		/// <summary>
		/// Opaque blue, the full-health colour. DISABLED_COLOR is the same blue with zero alpha, so
		/// fading to it looks like a fade-out.
		/// </summary>
		private static readonly Color INITIAL_COLOR = new Color(0, 0, 1);

		private static readonly Color FIRING_COLOR = new Color(0.25f, 0, 0, 1);

		private static readonly Color DAMAGED_COLOR = Color.white;

		private static readonly Color DISABLED_COLOR = new Color(0, 0, 1, 0);

		/// <summary>
		/// Unity's OnEnable method.
		/// </summary>
		private void OnEnable() {
			baseColor = INITIAL_COLOR;

			meshRenderer = GetComponent<MeshRenderer>();
			collider = GetComponent<MeshCollider>();
			healthTracker = GetComponent<HealthTracker>();
			// The eye cannot be hit until power-up finishes and turns the collider on.
			collider.enabled = false;
			bossExploding = false;

			healthTracker.OnOutOfHealth += OnDestroyed;
			healthTracker.OnDamageApplied += OnDamaged;

			StartCoroutine(PoweringUpRoutine());
		}

		/// <summary>
		/// Unity's OnDisable method.
		/// </summary>
		private void OnDisable() {
			// Clears listeners so a pooled eye does not notify an earlier boss.
			OnEyeDestroyed = null;

			healthTracker.OnOutOfHealth -= OnDestroyed;
			healthTracker.OnDamageApplied -= OnDamaged;
		}

		/// <summary>
		/// Coroutine to probagate the initial power up of the eyes.
		/// </summary>
		/// <returns> IEnumerator </returns>
		private IEnumerator PoweringUpRoutine() {
			SetMaterialColor(DISABLED_COLOR);
			colourChangeRoutine = FadeToColor(baseColor, POWER_UP_TIME);
			StartCoroutine(colourChangeRoutine);
			yield return new WaitForSeconds(POWER_UP_TIME);

			// Firing and hit detection start only after the full power-up time, and only if the
			// boss is not exploding.
			if (!bossExploding) {
				firingRoutine = FireMissiles();
				StartCoroutine(firingRoutine);
				collider.enabled = true;
			}
		}

		/// <summary>
		/// Stops firing and hits now, fades out over the given seconds, then deactivates the eye.
		/// </summary>
		public void ShutDown(float time) {
			if (firingRoutine != null) {
				StopCoroutine(firingRoutine);
				firingRoutine = null;
			}
			collider.enabled = false;

			if (colourChangeRoutine != null) {
				StopCoroutine(colourChangeRoutine);
			}

			colourChangeRoutine = FadeToColor(DISABLED_COLOR, time);
			StartCoroutine(colourChangeRoutine);
			StartCoroutine(DelayedDisable(time));
		}

		private IEnumerator DelayedDisable(float time) {
			yield return new WaitForSeconds(time);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Coroutine which launches missiles at the laser.
		/// </summary>
		/// <returns> IEnumerator </returns>
		private IEnumerator FireMissiles() {
			while (enabled && !GameManager.Instance.Lost) {
				// The wait is missileDelay plus up to half of it again; a 2 s delay gives waits
				// between 2 and 3 s.
				yield return new WaitForSeconds(missileDelay + UnityEngine.Random.Range(0f, missileDelay / 2));
				GameObject missile = ObjectPool.GetObjectForType("BossMissile");
				missile.transform.parent = GameManager.Instance.transform;
				missile.GetComponent<EnemyMissile>().Fire(missileSource.position);

				// Do our little flash.
				if (colourChangeRoutine != null) {
					StopCoroutine(colourChangeRoutine);
				}

				// Sets a dark red at once, then fades back to baseColor over half a second to mark
				// the shot.
				SetMaterialColor(FIRING_COLOR);
				colourChangeRoutine = FadeToColor(baseColor, .5f);
				StartCoroutine(colourChangeRoutine);
			}
		}

		/// <summary>
		/// Called when the object is destroyed.
		/// </summary>
		private void OnDestroyed() {
			if (firingRoutine != null) {
				StopCoroutine(firingRoutine);
				firingRoutine = null;
			}

			collider.enabled = false;

			GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;

			// A null name skips the explosion.
			if (destroyedExplosionPrefab != null) {
				ObjectPool.GetObjectForType(destroyedExplosionPrefab, GameManager.Instance.transform, missileSource.position, Quaternion.identity.normalized);
			}

			StartCoroutine(FadeOutWhenDestroyed());
		}

		/// <summary>
		/// Coroutine to flash white when the eye is destroyed.
		/// </summary>
		/// <returns> IEnumerator </returns>
		private IEnumerator FadeOutWhenDestroyed() {
			if (colourChangeRoutine != null) {
				StopCoroutine(colourChangeRoutine);
			}

			SetMaterialColor(DAMAGED_COLOR);
			colourChangeRoutine = FadeToColor(DISABLED_COLOR, .5f);
			StartCoroutine(colourChangeRoutine);

			// Waits past the 0.5 s fade before notifying listeners and deactivating.
			yield return new WaitForSeconds(1f);

			if (OnEyeDestroyed != null) {
				OnEyeDestroyed();
			}
			
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Called when the laser collides with something.
		/// </summary>
		private void OnDamaged() {
			if (colourChangeRoutine != null) {
				StopCoroutine(colourChangeRoutine);
			}

			SetMaterialColor(DAMAGED_COLOR);
			// Ratio of current to starting health; at 25 of 100 HP this is 0.25, giving base
			// colour (0.75, 0, 0.25). Zero starting hit points divides by zero.
			float normalizedHealth = (float)healthTracker.hitPoints / healthTracker.startingHitPoints;
			baseColor = new Color(1 - normalizedHealth, 0, normalizedHealth);
			colourChangeRoutine = FadeToColor(baseColor, .1f);
			StartCoroutine(colourChangeRoutine);
		}

		public void OnBossDestroyed() {
			bossExploding = true;

			if (colourChangeRoutine != null) {
				StopCoroutine(colourChangeRoutine);
			}

			colourChangeRoutine = FadeToColor(DAMAGED_COLOR, 0.5f);
			StartCoroutine(colourChangeRoutine);
		}

		/// <summary>
		/// Every fade starts from the current material colour, so a fade interrupted part way
		/// continues from where it stopped.
		/// </summary>
		private IEnumerator FadeToColor(Color destinationColor, float time) {
			Color color = GetMaterialColor();
			Color initialColor = color;
			float elapsed = 0;

			// Ends once Color.Lerp, which clamps, reaches the destination, give or take a float
			// rounding step that the approximate != allows. A zero time makes the factor infinite
			// on the first frame, which clamps to 1.
			while (color != destinationColor) {
				yield return null;
				elapsed += Time.deltaTime;
				float lerpVal = elapsed / time;
				Mathf.Clamp(lerpVal, 0, 1);
				color = Color.Lerp(initialColor, destinationColor, lerpVal);
				SetMaterialColor(color);
			}

			// Clearing this tells other routines that no fade is running.
			colourChangeRoutine = null;
		}

		private void SetMaterialColor(Color color) {
			// materials returns copies, so the array is reassigned to apply the change; only slot
			// 0 is tinted.
			Material[] mats = meshRenderer.materials;
			mats[0].color = color;
			meshRenderer.materials = mats;
		}

		private Color GetMaterialColor() {
			return meshRenderer.materials[0].color;
		}
	}
}
