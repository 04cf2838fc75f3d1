/*
 * While the player is outside the trigger, a constant relative torque spins the carousel on every
 * physics step. Entering the trigger stops the torque and leaving resumes it. Enabling the
 * component starts it spinning.
 */
using UnityEngine;

public class Level02EventPlaygroundCarousel : EventBase
{
	[SerializeField] private Rigidbody carousel;
	[SerializeField] private bool rotating;
	[SerializeField] private Vector3 rotationAxis;

	protected override void OnEnable()
	{
		base.OnEnable();
		rotating = true;
	}

	protected override void PlayerEnteredTrigger()
	{
		rotating = false;
	}

	protected override void PlayerExitedTrigger()
	{
		rotating = true;
	}

	void FixedUpdate()
	{
		if (rotating)
		{
			carousel.AddRelativeTorque(rotationAxis);
		}
	}
}
