/*
 * Drives gamepad rumble through XInput and keeps the current vibration in static properties. Every
 * public entry point funnels into InternalActivateVibration, which does nothing unless
 * Settings.UseJoystick is on and can defer itself through DelayedExecution. On a first activation
 * it reshapes the strengths, stamps the timing properties and saves the adjusted values in
 * LastUsedVibrationSettings. RefreshVibration replays those saved values unchanged, so it needs a
 * first activation before it, and StopVibration zeroes both motors and clears the flags.
 */
using System;
using UnityEngine;
using XInputDotNetPure;
using Obvaria;

public class GamepadVibration : Singleton<GamepadVibration>
{
	#region enums, structs, classes
	[Serializable]
	public class VibrationSettings
	{
		public bool vibrationEnabled = true;

		[Range(0.012f, 1)]
		public float leftMotor = 0.5f;

		[Range(0.012f, 1)]
		public float rightMotor = 0.5f;

		public float duration = 1;

		public float delay = 1;
		
		public bool useStrengthCurve = false;
		public AnimationCurve strengthCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));

		/// <summary>
		/// Assigns every field, so its defaults (delay 0, null curve) replace the initializers'
		/// delay 1 and 0-1-0 curve.
		/// </summary>
		public VibrationSettings(bool vibrationEnabled = true, float leftMotor = 0.5f, float rightMotor = 0.5f, float duration = 1.0f, float delay = 0.0f, bool useStrengthCurve = false, AnimationCurve strengthCurve = null)
		{
			this.vibrationEnabled = vibrationEnabled;
			this.leftMotor = leftMotor;
			this.rightMotor = rightMotor;
			this.duration = duration;
			this.delay = delay;
			this.useStrengthCurve = useStrengthCurve;
			this.strengthCurve = strengthCurve;
		}
	}
	#endregion enums, structs, classes

	#region properties
	public static bool IsVibrating
	{
		get;
		private set;
	}

	public static float VibrationInitiatedTime
	{
		get;
		private set;
	}

	public static float VibrationStartTime
	{
		get;
		private set;
	}
	
	public static float VibrationEndTime
	{
		get;
		private set;
	}
	
	public static bool LongVibration
	{
		get;
		private set;
	}

	public static bool UseStrengthCurve
	{
		get;
		private set;
	}

	public static AnimationCurve VibrationStrengthCurve
	{
		get;
		private set;
	}

	/// <summary>
	/// Stores strengths after remapping and controller scaling but before curve scaling, with delay
	/// 0 and no curve.
	/// </summary>
	public static GamepadVibration.VibrationSettings LastUsedVibrationSettings
	{
		get;
		private set;
	}
	#endregion properties

	#region public API methods
	public static void SetVibration(float strength)
	{
		InternalActivateVibration(strength, strength);
	}

	public static void SetVibration(float leftMotor, float rightMotor)
	{
        InternalActivateVibration(leftMotor, rightMotor);
	}

	public static void SetVibration(float leftMotor, float rightMotor, float duration)
	{
		InternalActivateVibration(leftMotor, rightMotor, duration);
	}
	
	public static void SetVibration(int playerIndex, float leftMotor, float rightMotor)
	{
        InternalActivateVibration(leftMotor, rightMotor);
	}

	public static void SetVibration(VibrationSettings vibrationSettings)
	{
		if(vibrationSettings.vibrationEnabled)
		{
			InternalActivateVibration(vibrationSettings.leftMotor, vibrationSettings.rightMotor, vibrationSettings.duration, vibrationSettings.delay, true, vibrationSettings.useStrengthCurve, vibrationSettings.strengthCurve);
		}
	}

	/// <summary>
	/// initialVibration false skips remapping, scaling, curve and timing updates, so only
	/// VibrationStartTime moves.
	/// </summary>
	public static void RefreshVibration()
	{
        InternalActivateVibration(LastUsedVibrationSettings.leftMotor, LastUsedVibrationSettings.rightMotor, LastUsedVibrationSettings.duration, 0, false);
	}

	/// <summary>
	/// E.g. a saved 0.42 with multiplier 0.5 sends 0.21.
	/// </summary>
	public static void RefreshVibration(float strengthMultiplier)
	{
        InternalActivateVibration(LastUsedVibrationSettings.leftMotor * strengthMultiplier, LastUsedVibrationSettings.rightMotor * strengthMultiplier, LastUsedVibrationSettings.duration, 0, false);
	}
	#endregion public API methods

	#region internal vibration methods
	static void InternalActivateVibration(float leftMotor, float rightMotor, float duration = 1.0f, float delay = 0f, bool initialVibration = true, bool useStrengthCurve = false, AnimationCurve strengthCurve = null, int playerIndex = 0)
	{
        if (!Settings.UseJoystick)
        {
            return;
        }

        // Longer delays re-enter later with delay 0, so the callback takes the immediate branch,
        // and a delay of 0.005 counts as none.
        if (delay > 0.01f)
        {
            DelayedExecution.AddDelayedCallback(delay, () => { InternalActivateVibration(leftMotor, rightMotor, duration, 0, initialVibration, useStrengthCurve, strengthCurve, playerIndex); });
        }
		else
		{
			VibrationStartTime = Time.time;
			
			if(initialVibration)
			{
				// Rescales the requested strength from the 0..1 range into the .4..1 range.
				leftMotor = MathUtils.ConvertRange(0, 1, .4f, 1, leftMotor);
				rightMotor = MathUtils.ConvertRange(0, 1, .4f, 1, rightMotor);
				
				// Scales both motors by 0.6 or 0.8 when the first joystick name contains one of
				// the checked strings, and other names keep full strength.
				if (Input.GetJoystickNames().Length > 0) {
					if (Input.GetJoystickNames() [0].Contains ("XBOX 360")) {
						
						leftMotor *= 0.6f;
						rightMotor *= 0.6f;
						
					} else if (Input.GetJoystickNames() [0].Contains ("XBOX One")) {
						
						leftMotor *= 0.8f;
						rightMotor *= 0.8f;
						
					}
				}

				VibrationInitiatedTime = VibrationStartTime;
				// The end time is only recorded, and this method never stops the motors when it
				// passes.
				VibrationEndTime = VibrationStartTime + duration;

				LastUsedVibrationSettings = new VibrationSettings(true, leftMotor, rightMotor, duration);

				IsVibrating = true;

				// E.g. a duration of 1.0 is not long, while 1.5 is.
				LongVibration = duration >= 1.01f;
				
				// Only the curve's value at time 0 is used here, so a curve starting at 0, like
				// the field initializer's, makes the first output silent.
				if(useStrengthCurve && strengthCurve != null)
				{
					VibrationStrengthCurve = strengthCurve;
					UseStrengthCurve = true;

					var evaluatedCurveVal = strengthCurve.Evaluate(0);
					leftMotor *= evaluatedCurveVal;
					rightMotor *= evaluatedCurveVal;
				}
				else
				{
					UseStrengthCurve = false;
				}
			}

            Imports.XInputGamePadSetState((uint)playerIndex, leftMotor, rightMotor);
		}
	}

	/// <summary>
	/// Sits under the same UseJoystick gate and leaves the timing properties and
	/// LastUsedVibrationSettings unchanged.
	/// </summary>
	public static void StopVibration(int playerIndex = 0)
	{
		if (!Settings.UseJoystick)
		{
			return;
		}

        Imports.XInputGamePadSetState((uint)playerIndex, 0f, 0f);

        IsVibrating = false;
		LongVibration = false;
		UseStrengthCurve = false;
		VibrationStrengthCurve = null;
	}
	#endregion internal vibration methods
}
