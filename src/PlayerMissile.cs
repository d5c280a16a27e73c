/*
 * A player-fired missile that flies away from the camera at a fixed speed. A coroutine
 * sphere-casts ahead for an enemy, and FixedUpdate turns the missile toward whatever it finds. The
 * missile detonates on PlayerMissileTarget objects within 4 units or after a collision, and
 * fizzles after 10 seconds. Both endings return it to the pool, and a lost or deactivated target
 * restarts the search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts;
using Assets.Scripts.Utility;
using Assets.Scripts.Obstacle;
using Assets.Scripts.Game;
using Random = System.Random;

[RequireComponent(typeof(Rigidbody))]
public class PlayerMissile : MonoBehaviour {
  private static readonly float _velocityCoefficient = 400.0f;
  private static readonly float _ExplodeRadius = 4.0f;
  private static readonly float _baseHomingForce = 40000.0f;
  private static readonly float maxLifetime = 10.0f;

  private static readonly float raycastLength = 1300.0f;

  private static readonly float rotationSpeed = 200f;

  private static readonly float initialSpherecastRadius = 20f;
  private static readonly float wideSpherecastRadius = 50f;

  /// <summary>
  /// Passed as the layer mask, so the sphere casts only hit colliders on layers whose bits it sets.
  /// </summary>
  private static readonly int ENEMY_LAYER = 1024;

  private Rigidbody rb;

  private Vector3 _startingPos;

  private float lifetime;
  private Vector3 _PlayerPos => Camera.main.transform.position;

  private GameObject target;

  private IEnumerator targetPickerRoutine;

  public void Awake() {
    rb = GetComponent<Rigidbody>();
  }

  public void OnDisable() {
    rb.velocity = Vector3.zero;
    rb.angularVelocity = Vector3.zero;
  }

  public void Fire() {
    lifetime = 0;
    _startingPos = transform.position;
    Vector3 delta = transform.position - _PlayerPos;
    // Points along the line from the camera through the missile. For example, a camera at the
    // origin and a missile at (0,0,5) give a +z heading.
    transform.LookAt(transform.position + delta);
    StartPickingTarget();
  }

  private void StartPickingTarget() {
    target = null;
    targetPickerRoutine = PickTarget();
    StartCoroutine(targetPickerRoutine);
  }

  private IEnumerator PickTarget() {
    WaitForSeconds wait = new WaitForSeconds(0.33f);
    // The first cast uses radius 20. After any miss, later casts use 50 and retry every 0.33 s.
    float radius = initialSpherecastRadius;
    while (target == null) {
      RaycastHit hit;
      if (Physics.SphereCast(transform.position, radius, transform.forward, out hit, raycastLength, ENEMY_LAYER, QueryTriggerInteraction.Ignore)) {
        target = hit.collider.gameObject;
        Debug.Log("Missile picked target " + target.name);
      } else {
        target = null;
        radius = wideSpherecastRadius;
        yield return wait;
      }
    }
    // Clearing this tells FixedUpdate that no search is running, so it may start a new one.
    targetPickerRoutine = null;
  }

  private void FixedUpdate() {
    lifetime += Time.fixedDeltaTime;
    if (lifetime > maxLifetime) {
      Fizzle();
      return;
    }

    // Pooled enemies are deactivated rather than destroyed, so an inactive target counts as lost.
    if (target != null && !target.activeSelf) {
      target = null;
    }

    // Checking the routine field keeps two searches from running at once.
    if (target == null && targetPickerRoutine == null) {
      StartPickingTarget();
    }

    SetRotation();
    SetForwardVelocity();
    CheckForExplode();
  }

  public void Explode(List<PlayerMissileTarget> enemiesInDetonationRange) {
    GameObject explosion = ObjectPool.GetObjectForType("SphericalExplosion");
    explosion.transform.position = transform.position;
    explosion.transform.parent = GameManager.Instance.transform;
    explosion.GetComponent<SphericalExplosion>().Explode(enemiesInDetonationRange);
    ObjectPool.PoolObject(gameObject);
  }

  private void Fizzle() {
    GameObject explosion = ObjectPool.GetObjectForType("PlayerRocketFizzle");
    explosion.transform.position = transform.position;
    ObjectPool.PoolObject(gameObject);
  }

  private void SetRotation() {
    if (target != null) {
      Vector3 delta = target.transform.position - transform.position;
      // The maximum turn is rotationSpeed × fixedDeltaTime radians. At a 0.02 s step that is 4
      // radians, more than any angle can be, so the missile snaps onto its target. A magnitude
      // delta of 0 keeps the vector at unit length.
      Vector3 newForward = Vector3.RotateTowards(transform.forward, delta, rotationSpeed * Time.fixedDeltaTime, 0);
      transform.rotation = Quaternion.LookRotation(newForward);
    }
  }

  private void SetForwardVelocity() {
    // Reset every step, so any bounce from physics never changes speed or heading.
    rb.velocity = _velocityCoefficient * transform.forward;
  }

  private void CheckForExplode() {
    List<PlayerMissileTarget> enemiesInDetonationRange = PlayerMissileTarget.InRange(transform.position, _ExplodeRadius);
    // OnCollisionEnter runs after the physics step, so a collision is acted on in the next
    // FixedUpdate.
    if (enemiesInDetonationRange.Count > 0 || collidedOnLastCheck != null) {
      Debug.Log("Player missile exploding");
      PlayerMissileTarget collidedTarget = null;
      if (collidedOnLastCheck) {
        Debug.Log("Collided with " + collidedOnLastCheck.gameObject.name);
        collidedTarget = collidedOnLastCheck.GetComponent<PlayerMissileTarget>();
      }
      // A collided object without PlayerMissileTarget still causes a detonation, but only in-range
      // targets are passed on.
      if (collidedTarget != null && !enemiesInDetonationRange.Contains(collidedTarget)) {
        enemiesInDetonationRange.Add(collidedTarget);
      }
      // Cleared here because nothing else resets it before the pooled missile flies again.
      collidedOnLastCheck = null;
      Explode(enemiesInDetonationRange);
    }
  }

  private GameObject collidedOnLastCheck;

  private void OnCollisionEnter(Collision collision) {
    collidedOnLastCheck = collision.gameObject;
  }
}
