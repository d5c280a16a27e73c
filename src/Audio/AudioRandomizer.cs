/*
 * Each time the object is enabled, plays one clip picked at random from the list through the
 * attached AudioSource.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioRandomizer : MonoBehaviour
    {
        [SerializeField] private AudioClip[] clips;

        public void OnEnable()
        {
            AudioSource source = GetComponent<AudioSource>();
            // The int overload of Random.Range excludes its upper bound, so the index runs from 0
            // to Length - 1.
            source.clip = clips[Random.Range(0, clips.Length)];
            source.Play();
        }
    }
}
