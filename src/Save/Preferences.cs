/*
 * Reads and writes the player's settings through PlayerPrefs: sound and music volume, screen
 * resolution, full-screen mode, bloom, and the VR, left-hand and solid-mode flags. Each getter
 * supplies its own default when the key is absent. Flags are stored as 1 or 0, and the full-screen
 * mode is stored as an index into fullScreenValues. Volumes are stored as plain integers and
 * converted to mixer decibels by ToMixerVolume. SetSolidMode saves the value first and then raises
 * OnGraphicsModeChange, so listeners reading GetSolidMode see the new setting.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Save
{
    public class Preferences
    {
        private static readonly string SFX_VOLUME = "sfxVolume";
        private static readonly int SFX_VOLUME_DEFAULT = 5;

        private static readonly string MUSIC_VOLUME = "musicVolume";
        private static readonly int MUSIC_VOLUME_DEFAULT = 5;

        private static readonly int BLOOM_DEFAULT = 5;

        private static readonly string HORIZ_RES = "horizontalResolution";
        private static readonly string VERT_RES = "verticalResolution";
        private static readonly string REFRESH = "refreshRate";
        private static readonly string FULL_SCREEN = "fullScreen";
        private static readonly string BLOOM = "bloom";
        private static readonly string VR_PREFERRED = "vrPreferred";
        private static readonly string SOLID_MODE = "solidMode";
        private static readonly string LEFT_HAND_PREFERRED = "leftHandPreferred";

        /// <summary>
        /// The saved full-screen value is a position in this array, so reordering it changes what
        /// existing saves mean. The getter's default of 1 maps to FullScreenWindow.
        /// </summary>
        private static readonly FullScreenMode[] fullScreenValues =
            { FullScreenMode.Windowed, FullScreenMode.FullScreenWindow, FullScreenMode.ExclusiveFullScreen };

        public static int GetSfxVolume()
        {
            return PlayerPrefs.GetInt(SFX_VOLUME, SFX_VOLUME_DEFAULT);
        }

        public static void SetSfxVolume(int value)
        {
            PlayerPrefs.SetInt(SFX_VOLUME, value);
        }

        public static int GetMusicVolume()
        {
            return PlayerPrefs.GetInt(MUSIC_VOLUME, MUSIC_VOLUME_DEFAULT);
        }

        public static void SetMusicVolume(int value)
        {
            PlayerPrefs.SetInt(MUSIC_VOLUME, value);
        }
        
        public static float GetSfxMixerVolume() {
            return ToMixerVolume(GetSfxVolume());
        }

        public static float GetMusicMixerVolume() {
            return ToMixerVolume(GetMusicVolume());
        }

        /// <summary>
        /// Maps a volume where 10 means full level to decibels: 20·log10(vol/10). A vol of 10 gives
        /// 0 dB, 5 gives about −6.02 dB and 1 gives −20 dB. Zero or negative values, where the log
        /// is undefined, give −80 dB, and values above 10 give positive gain.
        /// </summary>
        public static float ToMixerVolume(int vol) {
            float volume;
            if (vol > 0)
            {
                volume = (Mathf.Log10(vol / 10f) * 20);
            }
            else
            {
                volume = -80;
            }
            return volume;
        }

        public static void SetResolution(Resolution res)
        {
            PlayerPrefs.SetInt(HORIZ_RES, res.width);
            PlayerPrefs.SetInt(VERT_RES, res.height);
            PlayerPrefs.SetInt(REFRESH, res.refreshRate);
        }

        /// <summary>
        /// With no saved resolution, width, height and refresh rate all come back as 0.
        /// </summary>
        public static Resolution GetResolution()
        {
            Resolution res = new Resolution();
            res.width = PlayerPrefs.GetInt(HORIZ_RES, 0);
            res.height = PlayerPrefs.GetInt(VERT_RES, 0);
            res.refreshRate = PlayerPrefs.GetInt(REFRESH, 0);
            return res;
        }

        public static FullScreenMode GetFullScreen()
        {
            // The stored int indexes the array directly, so it must be 0, 1 or 2.
            int fullScreenInt = PlayerPrefs.GetInt(FULL_SCREEN, 1);
            return fullScreenValues[fullScreenInt];
        }

        public static void SetFullScreen(FullScreenMode fullScreen)
        {
            // A mode not in fullScreenValues, such as MaximizedWindow, is saved as index 0 and
            // reads back as Windowed.
            int fullScreenInt = 0;
            for (int i = 0; i < fullScreenValues.Length; i++)
            {
                if (fullScreenValues[i] == fullScreen)
                {
                    fullScreenInt = i;
                    break;
                }
            }
            PlayerPrefs.SetInt(FULL_SCREEN, fullScreenInt);
        }

        public static int GetBloom()
        {
            return PlayerPrefs.GetInt(BLOOM, BLOOM_DEFAULT);
        }

        public static void SetBloom(int value)
        {
            PlayerPrefs.SetInt(BLOOM, value);
        }

        public static bool GetVRPreferred() {
            // VR defaults to on, while left-hand and solid mode below default to off; any stored
            // value other than 1 reads as false.
            return PlayerPrefs.GetInt(VR_PREFERRED, 1) == 1;
        }

        public static void SetVRPreferred(bool preferred)
        {
            PlayerPrefs.SetInt(VR_PREFERRED, preferred ? 1 : 0);
        }

        public static bool GetLeftHandPreferred() {
            return PlayerPrefs.GetInt(LEFT_HAND_PREFERRED, 0) == 1;
        }

        public static void SetLeftHandPreferred(bool preferred) {
            PlayerPrefs.SetInt(LEFT_HAND_PREFERRED, preferred ? 1 : 0);
        }

        public static bool GetSolidMode() {
            return PlayerPrefs.GetInt(SOLID_MODE, 0) == 1;
        }

        public static void SetSolidMode(bool solid) {
            Debug.Log("Setting solid mode to " + solid);
            PlayerPrefs.SetInt(SOLID_MODE, solid ? 1 : 0);
            // The null-conditional skips the call when there are no subscribers.
            OnGraphicsModeChange?.Invoke(solid);
        }

        public static void ToggleSolidMode() {
            // Goes through SetSolidMode so that a toggle also saves the value and raises
            // OnGraphicsModeChange.
            SetSolidMode(!GetSolidMode());
        }

        public static event Action<bool> OnGraphicsModeChange;
    }
}
