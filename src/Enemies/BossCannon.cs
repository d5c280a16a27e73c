using Assets.Scripts.Game;
using Assets.Scripts.Rendering;
using Assets.Scripts.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Enemies {
	/// <summary>
	/// A cannon on the end of a mechanical arm - for the bonus round boss.
	/// </summary>
	public class BossCannon : MonoBehaviour {
		/// <summary>
		/// The (now composite) bullet.
		/// </summary>
		[SerializeField]
		private EnemyMissile missilePrefab;

		/// <summary>
		/// The delay between missile firings - for easy difficulty.
		/// </summary>
		[SerializeField]
		private float missileDelayEasy;

		/// <summary>
		/// The delay between missile firings - for medium difficulty.
		/// </summary>
		[SerializeField]
		private float missileDelayMedium;

		/// <summary>
		/// The delay between missile firings - for hard difficulty.
		/// </summary>
		[SerializeField]
		private float missileDelayHard;

		/// <summary>
		/// The hit points for the cannon - for easy difficulty.
		/// </summary>
		[SerializeField]
		private int hitPointsEasy;

		/// <summary>
		/// The hit points for the cannon - for medium difficulty.
		/// </summary>
		[SerializeField]
		private int hitPointsMedium;

		/// <summary>
		/// The hit points for the cannon - for hard difficulty
		/// </summary>
		[SerializeField]
		private int hitPointsHard;

		/// <summary>
		/// Set by SetIteration; FireMissiles waits one frame before reading it.
		/// </summary>
		private float missileDelay;

		/// <summary>
		/// The time in seconds over which a damage flash should occur.
		/// </summary>
		private readonly static float FLASH_TIME = 0.1f;

		/// <summary>
		/// Which slot of the occlusion model's materials array SetMaterial replaces.
		/// </summary>
		[SerializeField]
		private int materialIndex;

		/// <summary>
		/// A reference to the damage flash coroutine.
		/// </summary>
		private IEnumerator damageFlashRoutine = null;

		/// <summary>
		/// Taken from the model's LineGroup on enable; both the damage flash and the random tint
		/// start from it.
		/// </summary>
		private Color initialColor;

		/// <summary>
		/// The visual model that represents the collider.
		/// </summary>
		[SerializeField]
		private GameObject occlusionModel;

		[SerializeField]
		private Material defaultCannonMaterial;

		[SerializeField]
		private Material destroyedCannonMaterial;

		[SerializeField]
		private GameObject model;

		/// <summary>
		/// The model's authored Y scale, captured in Awake before ScaleInModel squashes it to zero,
		/// so every later enable grows back to the same height.
		/// </summary>
		private float modelYScale;

		private LineGroup modelLines;

		private Coroutine randomizeColorRoutine;

		/// <summary>
		/// Event triggered when the cannon is destroyed.
		/// </summary>
		public event Action OnCannonDestroyed;

		/// <summary>
		/// The time it takes for the boss to scale in on spawn.
		/// </summary>
		private static readonly float SCALE_IN_TIME = 0.5f;

		/// <summary>
		/// Unity's Awake method.
		/// </summary>
		private void Awake() {
			if (model != null) {
				modelYScale = model.transform.localScale.y;
			}
		}

		/// <summary>
		/// Unity's OnEnable method.
		/// </summary>
		private void OnEnable() {
			// Starts before SetIteration may have run; FireMissiles yields one frame first so
			// missileDelay can be set by then.
			StartCoroutine(FireMissiles());

			if (model != null) {
				model.SetActive(true);
				modelLines = model.GetComponent<LineGroup>();
				initialColor = modelLines.initialColor;
				StartCoroutine(ScaleInModel());
			}

			// These handlers are added on every enable; OnOutOfHealth is removed in OnDestroyed
			// and OnDamaged in OnDisable.
			GetComponent<HealthTracker>().OnOutOfHealth += OnDestroyed;
			GetComponent<HealthTracker>().OnDamageApplied += OnDamaged;

			// A flash cut short by the last disable must not keep the tint off.
			damageFlashRoutine = null;
			randomizeColorRoutine = StartCoroutine(RandomizeColor());

			// Listeners are cleared on every enable, so subscribers must attach after the cannon
			// is activated.
			OnCannonDestroyed = null;
		}

		/// <summary>
		/// Iteration 1 or lower uses the easy values, 2 uses medium, 3 and above use hard. Both
		/// starting and current hit points are set so health begins full.
		/// </summary>
		public void SetIteration(int iteration) {
			HealthTracker tracker = GetComponent<HealthTracker>();

			if (iteration > 2) {
				missileDelay = missileDelayHard;
				tracker.startingHitPoints = hitPointsHard;
				tracker.hitPoints = hitPointsHard;
			} else if (iteration == 2) {
				missileDelay = missileDelayMedium;
				tracker.startingHitPoints = hitPointsMedium;
				tracker.hitPoints = hitPointsMedium;
			} else {
				missileDelay = missileDelayEasy;
				tracker.startingHitPoints = hitPointsEasy;
				tracker.hitPoints = hitPointsEasy;
			}
		}

		/// <summary>
		/// Unity's OnDisable method.
		/// </summary>
		private void OnDisable() {
			OnCannonDestroyed = null;
			GetComponent<HealthTracker>().OnDamageApplied -= OnDamaged;
		}

		/// <summary>
		/// Coroutine representing the scaling in of the cannon.
		/// </summary>
		/// <returns> IEnumerator </returns>
		private IEnumerator ScaleInModel() {
			Vector3 startScale = new Vector3(model.transform.localScale.x, 0, model.transform.localScale.z);
			Vector3 destScale = new Vector3(model.transform.localScale.x, modelYScale, model.transform.localScale.z);
			model.transform.localScale = startScale;

			float elapsed = 0;
			// Lerp clamps its factor to 1, so the scale reaches destScale exactly once elapsed
			// passes SCALE_IN_TIME; 0.25 s in, Y is half of modelYScale.
			while (!model.transform.localScale.Equals(destScale)) {
				yield return null;
				elapsed += Time.deltaTime;
				var lerped = Vector3.Lerp(startScale, destScale, elapsed / SCALE_IN_TIME);
				model.transform.localScale = lerped;
			}
		}

		/// <summary>
		/// Coroutine that fires missiles at a set interval.
		/// </summary>
		/// <returns> IEnumerator </returns>
		private IEnumerator FireMissiles() {
			yield return null; // Assume something else is setting missileDelay.

			while (enabled && !GameManager.Instance.Lost) {
				// Adds up to one second of random jitter; a 2 s delay gives waits between 2 and 3
				// s.
				yield return new WaitForSeconds(missileDelay + UnityEngine.Random.Range(0f, 1f));
				GameObject missile = ObjectPool.GetObjectForType("BossMissile");
				missile.transform.parent = GameManager.Instance.transform;
				missile.GetComponent<EnemyMissile>().Fire(transform.position);
			}
		}

		/// <summary>
		/// Called when the object is destroyed.
		/// </summary>
		private void OnDestroyed() {
			GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;

			if (model) {
				model.GetComponent<Gibber>().Gib();
				model.SetActive(false);
			}
			// Stopped before the object is deactivated so the random tint does not fight the gib
			// effect.
			StopCoroutine(randomizeColorRoutine);

			if (OnCannonDestroyed != null) {
				OnCannonDestroyed();
			}

			// Deactivation also ends FireMissiles and any running flash.
			gameObject.SetActive(false);
		}

		private void SetMaterial(Material material) {
			var renderer = occlusionModel.GetComponent<MeshRenderer>();
			var materials = renderer.materials;
			// Renderer.materials returns a copy, so the edited array must be assigned back to take
			// effect.
			materials[materialIndex] = material;
			renderer.materials = materials;
		}

		/// <summary>
		/// Called when the laser collider is hit.
		/// </summary>
		private void OnDamaged() {
			// Restarts the flash on each hit so quick hits do not run two fades at once.
			if (damageFlashRoutine != null) {
				StopCoroutine(damageFlashRoutine);
			}

			damageFlashRoutine = DamageFlash();
			StartCoroutine(damageFlashRoutine);
		}

		/// <summary>
		/// Coroutine that flashes the cannon white when it's loses health.
		/// </summary>
		/// <returns> IEnumerator </returns>
		private IEnumerator DamageFlash() {
			Color color = Color.white;
			modelLines.LineColor = color;
			float elapsed = 0;

			// Color.Lerp clamps its factor, so the colour reaches initialColor, give or take a float
			// rounding step that the approximate != allows, after FLASH_TIME and the loop ends.
			while (color != initialColor) {
				yield return null;
				elapsed += Time.deltaTime;
				float lerpVal = elapsed / FLASH_TIME;
				Mathf.Clamp(lerpVal, 0, 1);
				color = Color.Lerp(Color.white, initialColor, lerpVal);
				modelLines.LineColor = color;
			}

			// Clearing this lets RandomizeColor resume tinting.
			damageFlashRoutine = null;
			yield return null;
		}

		private IEnumerator RandomizeColor() {
			var wait = new WaitForSeconds(0.1f);
			while (true) {
				// Skips tinting during a damage flash so the flash is not overwritten; red and
				// alpha stay at initialColor, green and blue vary from 0 to 0.5.
				if (damageFlashRoutine == null) {
					modelLines.LineColor = new Color(initialColor.r, UnityEngine.Random.Range(0f, .5f), UnityEngine.Random.Range(0f, .5f), initialColor.a);
				}
				yield return wait;
			}
		}
	}
}
