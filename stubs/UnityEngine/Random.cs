// Stand-in for the Unity engine's Random: one shared, seedable number source.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random source = new System.Random();

        /// Restarts the sequence; the same seed gives the same numbers.
        public static void InitState(int seed)
        {
            source = new System.Random(seed);
        }

        /// A number from 0 to 1, both ends included.
        public static float value
        {
            get { return (float)(source.Next() / (double)(int.MaxValue - 1)); }
        }

        /// A number from min to max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// A whole number from min up to but not including max; min itself when max equals min.
        /// With max below min the engine gives one from max + 1 to min.
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return (int)(min + source.NextInt64((long)max - min));
            }
            if (max < min)
            {
                return (int)(max + 1 + source.NextInt64((long)min - max));
            }
            return min;
        }

        /// A point in the ball of radius 1 about the origin, every spot alike likely.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }
    }
}
