// Stand-in for UnityEngine.Object: the base of engine objects; destroyed objects compare equal to null.
using System;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] private string _name = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>True while the object exists (not destroyed; for a component, its GameObject too).</summary>
        internal virtual bool IsAlive { get { return !destroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || !a.IsAlive;
            bool bNull = ReferenceEquals(b, null) || !b.IsAlive;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.IsAlive; }

        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>Destroys the object at the end of the first frame after t seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            Lifecycle.QueueDestroy(obj, t);
        }

        /// <summary>Moves a root GameObject (or a component's root object) into the kept scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects: " + go.name);
                return;
            }
            Scenes.MoveRoot(go, Scenes.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }
    }
}
