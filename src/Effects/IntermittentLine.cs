/*
 * Flickers the required LineRenderer by looping forever between off and on, holding each state for
 * a random time drawn from its own serialized min–max range. The loop starts on each enable and
 * stops when the GameObject is deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    [RequireComponent(typeof(LineRenderer))]
    public class IntermittentLine : MonoBehaviour
    {
        [SerializeField] private float offMinTime;
        [SerializeField] private float offMaxTime;
        [SerializeField] private float onMinTime;
        [SerializeField] private float onMaxTime;

        private LineRenderer line;

        public void Awake()
        {
            // Cached once here; Flicker toggles it every cycle.
            line = GetComponent<LineRenderer>();
        }

        private void OnEnable()
        {
            // The line starts hidden for an off period before it first appears.
            StartCoroutine(Flicker());
        }

        private IEnumerator Flicker()
        {
            while (true)
            {
                //Turn off
                line.enabled = false;

                //Wait
                yield return new WaitForSeconds(Random.Range(offMinTime, offMaxTime));

                //Turn on
                line.enabled = true;

                //Wait
                yield return new WaitForSeconds(Random.Range(onMinTime, onMaxTime));
            }
        }
    }
}
