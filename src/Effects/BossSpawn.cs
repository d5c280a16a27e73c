/*
 * Stages a boss arrival. On enable the boss is shrunk to zero, its controller is switched off, and
 * it is parked 2000 units out in a random horizontal direction at height 1000. Spawn then opens a
 * pooled warp portal at that spot and turns the boss toward the player. Half a second later
 * SpawnEffect scales the boss in, and the controller is re-enabled a quarter second after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Scenery;
using Assets.Scripts.Game;
using Assets.Scripts.Utility;

namespace Assets.Scripts.Effects
{
    public class BossSpawn : MonoBehaviour
    {
        [SerializeField] private MonoBehaviour mainBossController;
        [SerializeField] private float warpPortalScale;
        [SerializeField] private float bossScale;
        private Vector3 destinationScale;

        public void Awake()
        {
            // Captured in Awake, before OnEnable zeroes the scale.
            destinationScale = this.transform.localScale;
        }

        public void OnEnable()
        {
            transform.localScale = Vector3.zero;
            mainBossController.enabled = false;

            // The direction is normalized to unit length, so scaling it by 2000 puts the boss 2000
            // units from the vertical axis through the origin.
            Vector2 direction = Random.insideUnitCircle.normalized;
            direction *= 2000f;
            Vector3 destination = new Vector3(direction.x, 1000f, direction.y);
            transform.position = destination;
        }

        public void Spawn()
        {
            StartCoroutine(SpawnCo());
        }

        private IEnumerator SpawnCo()
        {
            GameObject portal = ObjectPool.GetObjectForType("WarpPortal");
            portal.transform.position = transform.position;
            portal.transform.parent = GameManager.Instance.transform;
            transform.LookAt(Player.Instance.transform.position);
            portal.GetComponent<WarpPortal>().Spawn(warpPortalScale, 1.5f);
            yield return new WaitForSeconds(0.5f);

            // SpawnIn grows the boss from zero to bossScale over 0.25 s. The controller stays off
            // through that same 0.25 s wait.
            GetComponent<SpawnEffect>().SpawnIn(bossScale);
            yield return new WaitForSeconds(0.25f);

            mainBossController.enabled = true;
        }
    }
}
