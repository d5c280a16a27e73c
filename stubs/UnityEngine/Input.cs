// Stand-in for UnityEngine.Input and UnityEngine.KeyCode: keys and buttons pressed by the host for one frame, axes held.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304,
        Mouse0 = 323, Mouse1, Mouse2,
    }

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

        /// <summary>Held only for the frame of the press.</summary>
        public static bool GetButton(string buttonName) { return buttonsThisFrame.Contains(buttonName); }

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
