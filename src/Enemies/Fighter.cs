using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Enemies {
	/// <summary>
	/// A C-Wing type fighter ship.
	/// </summary>
	[RequireComponent(typeof(LaserTarget), typeof(Orbiter))]
	[RequireComponent(typeof(Effects.SpawnEffect))]
	[RequireComponent(typeof(MissileLauncher))]
	public class Fighter : MonoBehaviour {
		/// <summary>
		/// The sound played when this enemy is spawned
		/// </summary>
		[SerializeField]
		private AudioClip spawnSound;

		/// <summary>
		/// The sounds played as this enemy takes damage
		/// </summary>
		[SerializeField]
		private AudioClip[] damageSounds;

		/// <summary>
		/// The current index for the damage sound
		/// </summary>
		private int damageSoundIndex;

		/// <summary>
		/// The audiosource component on this enemy
		/// </summary>
		private AudioSource audioSource;

		/// <summary>
		/// The missile launcher component on this enemy.
		/// </summary>
		private MissileLauncher missileLauncher;
		
		/// <summary>
		/// Called when the instance is being loaded.
		/// </summary>
		public void Awake() {
			audioSource = GetComponent<AudioSource>();
			missileLauncher = GetComponent<MissileLauncher>();
		}

		/// <summary>
		/// Called when the object becomes enabled and active.
		/// </summary>
		private void OnEnable() {
			// Resets the sound sequence so a re-used fighter starts with the first damage sound
			// again.
			damageSoundIndex = 0;
			GetComponent<HealthTracker>().OnOutOfHealth += OnDestroyed;
			GetComponent<HealthTracker>().OnDamageApplied += OnDamaged;
			
			// Guarded because the fighter can be enabled with no GameManager, for example outside
			// a game scene; the launcher is then left as configured.
			if (GameManager.Instance != null) {
				missileLauncher.enabled = true;
				// Levels above 8 get fast shooty guys.
				float missileDelayMin = GameManager.Instance.Level > 8 ? 3 : 5;
				// Level 9 and above fires every 3 to 5 s instead of every 5 to 7 s.
				float missileDelayMax = GameManager.Instance.Level > 8 ? 5 : 7;
				missileLauncher.SetMissileDelayRange(missileDelayMin, missileDelayMax);
			}
		}

		/// <summary>
		/// Called when the behaviour becomes disabled.
		/// </summary>
		private void OnDisable() {
			// Matches the subscriptions in OnEnable so a pooled fighter does not collect duplicate
			// handlers.
			GetComponent<HealthTracker>().OnOutOfHealth -= OnDestroyed;
			GetComponent<HealthTracker>().OnDamageApplied -= OnDamaged;
		}

		/// <summary>
		/// A function to be called when the enemy is spawned in
		/// </summary>
		public void OnSpawn() {
			// Play the spawn sound
			audioSource.clip = spawnSound;
			audioSource.Play();
			GetComponent<Orbiter>().InitializeOrbit();
			GetComponent<Effects.SpawnEffect>().SpawnIn();
		}

		/// <summary>
		/// A function to be called when this enemy is damaged
		/// </summary>
		private void OnDamaged() {
			// Grab the next damage sound and play it
			audioSource.clip = damageSounds[damageSoundIndex++];
			// Once the last clip is reached the index stays on it, so every later hit repeats the
			// final damage sound. An empty array throws on the first hit.
			if (damageSoundIndex == damageSounds.Length) {
				damageSoundIndex = damageSounds.Length - 1;
			}
			audioSource.Play();
		}

		/// <summary>
		/// Called when the object is destroyed.
		/// </summary>
		private void OnDestroyed() {
			GameManager.Instance.RemoveFromLiveEnemies(gameObject);
		}
		
		/// <summary>
		/// Kills this entity
		/// </summary>
		private void Die() {
			GetComponent<HealthTracker>().Die();
		}
	}
}
