using UnityEngine;

namespace Assets.Scripts.Game.BonusRound {
	/// <summary>
	/// Represents a waypoint in the level.
	/// </summary>
	public class Waypoint : MonoBehaviour {
		/// <summary>
		/// The next waypoint in the route.
		/// </summary>
		[SerializeField]
		private Waypoint nextWaypoint;

		/// <summary>
		/// Unity Start method.
		/// </summary>
		private void Start() {
		}

		/// <summary>
		/// Unity Update method.
		/// </summary>
		private void Update() {
		}

		/// <summary>
		/// Sets the gizmo colors in the editor for the waypoint.
		/// </summary>
		private void OnDrawGizmosSelected() {
			// Red marks the end of a route (no next waypoint); yellow marks a waypoint that links
			// onward.
			Gizmos.color = nextWaypoint == null ? Color.red : Color.yellow;
			Gizmos.DrawSphere(transform.position, 1f);
			// The line to the next waypoint is drawn only when one is set, so a route shows as a
			// chain while selected.
			if (nextWaypoint != null) {
				Gizmos.DrawLine(transform.position, nextWaypoint.transform.position);
			}
		}

		/// <summary>
		/// Gets the next waypoint.  
		/// </summary>
		/// <returns> The next waypoint. </returns>
		public Waypoint GetNextWaypoint() {
			return nextWaypoint;
		}
	}
}
