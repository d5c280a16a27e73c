/*
 * Runs the head boss's sucking phase. Each enable counts a cycle and shuts down any active eyes,
 * then opens the mouth and closes the eyes over 2 s before activating the mouth and listening for
 * its destruction. When the mouth is destroyed, cycles 1 and 2 go to
 * SuckToAttackTransitionBehaviour, while cycle 3 and later go to ExplodingBehaviour and award the
 * score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Anim;

namespace Assets.Scripts.Enemies.HeadBoss
{
    [RequireComponent(typeof(AttackingBehaviour), typeof(SuckToAttackTransitionBehaviour))]
    [RequireComponent(typeof(ExplodingBehaviour))]
    public class SuckingBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject[] eyes;
        [SerializeField] private GameObject mouth;
        [SerializeField] private int score;

        private LineAnimation mouthAnim;
        private LineAnimation eyeAnim;

        /// <summary>
        /// LandingBehaviour zeroes this on each new life. It is incremented before use, so the
        /// first sucking phase is cycle 1.
        /// </summary>
        public int cycle;

        public void OnEnable()
        {
            ++cycle;

            LineAnimation[] animators = GetComponents<LineAnimation>();
            mouthAnim = animators[0];
            eyeAnim = animators[1];

            StartCoroutine(SuckingRoutine());
        }

        public void OnDisable()
        {
            // Also unsubscribing here covers the phase being disabled before the mouth dies;
            // removing an absent handler does nothing.
            mouth.GetComponent<HeadBossMouth>().OnOutOfHealth -= OnMouthDestroyed;
        }

        private IEnumerator SuckingRoutine()
        {
            bool hasEye = false;

            foreach (GameObject eye in eyes)
            {
                if (eye.activeSelf)
                {
                    eye.GetComponent<HeadBossEye>().ShutDown(1f);
                    hasEye = true;
                }
            }
            // The one-second wait happens only if some eye was still active and had to be shut
            // down.
            if(hasEye)
            {
                yield return new WaitForSeconds(1f);
            }            

            mouthAnim.TransitionToState("Mouth Open", 2f);
            eyeAnim.TransitionToState("Eyes Closed", 1f);

            yield return new WaitForSeconds(2f);

            mouth.SetActive(true);
            // Subscribed only once the mouth is active, so only a destruction during this phase is
            // heard.
            mouth.GetComponent<HeadBossMouth>().OnOutOfHealth += OnMouthDestroyed;
        }

        private void OnMouthDestroyed()
        {
            //Cleanup
            mouth.GetComponent<HeadBossMouth>().OnOutOfHealth -= OnMouthDestroyed;

            // Cycles 1 and 2 return toward attacking; cycle 3 explodes the boss and pays out the
            // score.
            if (cycle < 3)
            {
                GetComponent<SuckToAttackTransitionBehaviour>().enabled = true;
            }
            else
            {
                GetComponent<ExplodingBehaviour>().enabled = true;
                Player.Instance.Score += score;
            }
            this.enabled = false;
        }
    }
}
