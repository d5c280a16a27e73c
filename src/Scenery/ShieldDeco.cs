/*
 * Moves this object to the main camera's x and z while keeping its own height. This happens on
 * enable and again on each GameManager.OnGameStart while enabled; the subscription is removed on
 * disable.
 */
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Scenery
{
	public class ShieldDeco : MonoBehaviour
	{
		public static ShieldDeco Instance { get; private set; }

		private void Awake() {
			Instance = this;
		}

		/// <summary>
		/// Recenters now and on each game start while enabled.
		/// </summary>
		public void OnEnable() {
			Recenter();
			GameManager.OnGameStart += Recenter;
		}

		private void OnDisable() {
			GameManager.OnGameStart -= Recenter;
		}

		private void Recenter() {
			transform.position = new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z);
		}
	}
}
