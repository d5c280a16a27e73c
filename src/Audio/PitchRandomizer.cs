/*
 * Each time the object is enabled, plays its AudioSource at a random pitch between minPitch and
 * maxPitch. With both left at 1.0, the pitch is 1.0.
 */
using UnityEngine;

namespace Assets.Scripts.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class PitchRandomizer : MonoBehaviour
    {
        [SerializeField, Range(-3.0f, 3.0f)]
        private float minPitch = 1.0f;
        [SerializeField, Range(-3.0f, 3.0f)]
        private float maxPitch = 1.0f;

        public void OnEnable()
        {
            AudioSource source = GetComponent<AudioSource>();
            source.pitch = UnityEngine.Random.Range(minPitch, maxPitch);
            source.Play();
        }
    }
}
