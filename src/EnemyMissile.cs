/*
 * A homing enemy projectile. Fire places it, adds it to the shared live set, raises OnNewMissile
 * and picks a speed by level, optionally easing up from a launch speed in a coroutine. Each
 * physics step aims it straight at the main camera. Explode is guarded by a flag and returns the
 * missile to the pool, which disables it and so removes it from the set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using Assets.Scripts.Obstacle;

using Random = System.Random;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(LaserTarget))]
public class EnemyMissile : MonoBehaviour {
  [SerializeField]
  private string explosionPrefab;

  /// <summary>
  /// Static and shared by all instances: a missile is in the set from Fire until OnDisable, and
  /// each add or remove raises the matching event.
  /// </summary>
  public static readonly HashSet<GameObject> LiveEnemyMissiles = new HashSet<GameObject>();
  private Rigidbody rb;
  private float destinationVelocity;

  private Vector3 _PlayerPos => Camera.main.transform.position;
  public static event Action OnNewMissile;
  public static event Action OnMissileRemoved;

  [SerializeField]
  private float easyVelocity = 100;

  [SerializeField]
  private float hardVelocity = 100;

  [SerializeField]
  private float launchVelocity;

  [SerializeField]
  private float velocityChangeTime;

  [SerializeField]
  private Vector3 fireSparkScale;

  private float currentVelocity;

  private bool exploded;

  private void Awake() {
    rb = GetComponent<Rigidbody>();
  }

  private void OnEnable() {
    if (Camera.main != null) {
      // Resets the guard so a missile reused from the pool can explode again.
      exploded = false;
      GameManager.OnLose += Explode;
      transform.LookAt(_PlayerPos);
      GetComponent<HealthTracker>().OnOutOfHealth += Explode;
    }
  }

  private void OnDisable() {
    GameManager.OnLose -= Explode;
    GetComponent<HealthTracker>().OnOutOfHealth -= Explode;
    LiveEnemyMissiles.Remove(gameObject);
    OnMissileRemoved?.Invoke();
  }

  public void Fire(Vector3 position) {
    GameObject fireSpark = ObjectPool.GetObjectForType("EnemyFireSparks", GameManager.Instance.transform, position);
    fireSpark.transform.LookAt(_PlayerPos);
    fireSpark.transform.localScale = fireSparkScale;
    LiveEnemyMissiles.Add(gameObject);
    transform.position = position;
    OnNewMissile?.Invoke();
    // Only levels above 12 use hardVelocity, so level 12 still gets easyVelocity.
    destinationVelocity = GameManager.Instance.Level > 12 ? hardVelocity : easyVelocity;
    if (launchVelocity > 0) {
      currentVelocity = launchVelocity;
      StartCoroutine(VelocityChangeRoutine());
    } else {
      currentVelocity = destinationVelocity;
    }
  }

  private void FixedUpdate() {
    Vector3 delta = _PlayerPos - transform.position;
    // Velocity is overwritten every step along the direct line to the camera, so homing has no
    // turn limit.
    rb.velocity = currentVelocity * delta.normalized;
    SetRotation();
  }

  private void SetRotation() {
    // Turning the up hint 0.02 radians toward the right each step makes LookAt slowly roll the
    // missile about its facing axis.
    Vector3 rollVector = Vector3.RotateTowards(transform.up, transform.right, 0.02f, 1.0f);
    transform.LookAt(_PlayerPos, rollVector);
  }

  public void Explode() {
    if (!exploded) {
      // Explode can be reached from the lose event, from running out of health and from a
      // collision, and the flag keeps it to one explosion.
      exploded = true;
      ObjectPool.GetObjectForType(explosionPrefab, GameManager.Instance.transform, transform.position, Quaternion.identity);
      ObjectPool.PoolObject(gameObject);
    }
  }

  public void OnCollisionEnter(Collision collision) {
    if (!exploded) {
      // Contact with a Boss-tagged object is ignored. Any other contact costs the player one
      // health and detonates.
      if (!collision.gameObject.CompareTag("Boss")) {
        Player.Instance.Health.ApplyDamage(1);
        Explode();
      }
    }
  }

  private IEnumerator VelocityChangeRoutine() {
    float elapsed = 0;
    float percent = 0;

    while (percent < 1.0f) {
      yield return null;
      elapsed += Time.deltaTime;
      // Example: launch 20, destination 100 and a change time of 2 s give percent 0.5 and speed 60
      // after 1 s. A zero change time clamps to 1, ending the ramp in one frame.
      percent = Mathf.Min(elapsed / velocityChangeTime, 1.0f);
      currentVelocity = Mathf.Lerp(launchVelocity, destinationVelocity, percent);
    }
  }
}
