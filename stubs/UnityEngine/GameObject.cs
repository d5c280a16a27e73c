// Stand-in for UnityEngine.GameObject: an object in a scene with a Transform and ordered components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scenes.SceneData scene;
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, Scenes.TargetScene()) { }

        internal GameObject(string name, Scenes.SceneData inScene)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
            scene = inScene;
            if (inScene != null) inScene.roots.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws when this is set to a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which only accepts layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            bool nowActive = activeInHierarchy;
            if (!wasActive && nowActive) Lifecycle.Activate(this);
            else if (wasActive && !nowActive) Lifecycle.Deactivate(this);
        }

        /// <summary>Sets activeSelf without running any callbacks (used when cloning).</summary>
        internal void SetActiveRaw(bool value) { _activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// RequireComponent attributes on the type are not looked at here, whereas Unity also adds
        /// the components they require.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("Cannot add a component of type " + componentType);
            if (componentType == typeof(Transform)) throw new ArgumentException("A GameObject already has a Transform");
            Component c = CreateComponentRaw(componentType);
            if (activeInHierarchy) Lifecycle.ActivateComponent(c);
            return c;
        }

        /// <summary>Makes and attaches a component without running callbacks (field initializers do run).</summary>
        internal Component CreateComponentRaw(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            Lifecycle.Register(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T && c.IsAlive) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T && c.IsAlive) list.Add((T)(object)c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (Transform child in transform.children.ToArray())
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components)
                if (c is T && c.IsAlive) list.Add((T)(object)c);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        /// <summary>Calls a one-parameter message method (public or private) on every MonoBehaviour of this object.</summary>
        internal void SendMessageToScripts(string methodName, object argument)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.IsAlive) continue;
                MethodInfo m = Messages.Find(mb.GetType(), methodName, 1);
                if (m != null) Messages.Invoke(mb, m, argument);
            }
        }

        /// <summary>This object and all its descendants, parent before children.</summary>
        internal List<GameObject> Hierarchy()
        {
            List<GameObject> list = new List<GameObject>();
            AddHierarchy(list);
            return list;
        }

        private void AddHierarchy(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in transform.children) child.gameObject.AddHierarchy(list);
        }
    }
}
