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

        // Uniform in [0, 1] with 1 reachable.
        private static double Unit()
        {
            return rng.Next(0, 0x1000001) / (double)0x1000000;
        }
    }
}
