// Stand-in for UnityEngine.MonoBehaviour: the base of scripts; message methods are found by name and coroutines run per frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startPending;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now, then once per frame as its yields allow.
        /// Returns null (and logs an error) when the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (!IsAlive || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        /// <summary>Stops the coroutine started with this same IEnumerator instance.</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.root, routine)) Coroutines.Finish(co);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            if (ReferenceEquals(routine.owner, this)) Coroutines.Finish(routine);
        }
    }

    /// <summary>A running coroutine's handle (a plain class, not an engine Object).</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingFor;
        internal double resumeAt;
        internal int yieldFrame;

        internal Coroutine() { }
    }

    /// <summary>Suspends a coroutine for the given scaled time, counted from each yield.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Runs coroutines: the first step inside StartCoroutine, the rest in the frame loop.</summary>
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            owner.coroutines.Add(co);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Finish(Coroutine co)
        {
            if (co.done) return;
            co.done = true;
            co.owner.coroutines.Remove(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in owner.coroutines.ToArray()) Finish(co);
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Lifecycle.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return; // stopped (e.g. its object deactivated) during this step
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    co.stack.Push((IEnumerator)yielded);
                    continue;
                }
                co.waitingFor = yielded;
                co.yieldFrame = Lifecycle.frame;
                WaitForSeconds wait = yielded as WaitForSeconds;
                if (wait != null) co.resumeAt = Lifecycle.time + wait.seconds;
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (co.yieldFrame >= Lifecycle.frame) return false;
            object w = co.waitingFor;
            if (w is WaitForSeconds) return Lifecycle.time + 1e-6 >= co.resumeAt;
            return true;
        }

        /// <summary>The frame loop's coroutine phase: resumes every coroutine whose wait is over.</summary>
        internal static void ResumeAll()
        {
            Coroutine[] snapshot = running.ToArray();
            foreach (Coroutine co in snapshot)
            {
                if (co.done) continue;
                if (!co.owner.IsAlive || !co.owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                if (Ready(co)) Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Clear() { running.Clear(); }
    }
}
