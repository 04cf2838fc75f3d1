/*
 * Exposes static VR device state that reports no device and zero IPD, while pose properties keep
 * defaults because nothing here sets them. The working method places a VRGUI render plane relative
 * to the main camera's parent.
 */
using UnityEngine;

public class VR : PersistentSingleton<VR>
{
	public enum DeviceType
	{
		OculusHMD,
		OculusHMDSensor,
	}
	
	public static float PositionMultiplier = 1.0f;
	
	public static bool IsDevicePresent
	{
		get
		{
			return false;
		}
	}
	
	public static Vector3 DevicePosition { get; private set; }
	public static Quaternion DeviceOrientation { get; private set; }
	public static Vector3 LeftEyePosition { get; private set; }
	public static Vector3 RightEyePosition { get; private set; }
    public static Quaternion LeftEyeRotation { get; private set; }
	public static Quaternion RightEyeRotation { get; private set; }
	
	public static Quaternion RibcageRotation { get; private set; }
	
	public static float IPD
	{
        get
		{
			return 0.0f;
		}
	}
	
	private static Transform CameraParent
	{
		get
		{
			return AssetManager.MainCamera.transform.parent;
		}
	}
	
	public static void MoveToOptimalVRGUIPosition(VRGUI vrGui)
	{
		Transform t = vrGui.guiRenderPlane.transform;
		// Keeping only the parent's yaw holds the plane upright when the rig pitches or rolls, and
		// the 180° turn about up points its forward axis opposite the rig's facing.
		var rot = CameraParent.eulerAngles;
		rot.x = rot.z = 0;
		var neutralRot = Quaternion.Euler(rot);
		var renderPlaneRotation = neutralRot * Quaternion.AngleAxis(180f, Vector3.up);
		// guiPosition is an offset in the yaw-only frame, so (0,0,2) places the plane 2 units
		// ahead of the rig horizontally.
		var renderPlanePosition = CameraParent.position + neutralRot * vrGui.guiPosition;
		
		t.position = renderPlanePosition;
		t.rotation = renderPlaneRotation;
	}
	
	public static void ResetDevicePose()
	{
	
	}
	
	void Update()
    {
		
	}
	
	void LateUpdate()
    {
		
	}
}
