// Stand-in for UnityEngine.Time: scaled frame time, fixed step and time scale, advanced by EngineHost.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static float _timeScale = 1f;

        /// <summary>Scaled time of the current frame (inside FixedUpdate: the fixed step).</summary>
        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; } = 0.02f;

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            _timeScale = 1f;
        }
    }
}
