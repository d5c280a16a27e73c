/*
 * Each enable plays the next explosion clip in turn. A static index shared by every instance makes
 * successive targets rotate through the clips.
 */
using UnityEngine;

namespace Assets.Scripts.Audio
{
    public class WarpTargetAudioCycler : MonoBehaviour
    {
        public static int SOUND_INDEX = 0;
        
        [SerializeField]
        private AudioClip[] explosionSounds;
        private AudioSource audio;

        public void Awake()
        {
            audio = GetComponent<AudioSource>();
        }

        public void OnEnable()
        {
            if(explosionSounds.Length == 0)
                return;
            
            // The wrap happens before the read, so an instance with a shorter array still gets a
            // valid index: index 3 with 3 clips plays clip 0.
            if(SOUND_INDEX >= explosionSounds.Length)
                SOUND_INDEX = 0;
            
            audio.clip = explosionSounds[SOUND_INDEX++];
            audio.Play();
        }
    }
}
