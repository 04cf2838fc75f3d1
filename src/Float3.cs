using System;
using UnityEngine;

/// <summary>
/// A copy of a position that serializes to JSON as plain x, y and z.
/// </summary>
[Serializable]
public struct Float3
{
	public float x;
	public float y;
	public float z;

	public Float3(Vector3 vector)
	{
		x = vector.x;
		y = vector.y;
		z = vector.z;
	}

	public static implicit operator Vector3(Float3 value)
	{
		return new Vector3(value.x, value.y, value.z);
	}
}
