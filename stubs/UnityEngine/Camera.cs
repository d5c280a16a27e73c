// Stand-in for UnityEngine.Camera: a perspective camera; Camera.main is the first enabled one tagged "MainCamera".
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; } = 60f;
        public float aspect { get; } = 16f / 9f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Lifecycle.cameras)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>Viewport coordinates: x, y in 0..1 from the bottom left; z the distance in front along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            double tanHalf = Math.Tan(fieldOfView * Math.PI / 360.0);
            double ndcY = local.y / (local.z * tanHalf);
            double ndcX = local.x / (local.z * tanHalf * aspect);
            return new Vector3((float)((ndcX + 1.0) * 0.5), (float)((ndcY + 1.0) * 0.5), local.z);
        }
    }
}
