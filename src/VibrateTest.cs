/*
 * Test keys: V starts gamepad vibration with vibrationSettings, B stops it by calling
 * StopVibration with 0.
 */
using UnityEngine;

public class VibrateTest : EventBase {
	public GamepadVibration.VibrationSettings vibrationSettings = 
		new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1);


	void Update () {
		if (Input.GetKeyDown(KeyCode.V)) {
			GamepadVibration.SetVibration(vibrationSettings);
		}

		if (Input.GetKeyDown(KeyCode.B)) {
			GamepadVibration.StopVibration(0);
		}
	}
}
