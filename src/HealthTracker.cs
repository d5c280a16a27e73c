using System;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Hit points of an enemy, a crate, a missile or the player. What happens on death beyond the
    /// events is set per prefab: enemies that don't remove themselves (landers, fighters,
    /// abductors, warp targets) turn on pooling here; bosses' parts, missiles, crates and the
    /// player leave it off and handle OnOutOfHealth themselves.
    /// </summary>
    public class HealthTracker : MonoBehaviour
    {
        public int startingHitPoints;
        public int hitPoints;

        /// <summary>
        /// Points added to the player's score when this dies.
        /// </summary>
        [SerializeField]
        private int score;

        /// <summary>
        /// Bursts the lines of this object through its Gibber on death.
        /// </summary>
        [SerializeField]
        private bool gibOnDeath;

        /// <summary>
        /// Pool name of the explosion left where this died; empty for none.
        /// </summary>
        [SerializeField]
        private string explosionPrefabName;

        /// <summary>
        /// Returns this object to the pool on death.
        /// </summary>
        [SerializeField]
        private bool poolOnDeath;

        public int Score => score;

        /// <summary>
        /// Raised on every hit, after hitPoints has been lowered.
        /// </summary>
        public event Action OnDamageApplied;

        /// <summary>
        /// Raised once per life, synchronously inside ApplyDamage or Die.
        /// </summary>
        public event Action OnOutOfHealth;

        private bool dead;

        private void OnEnable()
        {
            // Pooled objects come back with full health and a fresh life.
            hitPoints = startingHitPoints;
            dead = false;
        }

        public void ApplyDamage(int damage)
        {
            hitPoints -= damage;
            if (OnDamageApplied != null)
            {
                OnDamageApplied();
            }
            if (hitPoints <= 0)
            {
                Die();
            }
        }

        /// <summary>
        /// Kills this entity. Only the first call of a life counts.
        /// </summary>
        public void Die()
        {
            if (dead)
            {
                return;
            }
            dead = true;

            if (score > 0)
            {
                Player.Instance.Score += score;
            }

            // The lines burst and the explosion is placed before the listeners run, since some of
            // them hide or pool the object straight away.
            if (gibOnDeath)
            {
                GetComponent<Gibber>().Gib();
            }
            if (!string.IsNullOrEmpty(explosionPrefabName))
            {
                ObjectPool.GetObjectForType(explosionPrefabName, null, transform.position);
            }

            if (OnOutOfHealth != null)
            {
                OnOutOfHealth();
            }

            if (poolOnDeath)
            {
                ObjectPool.PoolObject(gameObject);
            }
        }
    }
}
