/*
 * Tracks a hinge's total rotation in currentAngle by adding up per-step change, so the angle can
 * pass one full turn. minAngle and maxAngle are enforced beyond the HingeJoint's own range by
 * switching its built-in limits on only within 45 degrees of either end, or past it. Each physics
 * step with an awake body reports any nonzero change through OnAngleChange.
 */
using System;
using UnityEngine;
using Obvaria;

[RequireComponent(typeof(HingeJoint))]
public class HingeJointExtendedLimits : MonoBehaviour {
	HingeJoint hinge;
	Rigidbody rb;
	[SerializeField] float currentAngle;
	float previousAngle;
	[SerializeField] float minAngle, maxAngle;

	void OnEnable () {
		hinge = GetComponent<HingeJoint>();
		previousAngle = hinge.angle;
		rb = GetComponent<Rigidbody>();
		if (maxAngle - minAngle < 180f) Debug.LogWarning("HingeJointExtendedLimits should have a limit range greater than 180. If you need only a small range, use default HingeJoint limits instead.");
	}

	public event System.Action<float> OnAngleChange; 

	void FixedUpdate () {
		if (rb.IsSleeping()) return;
		// Shortest signed difference since the last step. The hinge velocity then sets its sign,
		// so a 10 degree step counts as -10 whenever the velocity is not positive.
		var currentFrameAngle = Mathf.DeltaAngle(previousAngle, hinge.angle);
		if( hinge.velocity > 0 )
			currentFrameAngle = Mathf.Abs (currentFrameAngle);
		else
			currentFrameAngle = -Mathf.Abs (currentFrameAngle);
		
		// fix for tragic wrap-around of rotation causing angle jumping
		if (Mathf.Abs(currentFrameAngle) > 180)
			currentFrameAngle = MathUtils.ClampDegrees180(currentFrameAngle);
		
		currentAngle += currentFrameAngle; 
		previousAngle = hinge.angle;
		
		ApplyLimit ();
		if (currentFrameAngle != 0 && OnAngleChange != null) OnAngleChange(currentFrameAngle);
	}

	public float CurrentAngle {
		get { return currentAngle; }
	}

	public float MinAngle {
		get { return minAngle; }
	}

	public float MaxAngle {
		get { return maxAngle; }
	}

	void ApplyLimit() {
		float fromMax = Mathf.Abs (maxAngle - CurrentAngle);
		float fromMin = Mathf.Abs (minAngle - CurrentAngle);
		
		// Near or past max, the built-in window ends at MathUtils.ClosestRotation of maxAngle
		// against the hinge's current angle and spans 180 degrees below it. The min branch mirrors
		// this upward.
		if (fromMax < 45f || currentAngle >= maxAngle) {
			hinge.useLimits = true; 
			var limits = hinge.limits;
			limits.max = MathUtils.ClosestRotation(maxAngle, hinge.angle);
			limits.min = limits.max - 180f;
			hinge.limits = limits;
		}
		else if (fromMin < 45f || currentAngle <= minAngle) {
			hinge.useLimits = true;
			var limits = hinge.limits;
			limits.min = MathUtils.ClosestRotation(minAngle, hinge.angle);
			limits.max = limits.min + 180f;
			hinge.limits = limits;
		}
		else {
			// Away from both ends the built-in limits are zeroed and switched off, so the hinge
			// turns freely.
			var limits =hinge.limits;
			limits.min = 0f;
			limits.max = 0f;
			hinge.limits = limits;
			hinge.useLimits = false;
		}
	}
}
