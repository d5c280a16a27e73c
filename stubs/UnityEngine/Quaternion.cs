// Stand-in for UnityEngine.Quaternion: a rotation (x, y, z, w), left-handed, Euler order Z then X then Y.
using System;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        internal const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public Quaternion normalized
        {
            get
            {
                double m = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                if (m < 1e-15) return identity;
                return new Quaternion((float)(x / m), (float)(y / m), (float)(z / m), (float)(w / m));
            }
        }

        public Vector3 eulerAngles
        {
            get { return ToEuler(this); }
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // Rotates the vector by the rotation.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
            double x2 = qx * 2, y2 = qy * 2, z2 = qz * 2;
            double xx = qx * x2, yy = qy * y2, zz = qz * z2;
            double xy = qx * y2, xz = qx * z2, yz = qy * z2;
            double wx = qw * x2, wy = qw * y2, wz = qw * z2;
            return new Vector3(
                (float)((1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z),
                (float)((xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z),
                (float)((xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z));
        }

        // Approximate, as in the engine: the same rotation when the dot product is close to 1.
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - kEpsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

        public override bool Equals(object other)
        {
            if (!(other is Quaternion)) return false;
            return Equals((Quaternion)other);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        internal static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double m = axis.magnitude;
            if (m < 1e-15) return identity;
            double half = angle * Math.PI / 360.0;
            double s = Math.Sin(half) / m;
            return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
        }

        // Rotates z degrees about the z axis, then x about the x axis, then y about the y axis.
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qY * qX * qZ
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        private static Vector3 ToEuler(Quaternion q0)
        {
            double n = Math.Sqrt((double)q0.x * q0.x + (double)q0.y * q0.y + (double)q0.z * q0.z + (double)q0.w * q0.w);
            if (n < 1e-15) return Vector3.zero;
            double qx = q0.x / n, qy = q0.y / n, qz = q0.z / n, qw = q0.w / n;
            // Rotation matrix entries (row, column) of R = Ry * Rx * Rz.
            double m10 = 2 * (qx * qy + qz * qw);
            double m11 = 1 - 2 * (qx * qx + qz * qz);
            double m12 = 2 * (qy * qz - qx * qw);
            // Pitch from sin and cos (well conditioned near +-90).
            double cosX = Math.Sqrt(m10 * m10 + m11 * m11);
            double ax = Math.Atan2(-m12, cosX);
            // Roll; undefined in gimbal lock, where it is taken as 0.
            double az = cosX < 1e-6 ? 0.0 : Math.Atan2(m10, m11);
            // Yaw from what is left: q * inverse(qX * qZ) is a rotation about y.
            double hx = ax / 2, hz = az / 2;
            double sx = Math.Sin(hx), cx = Math.Cos(hx), sz = Math.Sin(hz), cz = Math.Cos(hz);
            // p = qX * qZ
            double px = sx * cz, py = -sx * sz, pz = cx * sz, pw = cx * cz;
            // r = q * conj(p); only its y and w are needed.
            double ry = -qw * py + qy * pw - qz * px + qx * pz;
            double rw = qw * pw + qx * px + qy * py + qz * pz;
            double ay = 2 * Math.Atan2(ry, rw);
            return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
        }

        private static float WrapDegrees(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            d %= 360.0;
            if (d < 0) d += 360.0;
            float f = (float)d;
            if (f >= 360f) f = 0f;
            if (f == 0f) f = 0f; // no negative zero
            return f;
        }

        // A rotation whose forward (0,0,1) is the given direction and whose up is as close as possible to upwards.
        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fm = forward.magnitude;
            if (fm < 1e-15) return identity;
            double fx = forward.x / fm, fy = forward.y / fm, fz = forward.z / fm;
            // right = up x forward
            double rx = upwards.y * fz - upwards.z * fy;
            double ry = upwards.z * fx - upwards.x * fz;
            double rz = upwards.x * fy - upwards.y * fx;
            double rm = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rm < 1e-9)
            {
                // upwards is parallel to forward: take the world x axis made perpendicular to forward (or z if forward is along x).
                double cx = 1, cy = 0, cz = 0;
                if (Math.Abs(fx) > 0.9) { cx = 0; cz = 1; }
                double d = cx * fx + cy * fy + cz * fz;
                rx = cx - fx * d; ry = cy - fy * d; rz = cz - fz * d;
                rm = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            }
            rx /= rm; ry /= rm; rz /= rm;
            // up = forward x right
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;
            return FromMatrix(rx, ux, fx, ry, uy, fy, rz, uz, fz);
        }

        // Quaternion from a rotation matrix given row by row (columns are the rotated x, y and z axes).
        private static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            double tr = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (tr > 0)
            {
                double s = Math.Sqrt(tr + 1.0) * 2;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
            return new Quaternion((float)(qx / n), (float)(qy / n), (float)(qz / n), (float)(qw / n));
        }
    }
}
