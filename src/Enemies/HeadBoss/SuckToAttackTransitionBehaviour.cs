/*
 * Moves the head boss from sucking back toward attacking. It closes the mouth over 1 s, opens the
 * eyes over 2 s and hides the eye objects. After 2 s it enables PoweringUpBehaviour, which shows
 * the eyes again, and disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Anim;

namespace Assets.Scripts.Enemies.HeadBoss
{
    [RequireComponent(typeof(PoweringUpBehaviour))]
    public class SuckToAttackTransitionBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject[] eyes;

        private LineAnimation mouthAnim;
        private LineAnimation eyeAnim;

        public void OnEnable()
        {
            // Component order decides the roles: the first LineAnimation is the mouth and the
            // second is the eyes.
            LineAnimation[] animators = GetComponents<LineAnimation>();
            mouthAnim = animators[0];
            eyeAnim = animators[1];

            StartCoroutine(TransitionRoutine());
        }

        private IEnumerator TransitionRoutine()
        {
            mouthAnim.TransitionToState("Mouth Closed", 1f);
            eyeAnim.TransitionToState("Eyes Open", 2f);
            foreach (GameObject eye in eyes)
            {
                eye.SetActive(false);
            }            

            // The wait matches the longer 2 s eye transition, so the next phase starts once the
            // face has settled.
            yield return new WaitForSeconds(2f);

            GetComponent<PoweringUpBehaviour>().enabled = true;
            this.enabled = false;
        }
    }
}
