// Stand-in for UnityEngine.Input and UnityEngine.KeyCode: keys and buttons pressed by the host for one frame, axes held.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        F1 = 282,     }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> pressedButtons = new HashSet<string>();
        internal static readonly HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();
        internal static readonly HashSet<string> buttonsThisFrame = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>True during the frame in which the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) { return keysThisFrame.Contains(key); }

        /// <summary>True during the frame in which the host pressed the button (e.g. "Fire1").</summary>
        public static bool GetButtonDown(string buttonName) { return buttonsThisFrame.Contains(buttonName); }

        /// <summary>The value the host set for the axis (e.g. "Mouse X"), 0 if never set.</summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>Frame start: the host's presses become this frame's.</summary>
        internal static void BeginFrame()
        {
            keysThisFrame.Clear();
            keysThisFrame.UnionWith(pressedKeys);
            pressedKeys.Clear();
            buttonsThisFrame.Clear();
            buttonsThisFrame.UnionWith(pressedButtons);
            pressedButtons.Clear();
        }

        internal static void EndFrame()
        {
            keysThisFrame.Clear();
            buttonsThisFrame.Clear();
        }

        internal static void Reset()
        {
            pressedKeys.Clear();
            pressedButtons.Clear();
            EndFrame();
            axes.Clear();
        }
    }
}
