// Stand-in for the engine's player loop: Awake/OnEnable/Start/Update/OnDisable calls, deferred destroys and frame phases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds and calls message methods (Awake, Update, OnCollisionEnter, ...) by name.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most-derived declaration (public or private) with that name and parameter count.</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            cache[key] = found;
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name, 0) != null; }

        internal static void Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            if (m == null) return;
            Invoke(mb, m, null);
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object argument)
        {
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Lifecycle.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    internal static class Lifecycle
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<AudioSource> audioSources = new List<AudioSource>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();

        /// <summary>Frame number (incremented at the start of each frame step) and scaled time in double precision.</summary>
        internal static int frame;
        internal static double time;

        internal static void LogException(Exception e)
        {
            EngineHost.Exceptions.Add(e);
            string[] stack = (e.StackTrace ?? "").Split('\n');
            // Only the exception's type, message and first three stack-trace lines are written,
            // while Unity logs the whole stack trace.
            string where = string.Join("\n", stack, 0, Math.Min(3, stack.Length));
            Debug.Write("Exception", e.GetType().Name + ": " + e.Message + "\n" + where);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            else if (c is Camera) cameras.Add((Camera)c);
            else if (c is AudioSource) audioSources.Add((AudioSource)c);
        }

        // ---- activation ----

        /// <summary>The object just became active in the hierarchy: Awake/OnEnable for it and its active descendants.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (!c.IsAlive || !c.gameObject.activeInHierarchy) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
                if (!mb.IsAlive || !mb.gameObject.activeInHierarchy) return;
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.enabledState) EnableBehaviour(b);
        }

        internal static void EnableBehaviour(Behaviour b)
        {
            if (b.enabledState) return;
            b.enabledState = true;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null)
            {
                b.EngineEnable();
                return;
            }
            if (!mb.started && !mb.startPending)
            {
                mb.startPending = true;
                pendingStarts.Add(mb);
            }
            Messages.Send(mb, "OnEnable");
        }

        internal static void DisableBehaviour(Behaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null) b.EngineDisable();
            else Messages.Send(mb, "OnDisable");
        }

        /// <summary>The object just became inactive in the hierarchy: OnDisable and coroutine stops for it and its descendants.</summary>
        internal static void Deactivate(GameObject go) { Deactivate(go, false); }

        private static void Deactivate(GameObject go, bool destroying)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!destroying && go.activeInHierarchy) return; // switched back on by a callback
                Behaviour b = c as Behaviour;
                if (b != null && b.IsAlive) DisableBehaviour(b);
            }
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject, destroying);
        }

        // ---- starts and updates ----

        internal static void RunPendingStarts()
        {
            for (int pass = 0; pass < 100 && pendingStarts.Count > 0; pass++)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startPending = false;
                    if (mb.started || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    // The value Start returns is dropped, so a Start declared as IEnumerator only
                    // creates its enumerator and its body never runs, whereas Unity runs such a
                    // Start as a coroutine.
                    Messages.Send(mb, "Start");
                }
            }
        }

        /// <summary>Calls a message on every started, active and enabled behaviour that declares it.</summary>
        internal static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && Messages.Has(mb, message)) Messages.Send(mb, message);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(0f, delay)));
        }

        /// <summary>End of frame: destroys what is due.</summary>
        internal static void RunDestroys()
        {
            List<Object> due = new List<Object>();
            pendingDestroys.RemoveAll(p =>
            {
                if (time + 1e-6 < p.Value) return false;
                due.Add(p.Key);
                return true;
            });
            foreach (Object obj in due) DestroyNow(obj);
            behaviours.RemoveAll(b => !b.IsAlive);
            cameras.RemoveAll(c => !c.IsAlive);
            audioSources.RemoveAll(a => !a.IsAlive);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj.IsAlive) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go, true);
                if (go.destroyed) return;
                foreach (GameObject g in go.Hierarchy())
                    foreach (Component k in g.components.ToArray()) SendOnDestroy(k);
                Transform parent = go.transform.parentTransform;
                if (parent != null) parent.children.Remove(go.transform);
                else if (go.scene != null) go.scene.roots.Remove(go);
                go.transform.parentTransform = null;
                MarkDestroyed(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy a Transform; destroy its GameObject instead");
                    return;
                }
                Behaviour b = c as Behaviour;
                if (b != null) DisableBehaviour(b);
                if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
                SendOnDestroy(c);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            obj.destroyed = true;
        }

        /// <summary>OnDestroy, for behaviours that were ever active (awoken).</summary>
        private static void SendOnDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken) Messages.Send(mb, "OnDestroy");
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (GameObject g in go.Hierarchy())
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
                }
            }
        }

        /// <summary>Destroys an object and everything under it at once, without callbacks.</summary>
        internal static void DestroySilently(GameObject go) { MarkDestroyed(go); }

        internal static void Clear()
        {
            behaviours.Clear();
            cameras.Clear();
            audioSources.Clear();
            pendingStarts.Clear();
            pendingDestroys.Clear();
            Coroutines.Clear();
            frame = 0;
            time = 0;
        }
    }
}
