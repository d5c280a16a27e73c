/*
 * Spawn sets the portal to zero scale, turns it to face the player, and asks SpawnEffect to grow
 * it to targetScale. After lifetime seconds it calls SpawnOut.
 */
using Assets.Scripts.Effects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Scenery
{
	[RequireComponent(typeof(SpawnEffect))]
	public class WarpPortal : MonoBehaviour
	{
		private SpawnEffect spawnEffect;
		public void Awake()
		{
			spawnEffect = GetComponent<SpawnEffect>();
		}

		public void Spawn(float targetScale, float lifetime)
		{
			StartCoroutine(SpawnCo(targetScale, lifetime));
		}

		private IEnumerator SpawnCo(float targetScale, float lifetime)
		{
			transform.localScale = Vector3.zero;
			transform.LookAt(Player.Instance.transform.position);
			spawnEffect.SpawnIn(targetScale);
			yield return new WaitForSeconds(lifetime);
			spawnEffect.SpawnOut();
		}
	}
}
