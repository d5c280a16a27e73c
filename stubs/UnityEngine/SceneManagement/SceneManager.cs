// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.AsyncOperation: named scenes loaded and unloaded at the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A pending scene load or unload; done at the start of the next frame step.</summary>
    public class AsyncOperation
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scenes.SceneData data;

        internal Scene(Scenes.SceneData data) { this.data = data; }

        public string name { get { return data == null ? null : data.name; } }

        /// <summary>The scene's live root objects, in order.</summary>
        public GameObject[] GetRootGameObjects()
        {
            // An invalid scene gives an empty array here, where Unity throws an ArgumentException
            // for a scene that is not loaded.
            List<GameObject> list = new List<GameObject>();
            if (data != null)
                foreach (GameObject go in data.roots)
                    if (go != null) list.Add(go);
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>Raised when a scene has been loaded (created empty); objects made during the call go into it.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loaded scenes, not counting the DontDestroyOnLoad one.</summary>
        public static int sceneCount { get { return Scenes.loaded.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(Scenes.loaded[index]); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        /// <summary>
        /// Any name is accepted here; Unity logs an error and returns null for a scene that is not
        /// in the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // The returned AsyncOperation has no members in this stub, where Unity's offers
            // isDone, progress and a completed event.
            return Scenes.Enqueue(new Scenes.Op { load = true, name = Scenes.ShortName(sceneName), mode = mode });
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            string name = Scenes.ShortName(sceneName);
            if (Scenes.Find(name) == null && !Scenes.LoadPending(name))
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            return Scenes.Enqueue(new Scenes.Op { load = false, name = name });
        }

        public static Scene GetSceneByName(string name) { return new Scene(Scenes.Find(Scenes.ShortName(name))); }

        public static Scene GetActiveScene() { return new Scene(Scenes.active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded || scene.data == Scenes.DontDestroyScene) return false;
            Scenes.active = scene.data;
            return true;
        }

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode)
        {
            Action<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null) return;
            foreach (Delegate d in handler.GetInvocationList())
            {
                try { ((Action<Scene, LoadSceneMode>)d)(scene, mode); }
                catch (Exception e) { Lifecycle.LogException(e); }
            }
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    /// <summary>The engine's scene bookkeeping: loaded scenes, the kept scene, pending operations.</summary>
    internal static class Scenes
    {
        internal sealed class SceneData
        {
            internal string name;
            internal bool isLoaded = true;
            internal readonly List<GameObject> roots = new List<GameObject>();
        }

        internal sealed class Op
        {
            internal bool load;
            internal string name;
            internal LoadSceneMode mode;
            internal readonly AsyncOperation operation = new AsyncOperation();
        }

        internal static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<Op> pending = new List<Op>();
        private static readonly Stack<SceneData> loading = new Stack<SceneData>();
        internal static SceneData active;
        internal static SceneData DontDestroyScene;

        static Scenes() { Reset(); }

        /// <summary>"Scenes/Master" names the scene "Master".</summary>
        internal static string ShortName(string path)
        {
            if (path == null) return null;
            int slash = path.LastIndexOf('/');
            string name = slash >= 0 ? path.Substring(slash + 1) : path;
            return name.EndsWith(".unity") ? name.Substring(0, name.Length - 6) : name;
        }

        internal static SceneData Find(string name)
        {
            foreach (SceneData s in loaded)
                if (s.name == name) return s;
            return null;
        }

        internal static bool LoadPending(string name)
        {
            foreach (Op op in pending)
                if (op.load && op.name == name) return true;
            return false;
        }

        /// <summary>Where new objects go: the scene being loaded (inside sceneLoaded), else the active scene.</summary>
        internal static SceneData TargetScene() { return loading.Count > 0 ? loading.Peek() : active; }

        internal static AsyncOperation Enqueue(Op op)
        {
            pending.Add(op);
            return op.operation;
        }

        internal static void SetSceneOfHierarchy(GameObject go, SceneData scene)
        {
            foreach (GameObject g in go.Hierarchy()) g.scene = scene;
        }

        internal static void MoveRoot(GameObject go, SceneData scene)
        {
            if (go.scene == scene) return;
            if (go.scene != null) go.scene.roots.Remove(go);
            SetSceneOfHierarchy(go, scene);
            scene.roots.Add(go);
        }

        /// <summary>Frame start: completes the operations requested so far, in request order.</summary>
        internal static void ProcessPending()
        {
            Op[] ops = pending.ToArray();
            pending.Clear();
            foreach (Op op in ops)
            {
                if (op.load) CompleteLoad(op);
                else CompleteUnload(op);
            }
        }

        private static void CompleteLoad(Op op)
        {
            if (op.mode == LoadSceneMode.Single)
                foreach (SceneData s in loaded.ToArray()) Unload(s);
            SceneData scene = new SceneData { name = op.name };
            loaded.Add(scene);
            if (op.mode == LoadSceneMode.Single || active == null) active = scene;
            loading.Push(scene);
            try { SceneManager.RaiseLoaded(new Scene(scene), op.mode); }
            finally { loading.Pop(); }
        }

        private static void CompleteUnload(Op op)
        {
            SceneData scene = Find(op.name);
            if (scene == null) return;
            if (loaded.Count == 1)
            {
                Debug.LogWarning("Unloading the last loaded scene is not supported: " + op.name);
                return;
            }
            Unload(scene);
        }

        private static void Unload(SceneData scene)
        {
            // Callbacks may make new objects in this scene while it goes; those go too.
            for (int pass = 0; pass < 10 && scene.roots.Count > 0; pass++)
                foreach (GameObject go in scene.roots.ToArray()) Lifecycle.DestroyNow(go);
            foreach (GameObject go in scene.roots.ToArray()) Lifecycle.DestroySilently(go);
            scene.roots.Clear();
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (active == scene) active = loaded.Count > 0 ? loaded[0] : null;
        }

        /// <summary>Drops every scene and object without callbacks and starts over with an empty "Loading" scene.</summary>
        internal static void Reset()
        {
            foreach (SceneData s in loaded)
                foreach (GameObject go in s.roots.ToArray()) Lifecycle.DestroySilently(go);
            if (DontDestroyScene != null)
                foreach (GameObject go in DontDestroyScene.roots.ToArray()) Lifecycle.DestroySilently(go);
            loaded.Clear();
            pending.Clear();
            loading.Clear();
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            active = new SceneData { name = "Loading" };
            loaded.Add(active);
        }
    }
}
