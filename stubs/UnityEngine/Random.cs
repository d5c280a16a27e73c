// Stand-in for UnityEngine.Random: the engine's shared random number generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        // Re-seeds the shared generator (deterministic tests).
        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // Both ends included; swapped when min > max.
        public static float Range(float minInclusive, float maxInclusive)
        {
            if (minInclusive > maxInclusive)
            {
                float t = minInclusive;
                minInclusive = maxInclusive;
                maxInclusive = t;
            }
            double u = Unit();
            float r = (float)(minInclusive + ((double)maxInclusive - minInclusive) * u);
            if (r < minInclusive) r = minInclusive;
            if (r > maxInclusive) r = maxInclusive;
            return r;
        }

        // Upper bound excluded; min when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
        }

        // A float in [0, 1], both ends included.
        public static float value
        {
            get { return (float)Unit(); }
        }

        // A point uniformly inside the unit disc.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Unit());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        // A point uniformly inside the unit ball.
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 dir = onUnitSphere;
                double r = Math.Pow(Unit(), 1.0 / 3.0);
                return dir * (float)r;
            }
        }

        // A point uniformly on the unit sphere.
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = 2.0 * rng.NextDouble() - 1.0;
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double s = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(s * Math.Cos(angle)), (float)(s * Math.Sin(angle)), (float)z);
            }
        }

        // Uniform in [0, 1] with 1 reachable.
        private static double Unit()
        {
            return rng.Next(0, 0x1000001) / (double)0x1000000;
        }
    }
}
