// Stand-in for UnityEngine.Debug: log lines go to Console.Error and to EngineHost.Logs.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }

        internal static void Write(string kind, object message)
        {
            string line = kind + ": " + (message == null ? "Null" : message.ToString());
            EngineHost.Logs.Add(line);
            if (EngineHost.LogToConsole) Console.Error.WriteLine(line);
        }
    }
}
