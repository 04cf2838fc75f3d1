using UnityEngine;

namespace Obvaria
{
	/// <summary>
	/// Maths helpers.
	/// </summary>
	public static class MathUtils
	{
		/// <summary>
		/// Linear remap of value from fromMin..fromMax to toMin..toMax, without clamping; fromMin may
		/// be greater than fromMax. 0.5 in 0..2 to 0..1 gives 0.25.
		/// </summary>
		public static float ConvertRange(float fromMin, float fromMax, float toMin, float toMax, float value)
		{
			float fromRange = fromMax - fromMin;
			if (fromRange == 0f)
			{
				return toMin;
			}
			return toMin + (value - fromMin) / fromRange * (toMax - toMin);
		}

		/// <summary>
		/// Wraps an angle into -180..180; 200 gives -160.
		/// </summary>
		public static float ClampDegrees180(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
			{
				angle -= 360f;
			}
			else if (angle < -180f)
			{
				angle += 360f;
			}
			return angle;
		}

		/// <summary>
		/// Moves target by whole turns to within 180 degrees of current, so a rotation toward it
		/// never goes the long way or turns several circles.
		/// </summary>
		public static float ClosestRotation(float target, float current)
		{
			return current + ClampDegrees180(target - current);
		}

		/// <summary>
		/// ClosestRotation for each of the three angles.
		/// </summary>
		public static Vector3 ClosestRotation(this Vector3 target, Vector3 current)
		{
			return new Vector3(
				ClosestRotation(target.x, current.x),
				ClosestRotation(target.y, current.y),
				ClosestRotation(target.z, current.z));
		}

		public static bool ApproximatelyEqual(this float a, float b, float epsilon = 0.0001f)
		{
			return Mathf.Abs(a - b) <= epsilon;
		}

		/// <summary>
		/// True when the two points are at most epsilon apart.
		/// </summary>
		public static bool ApproximatelyEqual(Vector3 a, Vector3 b, float epsilon)
		{
			return (a - b).sqrMagnitude <= epsilon * epsilon;
		}

		/// <summary>
		/// GreatestCommonDivisor(1920, 1080) is 120.
		/// </summary>
		public static int GreatestCommonDivisor(int a, int b)
		{
			a = Mathf.Abs(a);
			b = Mathf.Abs(b);
			while (b != 0)
			{
				int remainder = a % b;
				a = b;
				b = remainder;
			}
			return a;
		}
	}
}
