using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Obstacle
{
    /// <summary>
    /// The blast of a player missile, taken from the pool where the missile blew up. It damages the
    /// targets it is given, plays its sound and goes back to the pool after a while.
    /// </summary>
    public class SphericalExplosion : MonoBehaviour
    {
        /// <summary>
        /// Damage dealt to each target.
        /// </summary>
        [SerializeField]
        private int damage = 10;

        /// <summary>
        /// Seconds before the explosion returns to the pool.
        /// </summary>
        [SerializeField]
        private float lifetime = 2f;

        public void Explode(List<PlayerMissileTarget> targets)
        {
            foreach (PlayerMissileTarget target in targets)
            {
                target.GetComponent<HealthTracker>().ApplyDamage(damage);
            }

            AudioSource audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.Play();
            }

            StartCoroutine(PoolAfterLifetime());
        }

        private IEnumerator PoolAfterLifetime()
        {
            yield return new WaitForSeconds(lifetime);
            ObjectPool.PoolObject(gameObject);
        }
    }
}
