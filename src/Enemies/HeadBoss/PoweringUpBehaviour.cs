/*
 * Runs a short phase: on enable it shows every eye, waits one second, then hands control to
 * AttackingBehaviour by enabling it and disabling itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Anim;

namespace Assets.Scripts.Enemies.HeadBoss
{
    [RequireComponent(typeof(AttackingBehaviour))]
    public class PoweringUpBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject[] eyes;

        public void OnEnable()
        {
            StartCoroutine(PoweringUpRoutine());
        }

        private IEnumerator PoweringUpRoutine()
        {
            foreach (GameObject eye in eyes)
            {
                eye.SetActive(true);
            }
            yield return new WaitForSeconds(1f);

            GetComponent<AttackingBehaviour>().enabled = true;
            this.enabled = false;
        }
    }
}
