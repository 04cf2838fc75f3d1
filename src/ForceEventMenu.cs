/*
 * Serializable settings block for Event_PolterGeist. ForceType repeats the numeric values of
 * UnityEngine.ForceMode so it can be cast directly, and both scalers set the upper end of a random
 * range that starts at the base value.
 */
using System;
using UnityEngine;

[Serializable]
public class ForceEventMenu
{
	public enum ForceMethod
	{
		RotationForce,
		PositionForce,
		Both
	}

	public enum ForceType
	{
		Impulse = 1,
		Acceleration = 5,
		Force = 0,
		VelocityChange = 2
	}

	public ForceMethod forceMethod = ForceMethod.PositionForce;

	public ForceType forceType = ForceType.Impulse;

	public Vector3 forceDirection = default(Vector3);

	public float dirRandomScaler = 1f;

	public float force = 1f;

	public float forceRandomScaler = 1f;
}
