// Stand-in for UnityEngine's Random (one seedable System.Random; the same seed gives the same sequence).
using System;

namespace UnityEngine
{
    public static class Random
    {
        // A fixed start seed, so that runs repeat unless a caller seeds it.
        static int s_Seed = 0;
        static System.Random s_Random = new System.Random(s_Seed);

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Random = new System.Random(seed);
        }

        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }

        public static Quaternion rotation
        {
            get
            {
                while (true)
                {
                    Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float sqr = Quaternion.Dot(q, q);
                    if (sqr > 1E-04f && sqr <= 1f)
                    {
                        return Quaternion.Normalize(q);
                    }
                }
            }
        }
    }
}
