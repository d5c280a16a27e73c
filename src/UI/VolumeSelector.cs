/*
 * Steps a sound-effects or music volume from 0 to 10 with wrap-around and sends each step straight
 * to the audio mixer, so the change is heard at once. The type field chooses both which saved
 * preference is read and written and which exposed mixer parameter is set. Apply saves the level
 * and makes it the new baseline; cancel pushes that baseline back to the mixer. Handlers are wired
 * once in Start, and OnEnable reloads the saved level each time.
 */
using UnityEngine;
using UnityEngine.Audio;
using Assets.Scripts.Save;

namespace Assets.Scripts.UI
{
    public class VolumeSelector : MonoBehaviour
    {

        public enum MixerType
        {
            SFX,
            MUSIC
        }

        [SerializeField]
        private DynamicText volumeLabel;
        [SerializeField]
        private Selectable downArrow;
        [SerializeField]
        private Selectable upArrow;
        [SerializeField]
        private Selectable applyOption;
        [SerializeField]
        private Selectable cancelOption;
        [SerializeField]
        private AudioMixer mixer;
        [SerializeField]
        private MixerType type;

        private int currentVolume;
        /// <summary>
        /// The level cancel returns to: the saved value on enable, or the last applied level after
        /// that.
        /// </summary>
        private int originalVolume;

        // Use this for initialization
        void Start()
        {
            upArrow.OnSelection += OnUp;
            downArrow.OnSelection += OnDown;
            applyOption.OnSelection += OnApply;
            cancelOption.OnSelection += OnCancel;
        }

        public void OnEnable()
        {
            if (type == MixerType.SFX)
                originalVolume = Preferences.GetSfxVolume();
            else
                originalVolume = Preferences.GetMusicVolume();


            currentVolume = originalVolume;
            SetVolumeText();
        }

        void SetVolumeText()
        {
            volumeLabel.SetText(currentVolume.ToString());
        }

        private void OnUp(GameObject obj)
        {
            currentVolume++;
            // Stepping up from 10 wraps to 0, and stepping down from 0 wraps to 10 in OnDown.
            if (currentVolume == 11)
            {
                currentVolume = 0;
            }

            SetVolumeText();
            SetVolume(currentVolume);
        }

        private void OnDown(GameObject obj)
        {
            currentVolume--;
            if (currentVolume < 0)
            {
                currentVolume = 10;
            }

            SetVolumeText();
            SetVolume(currentVolume);
        }

        private void OnApply(GameObject obj)
        {
            if (type == MixerType.SFX)
                Preferences.SetSfxVolume(currentVolume);
            else
                Preferences.SetMusicVolume(currentVolume);
            // A later cancel keeps the applied value.
            originalVolume = currentVolume;
        }

        private void OnCancel(GameObject obj)
        {
            SetVolume(originalVolume);
        }

        private void SetVolume(int newVol)
        {
            // These names must match parameters exposed on the assigned AudioMixer.
            string typeStr = type == MixerType.SFX ? "SfxVol" : "MusicVol";

            // SetFloat returns false and leaves the mixer unchanged if the named parameter is not
            // exposed.
            mixer.SetFloat(typeStr, Preferences.ToMixerVolume(newVol));
        }
    }
}
