/*
 * Each time it is enabled, unlocks or locks a starting-wave option by checking whether the saved
 * highest completed wave has reached minimumCompletedWave.
 */
using System;
using UnityEngine;
using Assets.Scripts.Save;

namespace Assets.Scripts.UI
{
    public class LockableStartingWaveSelection : MonoBehaviour
    {
        [SerializeField]
        private int minimumCompletedWave;
        [SerializeField]
        private GameObject waveText;
        [SerializeField]
        private GameObject bonusText;
        [SerializeField]
        private GameObject lockedText;

        public void OnEnable()
        {
            // For example, with minimumCompletedWave 4 a best wave of 3 locks the option: its
            // collider and highlighter are turned off and only the locked text shows.
            var unlocked = Progress.GetHighestCompletedWave() >= minimumCompletedWave;
            GetComponent<Collider>().enabled = unlocked;
            GetComponent<Highlighter>().enabled = unlocked;
            waveText.SetActive(unlocked);
            bonusText.SetActive(unlocked);
            lockedText.SetActive(!unlocked);
        }
    }
}
