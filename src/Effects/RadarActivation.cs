/*
 * On enable, switches the radar rings on one at a time, 0.2 s apart. For each ring it shows its
 * line, refreshes its line group, flashes it and plays the matching activation sound. Disabling
 * hides every ring line again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Effects
{
    [RequireComponent(typeof(AudioSource))]
    public class RadarActivation : MonoBehaviour
    {
        [SerializeField] private GameObject[] rings;
        /// <summary>
        /// Indexed in step with rings, so it needs at least as many clips as there are rings.
        /// </summary>
        [SerializeField] private AudioClip[] activationSounds;

        private AudioSource audio;

        public void Awake()
        {
            audio = GetComponent<AudioSource>();
        }

        public void OnEnable()
        {
            StartCoroutine(EnableRings());
        }

        private IEnumerator EnableRings()
        {
            // One WaitForSeconds is reused for every step. The wait comes before each ring, so
            // even the first ring appears 0.2 s after enable.
            var wait = new WaitForSeconds(0.2f);
            for (int i = 0; i < rings.Length; ++i)
            {
                yield return wait;

                rings[i].GetComponent<LineRenderer>().enabled = true;
                rings[i].GetComponent<Rendering.LineGroup>().Refresh();

                rings[i].GetComponent<Rendering.Flasher>().Flash();

                audio.clip = activationSounds[i];
                // The single source is restarted for each ring, so each new sound replaces the
                // previous one.
                audio.Play();
            }
        }

        public void OnDisable()
        {
            foreach (GameObject ring in rings)
            {
                ring.GetComponent<LineRenderer>().enabled = false;
            }
        }
    }
}
