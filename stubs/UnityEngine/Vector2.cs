// Stand-in for UnityEngine.Vector2: a two-component float vector (mutable struct).
using System;

namespace UnityEngine
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y); } }

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                if (m > 0.00001f) return new Vector2(x / m, y / m);
                return zero;
            }
        }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

        /// <summary>
        /// Exact comparison; this stub has no == operator, where Unity's compares approximately.
        /// </summary>
        public bool Equals(Vector2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }
    }
}
