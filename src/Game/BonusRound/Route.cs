/*
 * Marks the start of a target path and hands out its first waypoint. When selected in the editor,
 * it draws a green sphere at itself and a yellow line to that waypoint.
 */
using UnityEngine;

namespace Assets.Scripts.Game.BonusRound
{
    public class Route : MonoBehaviour
    {
        [SerializeField]
        Waypoint firstWaypoint;

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(transform.position, 1.0f);

            Gizmos.color = Color.yellow;
            if (firstWaypoint != null)
            {
                Gizmos.DrawLine(transform.position, firstWaypoint.transform.position);
            }
        }

        public Waypoint GetFirstWaypoint()
        {
            return firstWaypoint;
        }
    }
}
