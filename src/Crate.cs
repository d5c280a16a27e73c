using Assets.Scripts.Enemies.HeadBoss;
using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// A crate the player defends. A lander claims it (targetedLander), grabs it and carries it as
    /// a child; it is lost when the lander escapes with it or the head boss's mouth swallows it,
    /// and it counts against the player when shot.
    /// </summary>
    public class Crate : MonoBehaviour
    {
        /// <summary>
        /// The lander that has claimed this crate; null when unclaimed.
        /// </summary>
        public GameObject targetedLander;

        /// <summary>
        /// Speed above which a loose crate counts as moving.
        /// </summary>
        [SerializeField]
        private float movingSpeedThreshold = 0.1f;

        private Rigidbody rb;
        private HealthTracker health;
        private bool carried;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            health = GetComponent<HealthTracker>();
        }

        private void OnEnable()
        {
            // A reused crate may have been lost while carried or pushed, so it starts loose and
            // still.
            targetedLander = null;
            carried = false;
            rb.isKinematic = false;
            rb.useGravity = true;
            rb.velocity = Vector3.zero;
            health.OnOutOfHealth += OnShot;
        }

        private void OnDisable()
        {
            health.OnOutOfHealth -= OnShot;
        }

        private void Update()
        {
            // A claim ends when the claiming lander is gone (pooled or destroyed).
            if (targetedLander != null && !targetedLander.activeSelf)
            {
                targetedLander = null;
            }
        }

        public bool IsMoving()
        {
            return carried || rb.velocity.magnitude > movingSpeedThreshold;
        }

        /// <summary>
        /// Rides along under the lander; the lander finds it again among its children.
        /// </summary>
        public void OnGrabbed(GameObject lander)
        {
            targetedLander = lander;
            carried = true;
            transform.parent = lander.transform;
            rb.isKinematic = true;
            rb.useGravity = false;
        }

        /// <summary>
        /// Leaves the lander and falls back to the ground.
        /// </summary>
        public void Drop()
        {
            targetedLander = null;
            carried = false;
            transform.parent = null;
            rb.isKinematic = false;
            rb.useGravity = true;
        }

        /// <summary>
        /// The crate is lost to the enemy.
        /// </summary>
        public void OnDestroyed()
        {
            GameManager.Instance.RemoveFromLiveCrates(gameObject, false);
            ObjectPool.PoolObject(gameObject);
        }

        public void SetGravity(bool gravity)
        {
            rb.useGravity = gravity;
        }

        public void AddForce(Vector3 force)
        {
            rb.AddForce(force);
        }

        private void OnShot()
        {
            GameManager.Instance.RemoveFromLiveCrates(gameObject, true);
            ObjectPool.PoolObject(gameObject);
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Pulled into the head boss's mouth: lost.
            if (collision.collider.GetComponent<HeadBossMouth>() != null)
            {
                OnDestroyed();
            }
        }
    }
}
