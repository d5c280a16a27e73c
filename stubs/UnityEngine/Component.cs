// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: things attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
            internal set { _gameObject = value; }
        }

        internal override bool IsAlive
        {
            get { return !destroyed && !ReferenceEquals(_gameObject, null) && !_gameObject.destroyed; }
        }

        public Transform transform { get { return _gameObject.transform; } }

        public override string name
        {
            get { return _gameObject.name; }
        }

        /// <summary>
        /// Any string is simply compared here, so a tag that is not defined just gives false,
        /// whereas Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) { return _gameObject.tag == tag; }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>Engine components' own reaction to becoming enabled and active (e.g. play on awake).</summary>
        internal virtual void EngineEnable() { }

        /// <summary>Engine components' own reaction to becoming disabled or inactive.</summary>
        internal virtual void EngineDisable() { }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>OnEnable has run and OnDisable has not run since.</summary>
        [NonSerialized] internal bool enabledState;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!IsAlive || !gameObject.activeInHierarchy) return;
                if (value) Lifecycle.EnableBehaviour(this);
                else Lifecycle.DisableBehaviour(this);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && IsAlive && gameObject.activeInHierarchy; } }
    }
}
