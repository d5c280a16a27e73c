/*
 * Stores the highest completed wave as an unencrypted PlayerPrefs int under one fixed key; the
 * setter overwrites the stored value without comparing it with the old one.
 */
using UnityEngine;

namespace Assets.Scripts.Save
{
    public static class Progress
    {
        private static readonly string HIGHEST_COMPLETED_WAVE = "highestCompletedWave";

        /// <summary>
        /// Zero when no wave has been completed yet.
        /// </summary>
        public static int GetHighestCompletedWave()
        {
            return PlayerPrefs.GetInt(HIGHEST_COMPLETED_WAVE, 0);
        }

        public static void SetHighestCompletedWave(int wave)
        {
            PlayerPrefs.SetInt(HIGHEST_COMPLETED_WAVE, wave);
        }
    }
}
