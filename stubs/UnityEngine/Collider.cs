// Stand-in for UnityEngine.Collider, BoxCollider and MeshCollider: plain world-axis-aligned boxes.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Registration order, used to key contact pairs.
        [NonSerialized] internal readonly int physicsId;

        internal Collider()
        {
            physicsId = Physics.Register(this);
        }

        // The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                if (ReferenceEquals(gameObject, null)) return null;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // Centre and size of the box in the object's local space (before scale).
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }

        // The box in world space: centre placed by the transform, size scaled by lossyScale, axis-aligned.
        internal Physics.Box WorldBox()
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 c = t.position + t.rotation * Vector3.Scale(LocalCenter, scale);
            Vector3 s = Vector3.Scale(LocalSize, scale);
            Vector3 half = new Vector3(Math.Abs(s.x) * 0.5f, Math.Abs(s.y) * 0.5f, Math.Abs(s.z) * 0.5f);
            return new Physics.Box(c - half, c + half);
        }

        // Enabled, not destroyed, on an active object.
        internal bool IsLive
        {
            get { return this != null && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    // Treated as a box, like BoxCollider.
    public class MeshCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }
}
