/*
 * Adds each frame's mouse or joystick look delta to accumulated yaw and pitch angles, then wraps
 * and clamps them. The result goes to the parent transform as this object's starting local
 * rotation times yaw about up times pitch about left. Disabling zeroes the parent's local Y and Z
 * Euler angles while keeping X.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour {
	
	#region Variables
	
	[System.Flags]
	public enum RotationAxes { MouseX = 1, MouseY = 2, MouseXAndY = 3 }
	public RotationAxes mouseRotationAxes = RotationAxes.MouseXAndY;
	
	public float sensitivityX = 15;
	public float sensitivityY = 15;
	
	public float minimumX = -360;
	public float maximumX = 360;
	
	public float minimumY = -60;
	public float maximumY = 60;
	
	float rotationX = 0;
	float rotationY = 0;
	
	Quaternion originalRotation;

	Transform twistBone;
	
	#endregion
	
	void OnDisable()
	{
		Quaternion rot = twistBone.localRotation;
		rot.eulerAngles = new Vector3(rot.eulerAngles.x, 0, 0);
		twistBone.localRotation = rot;
	}

	void Start () 
	{
		if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;

		originalRotation = transform.localRotation;

		twistBone = transform.parent;
	}

	void Update () 
	{
		Vector2 mouseDeltaThisFrame = Settings.UseMouseSmoothing ? InputHandler.AverageMouseDelta : InputHandler.CurrentMouseDelta;
		mouseDeltaThisFrame *= Settings.MouseSensitivityExponential;

		if(Settings.UseJoystick)
		{
			// With joystick enabled, the mouse value is discarded and replaced by the stick input,
			// scaled by sensitivity times 2 and the frame-time ratio.
			mouseDeltaThisFrame = Settings.UseMouseSmoothing ? InputHandler.AverageLookJoystick : InputHandler.CurrentLookJoystick;
			mouseDeltaThisFrame *= Settings.MouseSensitivity * 2f;
			mouseDeltaThisFrame *= TimeUtility.DeltaTimeRatio;
		}

		if(Settings.InvertMouseY)
			mouseDeltaThisFrame.y *= -1;

		rotationX += mouseDeltaThisFrame.x;
		rotationY += mouseDeltaThisFrame.y;
		
		rotationX = ClampEulerAngle(rotationX, minimumX, maximumX);
		rotationY = ClampEulerAngle(rotationY, minimumY, maximumY);
		
		Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
		Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
		twistBone.localRotation = originalRotation * xQuaternion * yQuaternion;
	}
	
	/// <summary>
	/// Wraps into -180..180 before clamping: 370 becomes 10, and 200 becomes -160, which limits of
	/// -60..60 clamp to -60.
	/// </summary>
	public static float ClampEulerAngle (float angle, float min, float max)
	{
		while (angle < -180)
			angle += 360;
		while (angle > 180)
			angle -= 360;
		
		return Mathf.Clamp (angle, min, max);
	}
	
	
}
