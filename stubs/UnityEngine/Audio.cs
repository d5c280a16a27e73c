// Stand-in for UnityEngine.AudioSource and UnityEngine.AudioClip: playback state and time advance with unscaled frame time; no sound.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        public float length { get; private set; }

        /// <summary>A clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f,
            };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        /// <summary>
        /// Any value is stored here, unlike Unity, which clamps volume to the range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        [NonSerialized] private bool playing;
        [NonSerialized] private bool paused;
        [NonSerialized] private float playTime;

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get { return playTime; }
            set { playTime = value; }
        }

        /// <summary>Playing, not paused, and (unless looping) the clip has not ended.</summary>
        public bool isPlaying
        {
            get { return playing && !paused && clip != null; }
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playTime = 0f;
            paused = false;
            playing = clip != null;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            playTime = 0f;
        }

        public void Pause() { paused = true; }

        public void UnPause() { paused = false; }

        internal override void EngineEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        internal override void EngineDisable() { Stop(); }

        /// <summary>Frame loop: real time passes for the sound (time scale ignored).</summary>
        internal void Advance(float dt)
        {
            if (paused || !playing) return;
            if (clip == null) { playing = false; return; }
            // Pitch is ignored here: time advances by dt alone, whereas in Unity a pitch of 2
            // plays the clip twice as fast.
            playTime += dt;
            if (playTime >= clip.length)
            {
                if (loop && clip.length > 0f) playTime %= clip.length;
                else { playing = false; playTime = 0f; }
            }
        }
    }
}
