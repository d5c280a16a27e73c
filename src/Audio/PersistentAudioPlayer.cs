/*
 * Plays one clip at a followed object's position, then returns its own game object to the pool
 * once playback ends. Awake must fetch the source before Play is called.
 */
using UnityEngine;
using Assets.Scripts.Utility;

namespace Assets.Scripts.Audio
{
    public class PersistentAudioPlayer : MonoBehaviour
    {
        private GameObject trackedObject;
        private AudioSource audio;
        private bool playing; 
	
        public void Awake() {
            audio = GetComponent<AudioSource>();
        }

        public void Update() {
            // Following pauses while the tracked object is inactive, so the sound stays where the
            // object was last seen.
            if(trackedObject != null && trackedObject.activeSelf) {
                transform.position = trackedObject.transform.position;
            }
            if(playing && !audio.isPlaying) {
                playing = false;
                ObjectPool.PoolObject(gameObject);
            }
        }

        public void Play(AudioClip clip, GameObject trackedObject) {
            this.trackedObject = trackedObject;
            audio.clip = clip;
            audio.Play();
            playing = true;
        }
    }
}
