/*
 * Sounds a warning beep while enemy missiles are live. It subscribes to missile creation and
 * removal events only while enabled. A new missile starts the beep outside boss levels, and the
 * beep stops once no live missiles remain.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Audio
{
    public class MissileAlert : MonoBehaviour
    {
        private AudioSource beep {
            get { return GetComponent<AudioSource>(); }
        }

        public void OnEnable()
        {
            EnemyMissile.OnNewMissile += StartWarning;
            EnemyMissile.OnMissileRemoved += MissileRemoved;
        }

        public void OnDisable()
        {
            EnemyMissile.OnNewMissile -= StartWarning;
            EnemyMissile.OnMissileRemoved -= MissileRemoved;
        }

        public void StartWarning() {
            // The isPlaying check keeps each further missile from restarting the beep.
            if(!beep.isPlaying && !GameManager.Instance.IsBossLevel())
                beep.Play();

        }

        public void MissileRemoved() {
            if(beep.isPlaying && EnemyMissile.LiveEnemyMissiles.Count == 0) {
                beep.Stop();
            }
        }
    }
}
