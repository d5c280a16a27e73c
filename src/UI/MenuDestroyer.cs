/*
 * Blows a menu apart by playing a random explosion sound and triggering the Gibber children. After
 * a delay it deactivates the whole menu. The Gibber list is cached by Refresh, so it reflects the
 * children present at the last Refresh. The running routine is stored in blowUpRoutine so that
 * Cancel can stop that exact coroutine and reactivate the children.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI
{
    [RequireComponent(typeof(AudioSource))]
    public class MenuDestroyer : MonoBehaviour
    {
        [SerializeField]
        private AudioClip[] explosionSounds;

        private AudioSource audio;

        private Gibber[] gibbers;
        private IEnumerator blowUpRoutine;

        public void Awake()
        {
            audio = GetComponent<AudioSource>();
        }

        public void BlowUp(float disableDelay = 1.5f)
        {
            blowUpRoutine = BlowUpCo(disableDelay);
            StartCoroutine(blowUpRoutine);
        }

        public void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            // Passing true also collects gibbers on inactive children.
            gibbers = GetComponentsInChildren<Gibber>(true);
        }

        private IEnumerator BlowUpCo(float disableDelay)
        {

            // If no clips are assigned, the AudioSource plays whatever clip it already holds.
            if (explosionSounds != null && explosionSounds.Length > 0)
            { 
                // Integer Random.Range excludes its upper bound, so any index from 0 to Length - 1
                // can be picked.
                audio.clip = explosionSounds[UnityEngine.Random.Range(0, explosionSounds.Length)];
            }
            audio.Play();

            foreach (var gibber in gibbers)
            {
                if (gibber.isActiveAndEnabled)
                {
                    gibber.Gib();
                }
            }

            // Every gibber object is hidden, including those skipped above, so none of the
            // original pieces stay visible during the delay.
            foreach (var gibber in gibbers)
            {
                gibber.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(disableDelay);

            // The children are reactivated before the menu itself is deactivated, so the menu is
            // whole the next time it is shown.
            foreach (var gibber in gibbers)
            {
                gibber.gameObject.SetActive(true);
            }

            gameObject.SetActive(false);

            blowUpRoutine = null;
        }

        public void Cancel()
        {
            if(blowUpRoutine != null)
            {
                StopCoroutine(blowUpRoutine);
                blowUpRoutine = null;
                // The menu object is deactivated only at the routine's end, so after a cancel,
                // reactivating the children is enough to restore the menu.
                EnableChildren();
            }
        }

        private void EnableChildren()
        {
            foreach (var gibber in gibbers)
            {
                gibber.gameObject.SetActive(true);
            }
        }
    }
}
