// Stand-in for UnityEngine.Screen, UnityEngine.Resolution and UnityEngine.FullScreenMode: display modes set by the host.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    /// <summary>A display mode. Equality is the default field-wise one (refresh rate included).</summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        private static Resolution[] modes;
        private static Resolution current;

        static Screen() { Reset(); }

        /// <summary>The display's modes (a new array each time).</summary>
        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }

        public static Resolution currentResolution { get { return current; } }

        public static FullScreenMode fullScreenMode { get; private set; }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            // The mode changes at once here; Unity applies it when the frame ends, and in windowed
            // mode its currentResolution reports the desktop's.
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            fullScreenMode = fullscreenMode;
        }

        internal static void SetModes(Resolution[] displayModes, Resolution currentMode)
        {
            modes = (Resolution[])displayModes.Clone();
            current = currentMode;
        }

        internal static void Reset()
        {
            modes = new[]
            {
                new Resolution { width = 1280, height = 720, refreshRate = 60 },
                new Resolution { width = 1920, height = 1080, refreshRate = 60 },
                new Resolution { width = 1920, height = 1080, refreshRate = 144 },
            };
            current = modes[modes.Length - 1];
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }
}
