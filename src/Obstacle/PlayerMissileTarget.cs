using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Obstacle
{
    /// <summary>
    /// Marks something a player missile's blast can damage. Active targets are kept in a shared
    /// list so a missile can find those near it.
    /// </summary>
    public class PlayerMissileTarget : MonoBehaviour
    {
        private static readonly List<PlayerMissileTarget> activeTargets = new List<PlayerMissileTarget>();

        private void OnEnable()
        {
            activeTargets.Add(this);
        }

        private void OnDisable()
        {
            activeTargets.Remove(this);
        }

        /// <summary>
        /// Returns a new list of every active target within radius of position.
        /// </summary>
        public static List<PlayerMissileTarget> InRange(Vector3 position, float radius)
        {
            List<PlayerMissileTarget> inRange = new List<PlayerMissileTarget>();
            foreach (PlayerMissileTarget target in activeTargets)
            {
                if (Vector3.Distance(target.transform.position, position) <= radius)
                {
                    inRange.Add(target);
                }
            }
            return inRange;
        }
    }
}
