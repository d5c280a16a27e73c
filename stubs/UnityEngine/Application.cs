// Stand-in for UnityEngine.Application: the version string and a recorded quit request.
namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Set by the host (EngineHost.ApplicationVersion); "1.0" by default.</summary>
        public static string version { get; internal set; } = "1.0";

        /// <summary>Records the request (EngineHost.QuitRequested); nothing stops.</summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
    }
}
