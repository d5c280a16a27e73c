/*
 * Drives a bonus-round target along a chain of waypoints. OnSpawn hands it the first waypoint, and
 * each physics step spins it, pushes it toward the current waypoint under a speed cap, and
 * advances when it passes that waypoint's local z. When the chain ends, it spawns out and marks
 * the round as missed. Running out of health awards the shared NextScore, shows it, and doubles it
 * for the next kill.
 */
using Assets.Scripts.Effects;
using Assets.Scripts.Game;
using Assets.Scripts.Game.BonusRound;
using Assets.Scripts.UI;
using Assets.Scripts.Utility;
using System;
using UnityEngine;

namespace Assets.Scripts.Enemies
{
  [RequireComponent(typeof(Rigidbody))]
  [RequireComponent(typeof(Collider))]
  [RequireComponent(typeof(HealthTracker))]
  public class WarpTarget : MonoBehaviour
  {
    private static readonly Vector3 TORQUE = new Vector3(0, 1.0f, 0);
    private float FORCE = 100000f;
    private float MAX_SPEED = 400;

    private Waypoint currentWaypoint;
    /// <summary>
    /// Records on which z side of the target the waypoint lay when it was chosen.
    /// </summary>
    private bool waypointZGreaterThan = true;
    private bool spawningOut;
    private Collider targetCollider;
    public static int NextScore;

    private Rigidbody rb { get { return GetComponent<Rigidbody>(); } }
    public event Action<WarpTarget> OnRemoval;

    public void Awake()
    {
      targetCollider = GetComponent<Collider>();
    }

    void Start()
    {
      this.GetComponent<HealthTracker>().OnOutOfHealth += this.OnOutOfHealth;
    }

    public void FixedUpdate()
    {
      if (currentWaypoint == null)
      {
        // The flag makes the spawn-out run once, even though this branch repeats every step.
        if (!spawningOut)
        {
          GetComponent<SpawnEffect>().SpawnOut();
          rb.velocity = Vector3.zero;
          spawningOut = true;
          targetCollider.enabled = false;
          BonusRoundManager.MissedTarget = true;
        }
        return;
      }

      rb.AddRelativeTorque(TORQUE, ForceMode.Force);
      // Thrust is only added below 400 units/s. Torque is applied every step.
      if (rb.velocity.magnitude < MAX_SPEED)
      {
        rb.AddForce((currentWaypoint.transform.position - transform.position).normalized * FORCE * Time.fixedDeltaTime);
      }

      // For a waypoint at z = 50 and a target at z = 0, the flag is true, so the target advances
      // once its z exceeds 50. For a waypoint behind it, the target advances once its z is at or
      // below the waypoint's.
      if ((transform.localPosition.z > currentWaypoint.transform.localPosition.z) == waypointZGreaterThan)
      {
        // need to set this so it's in front of the current waypoint
        SetWaypoint(currentWaypoint.GetNextWaypoint());
      }
    }

    public void OnDisable()
    {
      if (OnRemoval != null)
      {
        OnRemoval(this);
      }
    }

    public void OnSpawn(Waypoint firstWaypoint)
    {
      SetWaypoint(firstWaypoint);
      GetComponent<SpawnEffect>().SpawnIn();
      targetCollider.enabled = true;
      spawningOut = false;
    }

    private void SetWaypoint(Waypoint waypoint)
    {
      currentWaypoint = waypoint;
      if (currentWaypoint != null)
      {
        // A null waypoint leaves the flag as it was. The next FixedUpdate then starts the
        // spawn-out.
        waypointZGreaterThan = currentWaypoint.transform.localPosition.z > transform.localPosition.z;
      }
    }

    private void OnOutOfHealth()
    {
      // Instantiate score thingy
      var scoreObj = ObjectPool.GetObjectForType("EnemyScore");
      scoreObj.transform.position = transform.position;
      scoreObj.transform.parent = GameManager.Instance.transform;
      scoreObj.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
      scoreObj.GetComponent<DynamicText>().SetText(NextScore.ToString());
      Player.Instance.Score += NextScore;
      // NextScore is static and shared by every target, so awards run 100, 200, 400 when it starts
      // at 100.
      NextScore *= 2;
    }
  }
}
