// Stand-in for UnityEngine.Vector3: a three-component float vector (mutable struct).
using System;

namespace UnityEngine
{
    public struct Vector3 : IEquatable<Vector3>
    {
        internal const float kEpsilon = 0.00001f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return x;
                    case 1: return y;
                    case 2: return z;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector3 index!");
                }
            }
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }

        public float magnitude { get { return (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z); } }

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                if (m > kEpsilon) return this / m;
                return zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        // Approximate, as in the engine: equal when the squared difference is below 1e-10.
        public static bool operator ==(Vector3 lhs, Vector3 rhs)
        {
            float dx = lhs.x - rhs.x;
            float dy = lhs.y - rhs.y;
            float dz = lhs.z - rhs.z;
            return dx * dx + dy * dy + dz * dz < kEpsilon * kEpsilon;
        }

        public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

        // Exact, component by component.
        public override bool Equals(object other)
        {
            if (!(other is Vector3)) return false;
            return Equals((Vector3)other);
        }

        public bool Equals(Vector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            if (t >= 1f) return b;
            if (t <= 0f) return a;
            return new Vector3(
                (float)(a.x + ((double)b.x - a.x) * t),
                (float)(a.y + ((double)b.y - a.y) * t),
                (float)(a.z + ((double)b.z - a.z) * t));
        }

        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(
                (float)(a.x + ((double)b.x - a.x) * t),
                (float)(a.y + ((double)b.y - a.y) * t),
                (float)(a.z + ((double)b.z - a.z) * t));
        }

        // Spherical interpolation about the origin: the direction turns by angle, the length changes linearly.
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            if (t >= 1f) return b;
            if (t <= 0f) return a;
            double ma = a.magnitude;
            double mb = b.magnitude;
            if (ma < kEpsilon || mb < kEpsilon) return LerpUnclamped(a, b, t);
            double omega = AngleBetween(a, b);
            return Turn(a, b, omega, omega * t, ma + (mb - ma) * t);
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            double dist = d.magnitude;
            if (dist <= maxDistanceDelta || dist == 0) return target;
            return current + d * (float)(maxDistanceDelta / dist);
        }

        // Turns current towards target by at most maxRadiansDelta and changes its length by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            double mc = current.magnitude;
            double mt = target.magnitude;
            double newLen;
            if (mt > mc) newLen = Math.Min(mt, mc + maxMagnitudeDelta);
            else newLen = Math.Max(mt, mc - maxMagnitudeDelta);
            if (mc < kEpsilon || mt < kEpsilon)
                return MoveTowards(current, target, maxMagnitudeDelta);
            double omega = AngleBetween(current, target);
            // A negative delta does not turn away.
            double ang = Math.Max(0, Math.Min(omega, (double)maxRadiansDelta));
            // Unity turns away from the target for a negative maxRadiansDelta until the two are
            // opposite; here the turn is held at zero.
            return Turn(current, target, omega, ang, newLen);
        }

        // The angle in radians between the directions of two non-zero vectors.
        static double AngleBetween(Vector3 a, Vector3 b)
        {
            double dot = ((double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z) / (a.magnitude * (double)b.magnitude);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot)));
        }

        // The direction of a turned by ang radians towards the direction of b (omega apart), given the length len.
        static Vector3 Turn(Vector3 a, Vector3 b, double omega, double ang, double len)
        {
            double ma = a.magnitude, mb = b.magnitude;
            double ax = a.x / ma, ay = a.y / ma, az = a.z / ma;
            double bx = b.x / mb, by = b.y / mb, bz = b.z / mb;
            double dx, dy, dz;
            if (omega < 1e-9 || ang >= omega)
            {
                double t = omega < 1e-9 ? 1.0 : ang / omega;
                dx = ax + (bx - ax) * t; dy = ay + (by - ay) * t; dz = az + (bz - az) * t;
            }
            else
            {
                // Axis of rotation: the part of b orthogonal to a; for opposite vectors any perpendicular one.
                double px, py, pz;
                if (Math.PI - omega < 1e-6)
                {
                    Vector3 perp = AnyPerpendicular(new Vector3((float)ax, (float)ay, (float)az));
                    px = perp.x; py = perp.y; pz = perp.z;
                }
                else
                {
                    double dot = Math.Cos(omega);
                    px = bx - ax * dot; py = by - ay * dot; pz = bz - az * dot;
                    double pm = Math.Sqrt(px * px + py * py + pz * pz);
                    px /= pm; py /= pm; pz /= pm;
                }
                double c = Math.Cos(ang), s = Math.Sin(ang);
                dx = ax * c + px * s; dy = ay * c + py * s; dz = az * c + pz * s;
            }
            double dm = Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (dm > 0) { dx /= dm; dy /= dm; dz /= dm; }
            return new Vector3((float)(dx * len), (float)(dy * len), (float)(dz * len));
        }

        internal static Vector3 AnyPerpendicular(Vector3 v)
        {
            Vector3 other = Math.Abs(v.x) < 0.9f ? right : up;
            return Cross(v, other).normalized;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static float Dot(Vector3 lhs, Vector3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(
                lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.x * rhs.y - lhs.y * rhs.x);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        // Unsigned angle in degrees between two vectors.
        public static float Angle(Vector3 from, Vector3 to)
        {
            double denom = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denom < 1e-15) return 0f;
            double dot = Dot(from, to) / denom;
            if (dot > 1.0) dot = 1.0;
            if (dot < -1.0) dot = -1.0;
            return (float)(Math.Acos(dot) * 180.0 / Math.PI);
        }
    }
}
