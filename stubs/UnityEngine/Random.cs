// Stand-in of the Unity engine: Random (UnityEngine.Random).
namespace UnityEngine
{
    /// <summary>
    /// Random numbers from one shared System.Random.
    /// </summary>
    public static class Random
    {
        private const int FloatSteps = 1 << 24;

        private static System.Random generator = new System.Random();

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return generator.Next(FloatSteps + 1) / (float)FloatSteps; }
        }

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// An int in [minInclusive, maxExclusive); min itself when both are equal. When max is
        /// below min, the result lies in (max, min].
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return generator.Next(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive)
                return minInclusive;
            return maxExclusive + 1 + generator.Next(minInclusive - maxExclusive);
        }

        /// <summary>A point uniformly inside the circle of radius 1 around the origin.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float radius = Mathf.Sqrt(value);
                float angle = value * 2f * Mathf.PI;
                return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
            }
        }
    }
}
