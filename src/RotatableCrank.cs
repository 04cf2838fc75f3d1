/*
 * Lets the player grab a physics crank by clicking it and turn it by circling the mouse, applying
 * torque on each physics step. Update starts a grab when the raycaster hits and clicks the crank.
 * It ends the grab on button release, when the player moves too far away or when the crank becomes
 * unusable, and FixedUpdate calls RotateCrank while the grab lasts. RotateCrank turns recent mouse
 * deltas into a rotation sense by matching each one to the nearest of 36 reference directions and
 * comparing consecutive matches. isCrankBeingRotated is the shared grab state, and StopRotating
 * restores the camera, vibration and depth of field.
 */
using System;
using System.Collections.Generic;
using Obvaria;
using UnityEngine;
using Random = UnityEngine.Random;

public class RotatableCrank : MonoBehaviour
{
	private enum Direction
	{
		AntiClockwise = -1,
		None = 0,
		Clockwise = 1
	}

	private struct PointAndtime
	{
		public Vector2 direction;
		public float time;
	}

	public Rigidbody crank;
	[SerializeField] protected Transform crankForward;
	[SerializeField] protected Transform lookAtPoint;
	[SerializeField] protected float forceMultiplier_ = 0.1f;
	[SerializeField] protected float maxAngularVelocity = 3f;

	[SerializeField] private float dofFadeTime = 0.1f;
	[SerializeField] private float dofStartDistance = 0.2f;
	[SerializeField] private float dofEndDistance = 3;

	[SerializeField] private float vibrationRotationLoopAtDegrees = 180;
	[SerializeField] private GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false);

	protected PlayerRaycaster raycaster;
	protected CameraBehaviour cameraBehaviour;
	protected ColoredCrosshair crosshair;
	[HideInInspector]
	public bool isCrankBeingRotated;

	[SerializeField] 
	private bool isUsable = true;
	public bool IsUsable
	{
		get
		{
			return isUsable;
		}
		set
		{
			isUsable = value;
			// A usable crank is made non-kinematic so that torque can move it; an unusable one is
			// frozen as kinematic.
			crank.isKinematic = !value;
		}
	}

	/// <summary>
	/// Time-stamped mouse deltas; RotateCrank appends and prunes them, and CalculateDirection reads
	/// them.
	/// </summary>
	private List<PointAndtime> mouseDeltaHistory = new List<PointAndtime>();
	[SerializeField] [Tooltip("Mouse deltas are averaged over this period of time")] private float smoothingDuration = 0.4f;

	private Vector2[] circularDirections;

	protected HingeJointExtendedLimits extendedLimits;

	private void OnEnable ()
	{
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
		cameraBehaviour = AssetManager.CameraBehaviour;
		crosshair = cameraBehaviour.GetComponent<ColoredCrosshair>();
		extendedLimits = crank.GetComponent<HingeJointExtendedLimits>();
		ReferenceVerifier.VerifyAllReferences (this, ReferenceVerifier.VariableMode.All);
		crank.maxAngularVelocity = maxAngularVelocity;

		crank.interpolation = RigidbodyInterpolation.Interpolate;
		if (TransformUtils.FindComponentInParents<Rigidbody> (crankForward, 10) != null)
		{
			Debug.LogError (
				"Crank Forward should not be a child of a rigid body. Its rotation should be static relative to the thing the crank is attached to.",
				gameObject);
		}

		// Builds unit vectors around the circle, with x = sin and y = -cos of each angle, used as
		// buckets for mouse-delta directions.
		circularDirections = new Vector2[36];
		for (int i = 0; i < 36; i++)
		{
			float angle = MathUtils.ConvertRange (0, 36, 0, Mathf.PI * 2, i);
			circularDirections [i].x = Mathf.Sin(angle);
			circularDirections [i].y = -Mathf.Cos(angle);
		}
			
			((crank.GetComponent<Rigidbody>())).freezeRotation = false;
	}
	
	private bool warned;
	private void Update () 
	{
		// IsUsable equal to isKinematic means a usable crank that is kinematic or an unusable one
		// that is dynamic; this is logged once.
		if (!warned && IsUsable == crank.isKinematic)
		{
			warned = true;
			Debug.LogWarning ("[RotatableCrank] When IsUsable is set to true, the crank rigid body cannot be kinematic.", gameObject);
		}
		
		if (raycaster.HasHit && raycaster.ClosestHit.rigidbody == crank)
		{
			if (IsUsable)
			{
				if(raycaster.TryClickObject(crank))
				{
					AssetManager.CameraBehaviour.DoF(dofFadeTime, dofStartDistance, dofEndDistance);
					isCrankBeingRotated = true;

					if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.CameraRigState.FirstPersonKinect)
					{
						CustomAnimation.DisableCameraMovement();
					}
				}
			}
			else
			{
				raycaster.FoundUnavailableObject();
			}
		}
		
		if (isCrankBeingRotated)
		{
			if (InputHandler.IsActionReleased (KeybindingsMapper.Action.LeftMouse))
			{
				StopRotating();
			}
			else if (Vector3.Distance (raycaster.transform.position, transform.position) > raycaster.maxDistanceForInteraction * 1.5f)
			{
				StopRotating (true);
			}
			else if (!IsUsable)
			{
				StopRotating();
			}
			else
			{
				cameraBehaviour.LookAtTarget (lookAtPoint, float.MaxValue, 0.5f);
				crosshair.isHoldingObject = true;

				if (Settings.UseJoystick)
				{
					VibrateGamepadBasedOnRotation();
					// Gamepad input gets a fixed, higher spin cap, while mouse input uses
					// maxAngularVelocity.
					crank.maxAngularVelocity = 7.3f;
				}
				else
				{
					crank.maxAngularVelocity = maxAngularVelocity;
				}
			}
		}
	}
	
	private void VibrateGamepadBasedOnRotation ()
	{
		if (crank.angularVelocity.magnitude > 0.1f)
		{
			// Fraction of the way through the current loop. Example: loop 180 and angle 270 give
			// 90/180 = 0.5, which is fed to the strength curve.
			float value = (extendedLimits.CurrentAngle % vibrationRotationLoopAtDegrees) * (1f / vibrationRotationLoopAtDegrees);
			float l = vibrationSettings.leftMotor * vibrationSettings.strengthCurve.Evaluate(value);
			GamepadVibration.SetVibration(l, l, vibrationSettings.duration);
		}
		else if (GamepadVibration.IsVibrating)
		{
			GamepadVibration.StopVibration(0);
		}
	}

	protected virtual void StopRotating (bool forceStop = false)
	{
		AssetManager.CameraBehaviour.ResetDoF (0.1f);
		GamepadVibration.StopVibration(0);
		cameraBehaviour.LookAtTarget2 = null;
		isCrankBeingRotated = false;
		if (!crank.IsSleeping())
		{
			crank.Sleep();
		}

		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.CameraRigState.FirstPersonKinect)
		{
			CustomAnimation.EnableCameraMovement();
		}
	}

	private void FixedUpdate ()
	{
		if (isCrankBeingRotated && IsUsable)
		{
			RotateCrank();
		}
	}

	protected virtual void RotateCrank ()
	{
		var rawVector = InputHandler.AverageMouseDelta;
		mouseDeltaHistory.Add(new PointAndtime() {direction = rawVector, time = Time.time});
		// Drops samples older than smoothingDuration, so by default the history covers about the
		// last 0.4 s.
		mouseDeltaHistory.RemoveAll(p => p.time + smoothingDuration < Time.time);
		float value = CalculateDirection();
		// Torque acts along crankForward's forward axis, scaled by the direction score and
		// forceMultiplier_.
		Vector3 worldForceAxis = crankForward.rotation * Vector3.forward;
		worldForceAxis *= value * forceMultiplier_;
		crank.AddTorque(worldForceAxis);
	}

	private float CalculateDirection ()
	{
		// Fewer than two samples give no pair to compare, so no torque is applied.
		if (mouseDeltaHistory.Count <= 1)
		{
			return 0;
		}
		float result = 0;
		for (int i = 1; i < mouseDeltaHistory.Count; i++)
		{
			var prevPoint = mouseDeltaHistory [i - 1].direction;
			var curPoint = mouseDeltaHistory [i].direction;
			result += DirectionMoved (prevPoint, curPoint);
		}
		// Dividing by the sample count rather than the pair count keeps the score strictly between
		// -1 and 1. Example: indices 5, 6 and 7 give two -1 steps, so the score is -2/3.
		return result / mouseDeltaHistory.Count;
	}

	private int DirectionMoved (Vector2 from, Vector2 to)
	{
		int i1 = ClosestIndex (from, circularDirections);
		int i2 = ClosestIndex (to, circularDirections);
		// A higher bucket index counts as AntiClockwise, a lower one as Clockwise and an equal one
		// as None.
		if (i1 < i2)
		{
			return (int)Direction.AntiClockwise;
		}
		if (i1 > i2)
		{
			return (int)Direction.Clockwise;
		}
		return (int)Direction.None;
	}

	private static int ClosestIndex (Vector2 cur, params Vector2[] vs)
	{
		Vector2 minV = vs [0];
		int minI = 0;
		for (int i = 0; i < vs.Length; i++)
		{
			Vector2 v = vs [i];
			// The strict comparison keeps the first of equally near entries. A zero delta is
			// equally far from every unit vector, so it maps to index 0.
			if (DistanceSquared (v, cur) < DistanceSquared (minV, cur))
			{
				minV = v;
				minI = i;
			}
		}
		return minI;
	}

	private static float DistanceSquared (Vector2 a, Vector2 b)
	{
		Vector2 d = new Vector2 (a.x - b.x, a.y - b.y);
		return (d.x * d.x) + (d.y * d.y);
	}
}
