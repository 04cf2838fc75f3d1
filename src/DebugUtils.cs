using System;
using UnityEngine;

/// <summary>
/// Debugging helpers.
/// </summary>
public static class DebugUtils
{
	public class RuntimeError : Exception
	{
		public RuntimeError(string message)
			: base(message)
		{
		}
	}

	/// <summary>
	/// Draws a wire sphere of three great circles with Debug.DrawLine, lasting duration seconds.
	/// The debug lines here are always drawn without depth testing, so depthTest is not used.
	/// </summary>
	public static void DrawLineSphereAroundPoint(Vector3 center, Color color, float radius, float duration, bool depthTest)
	{
		const int segments = 16;
		float step = 2f * Mathf.PI / segments;
		for (int i = 0; i < segments; i++)
		{
			float a = i * step;
			float b = (i + 1) * step;
			Vector2 p = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius;
			Vector2 q = new Vector2(Mathf.Cos(b), Mathf.Sin(b)) * radius;
			Debug.DrawLine(center + new Vector3(p.x, p.y, 0f), center + new Vector3(q.x, q.y, 0f), color, duration);
			Debug.DrawLine(center + new Vector3(p.x, 0f, p.y), center + new Vector3(q.x, 0f, q.y), color, duration);
			Debug.DrawLine(center + new Vector3(0f, p.x, p.y), center + new Vector3(0f, q.x, q.y), color, duration);
		}
	}
}
