// The engine's own side (not Unity API): resets the world, steps frames, feeds input and sets serialized fields for hosts and tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Unscaled seconds per frame step (default 0.02).</summary>
        public static float FrameTime { get; } = 0.02f;

        /// <summary>Every Debug.Log/LogWarning/LogError line ("Log: ...", "Warning: ...", "Error: ...", "Exception: ...").</summary>
        public static readonly List<string> Logs = new List<string>();

        /// <summary>Exceptions thrown by scripts (and scene callbacks); the engine logs them and carries on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Whether log lines are also written to Console.Error.</summary>
        public static bool LogToConsole { get; set; } = true;

        /// <summary>Set when a script calls Application.Quit().</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Drives XRDevice.isPresent.</summary>
        public static bool HeadsetPresent { get; set; }

        public static string ApplicationVersion
        {
            set { Application.version = value; }
        }

        /// <summary>Number of frames stepped since the last Reset.</summary>
        public static int FrameCount { get { return Lifecycle.frame; } }

        private static double fixedAccumulator;

        /// <summary>
        /// Destroys everything (all scenes, the DontDestroyOnLoad one included, without callbacks), clears
        /// coroutines, time, input, pending scene operations, scene and headset-focus event handlers, logs,
        /// the quit flag, display modes and headset, resets physics, and creates the empty active "Loading"
        /// scene. PlayerPrefs are kept (they are a file).
        /// </summary>
        public static void Reset()
        {
            Scenes.Reset();
            Lifecycle.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            SceneManagement.SceneManager.ClearEvents();
            OVRManager.ClearEvents();
            Physics.ResetWorld();
            fixedAccumulator = 0;
            QuitRequested = false;
            HeadsetPresent = false;
            Application.version = "1.0";
            Logs.Clear();
            Exceptions.Clear();
        }

        /// <summary>
        /// Runs frames. Each: pending scene loads/unloads; time advances by FrameTime * timeScale; one fixed
        /// step per 0.02 s of scaled time (pending Starts, FixedUpdate, physics); pending Starts, Update,
        /// coroutines, LateUpdate; audio advances by FrameTime; deferred destroys; one-frame input cleared.
        /// </summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) StepOne();
        }

        /// <summary>Steps frames of FrameTime until that much unscaled time has passed.</summary>
        public static void RunFor(float seconds)
        {
            double elapsed = 0;
            while (elapsed + 1e-6 < seconds)
            {
                StepOne();
                elapsed += FrameTime;
            }
        }

        private static void StepOne()
        {
            Lifecycle.frame++;
            Input.BeginFrame();
            Scenes.ProcessPending();

            float dt = FrameTime * Time.timeScale;
            Time.deltaTime = dt;
            Lifecycle.time += dt;

            fixedAccumulator += dt;
            float fixedDt = Time.fixedDeltaTime;
            while (fixedDt > 0f && fixedAccumulator + 1e-9 >= fixedDt)
            {
                fixedAccumulator -= fixedDt;
                Time.deltaTime = fixedDt;
                Lifecycle.RunPendingStarts();
                Lifecycle.CallAll("FixedUpdate");
                Physics.Simulate(fixedDt);
            }
            Time.deltaTime = dt;

            Lifecycle.RunPendingStarts();
            Lifecycle.CallAll("Update");
            Coroutines.ResumeAll();
            Lifecycle.CallAll("LateUpdate");

            foreach (AudioSource source in Lifecycle.audioSources.ToArray())
                if (source.IsAlive) source.Advance(FrameTime);

            Lifecycle.RunDestroys();
            Input.EndFrame();
        }

        /// <summary>The key reads as down (GetKeyDown) during the next frame step only.</summary>
        public static void PressKey(KeyCode key) { Input.pressedKeys.Add(key); }

        /// <summary>The button reads as down (GetButtonDown, GetButton) during the next frame step only.</summary>
        public static void PressButton(string buttonName) { Input.pressedButtons.Add(buttonName); }

        /// <summary>The axis holds this value until set again.</summary>
        public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

        /// <summary>Sets an instance field by name (public or private, declared on the type or a base), as the deserializer would.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            FieldInfo f = FindField(target, fieldName);
            if (value != null && !f.FieldType.IsInstanceOfType(value) && value is IConvertible && f.FieldType.IsPrimitive)
                value = Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture);
            f.SetValue(target, value);
        }

        /// <summary>Reads an instance field by name (public or private, declared on the type or a base).</summary>
        public static T GetField<T>(object target, string fieldName)
        {
            return (T)FindField(target, fieldName).GetValue(target);
        }

        private static FieldInfo FindField(object target, string fieldName)
        {
            if (target == null) throw new ArgumentNullException("target");
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(fieldName, flags);
                if (f != null) return f;
            }
            throw new ArgumentException("No field '" + fieldName + "' on " + target.GetType().FullName);
        }

        /// <summary>Sets the display's modes (Screen.resolutions) and the current one.</summary>
        public static void SetDisplayModes(Resolution[] modes, Resolution current) { Screen.SetModes(modes, current); }

        public static void RaiseInputFocusLost() { OVRManager.RaiseInputFocusLost(); }

        public static void RaiseInputFocusAcquired() { OVRManager.RaiseInputFocusAcquired(); }

        /// <summary>Forgets PlayerPrefs in memory and re-reads the file (a restart).</summary>
        public static void ReloadPlayerPrefs() { PlayerPrefs.Reload(); }

        /// <summary>The file PlayerPrefs use ($UNITY_PLAYERPREFS or the default).</summary>
        public static string PlayerPrefsPath { get { return PlayerPrefs.FilePath; } }
    }
}
