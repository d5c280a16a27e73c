// Stand-in for UnityEngine.ParticleSystem and UnityEngine.Gizmos: play state only; gizmos draw nothing.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Stop() { }
    }

    public static class Gizmos
    {
        public static Color color { set { } }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
