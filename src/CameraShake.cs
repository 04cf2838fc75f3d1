using System;
using UnityEngine;

/// <summary>
/// Holds the shake settings that CameraBehaviour.CameraShakeAngular plays.
/// </summary>
public static class CameraShake
{
	[Serializable]
	public class CameraShakeData
	{
		public float amount;
		public float duration;
		public float delay;
		/// <summary>
		/// Evaluated over the 0..1 progress of duration. It starts as a constant 1, which is what
		/// CameraBehaviour also uses for a null curve.
		/// </summary>
		public AnimationCurve rollof = AnimationCurve.Linear(0f, 1f, 1f, 1f);

		public CameraShakeData()
		{
		}

		public CameraShakeData(float amount, float duration, float delay)
		{
			this.amount = amount;
			this.duration = duration;
			this.delay = delay;
		}
	}
}
