// Stand-in for UnityEngine.Rigidbody and ForceMode: a body moved by the plain physics step.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag = 0f;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic = false;

        [NonSerialized] private Vector3 _velocity;
        [NonSerialized] private Vector3 _angularVelocity;

        // Accelerations (linear, and angular in world axes) gathered since the last step.
        [NonSerialized] internal Vector3 pendingAcceleration;
        [NonSerialized] internal Vector3 pendingAngularAcceleration;

        public Rigidbody()
        {
            Physics.Register(this);
        }

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        // In radians per second, world axes.
        public Vector3 angularVelocity
        {
            get { return _angularVelocity; }
            set { _angularVelocity = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
        }

        // Moves the body; the transform is there at once (so by the next physics step and FixedUpdate).
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / SafeMass; break;
            }
        }

        // Torque in world axes; the mass stands in for the inertia.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: pendingAngularAcceleration += torque / SafeMass; break;
            }
        }

        // Torque in the body's local axes.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        private float SafeMass { get { return mass > 0f ? mass : 1e-7f; } }

        internal bool IsLive
        {
            get { return this != null && gameObject.activeInHierarchy; }
        }
    }
}
