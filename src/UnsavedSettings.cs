/*
 * Static options; the static constructor runs before any setter, so it always logs UseJoystick as
 * False.
 */
using UnityEngine;

public static class UnsavedSettings {
	public static bool UseVR { get; set; }
	public static bool UseJoystick { get; set; }

	#region Debug

	static UnsavedSettings () {
		try {
			Debug.Log ("UseJoystick = " + UseJoystick);
		} catch (System.Exception e) {
			Debug.LogException (e);
		}

	}

	#endregion
}
