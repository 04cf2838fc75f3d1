using UnityEngine;

/// <summary>
/// Drives an Animator's "Speed" and "Direction" parameters, with damping, from a movement speed
/// and a turning angle in degrees (0 ahead, positive to the right).
/// </summary>
public class Locomotion
{
	private readonly Animator animator;
	private readonly int speedId = Animator.StringToHash("Speed");
	private readonly int directionId = Animator.StringToHash("Direction");

	private const float speedDampTime = 0.1f;
	private const float directionDampTime = 0.25f;

	public Locomotion(Animator animator)
	{
		this.animator = animator;
	}

	public void Do(float speed, float direction)
	{
		if (animator == null)
		{
			return;
		}

		animator.SetFloat(speedId, speed, speedDampTime, Time.deltaTime);
		animator.SetFloat(directionId, direction, directionDampTime, Time.deltaTime);
	}
}
