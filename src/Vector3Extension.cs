/*
 * Vector3 helpers: debug text, component-wise multiply, approximate comparison, clamping, squared
 * distance, NaN and infinity checks, and rotation about a single world axis.
 */
using Obvaria;
using UnityEngine;

public static class Vector3Extension
{
    public static string DebugString(this Vector3 v)
    {
        return "X: " + v.x + " Y: " + v.y + " Z: " + v.z;
    }

    /// <summary>
    /// Gives the same result as Vector3.Scale: (1,2,3) times (4,5,6) is (4,10,18).
    /// </summary>
    public static Vector3 Mul(this Vector3 a, Vector3 other)
    {
        return new Vector3(a.x * other.x, a.y * other.y, a.z * other.z);
    }

    public static bool ApproximatelyEqual(this Vector3 v1, Vector3 other, float epsilon = 0.0001f)
    {
        return MathUtils.ApproximatelyEqual(v1, other, epsilon);
    }

    public static Vector3 Clamp(this Vector3 value, Vector3 min, Vector3 max)
    {
        return new Vector3(Mathf.Clamp(value.x, min.x, max.x), Mathf.Clamp(value.y, min.y, max.y), Mathf.Clamp(value.z, min.z, max.z));
    }

    public static float DistanceSquared(this Vector3 point1, Vector3 point2)
    {
        // A squared length with no square root; compare it against a squared threshold.
        return (point1 - point2).sqrMagnitude;
    }

    public static bool ContainsNaN(this Vector3 vec)
    {
        return float.IsNaN(vec.x) || float.IsNaN(vec.y) || float.IsNaN(vec.z);
    }

    public static bool ContainsInf(this Vector3 vec)
    {
        return float.IsInfinity(vec.x) || float.IsInfinity(vec.y) || float.IsInfinity(vec.z);
    }

    /// <summary>
    /// The angle is in radians, as Mathf.Sin and Mathf.Cos take it; v is a struct copy, so the
    /// caller's vector is unchanged and only the returned vector is rotated.
    /// </summary>
    public static Vector3 RotateX(this Vector3 v, float angle)
    {
        var sin = Mathf.Sin(angle);
        var cos = Mathf.Cos(angle);

        float ty = v.y;
        float tz = v.z;
        v.y = cos * ty - sin * tz;
        v.z = cos * tz + sin * ty;
        return v;
    }

    /// <summary>
    /// Rotating (1,0,0) by pi/2 gives x = 0 and z = -1, so a positive angle turns +X toward -Z.
    /// </summary>
    public static Vector3 RotateY(this Vector3 v, float angle)
    {
        var sin = Mathf.Sin(angle);
        var cos = Mathf.Cos(angle);

        float tx = v.x;
        float tz = v.z;
        v.x = cos * tx + sin * tz;
        v.z = cos * tz - sin * tx;
        return v;
    }

    /// <summary>
    /// Rotating (1,0,0) by pi/2 gives (0,1,0).
    /// </summary>
    public static Vector3 RotateZ(this Vector3 v, float angle)
    {
        var sin = Mathf.Sin(angle);
        var cos = Mathf.Cos(angle);

        float tx = v.x;
        float ty = v.y;
        v.x = cos * tx - sin * ty;
        v.y = cos * ty + sin * tx;
        return v;
    }
}
