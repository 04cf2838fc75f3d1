/*
 * Wraps a seeded System.Random, so the same seed (42 by default) gives the same sequence of floats
 * and ints.
 */
using System.Security.Cryptography;
using UnityEngine;

public class RNG {
    System.Random rng;

    public RNG(int seed = 42) {
        rng = new System.Random(seed);
    }

    public float Range(float min=0, float max=1)
    {
        // Maps NextDouble's [0, 1) onto [min, max): 0.5 with min 2 and max 4 gives 3.
        return (float)(rng.NextDouble() * (max - min) + min);
    }

    public int Range(int min, int max)
    {
        // The upper bound is exclusive, as with System.Random.Next: Range(0, 3) returns 0, 1 or 2.
        return rng.Next(min, max);
    }
}
