// Stand-in for UnityEngine's Random (one System.Random from a fixed seed, started again by StandIn.Driver.Reset, so runs
// repeat whatever ran before).
using System;

namespace UnityEngine
{
    public static class Random
    {
        // A fixed start seed, so that runs repeat.
        static int s_Seed = 0;
        static System.Random s_Random = new System.Random(s_Seed);

        internal static void ResetStatics()
        {
            s_Random = new System.Random(s_Seed);
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return s_Random.Next(0, 16777217) / 16777216f; }
        }

        // min..max, both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // min included, max excluded; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return s_Random.Next(min, max);
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    float sqr = v.sqrMagnitude;
                    if (sqr > 1E-04f)
                    {
                        return v / (float)Math.Sqrt(sqr);
                    }
                }
            }
        }
    }
}
