using System;
using UnityEngine;

/// <summary>
/// The scene component that holds the camera rigs. State is the active rig; OnRigChanged fires
/// when the rig switches, so that subscribers fetch the main camera and its effect components
/// again. Kept per scene (not DontDestroyOnLoad), since no subscriber ever unsubscribes.
/// </summary>
public class CameraRigReferences : Singleton<CameraRigReferences>
{
	/// <summary>
	/// NONE is the flat-screen rig; DefaultCameraRig, First and Fps are other names for it.
	/// </summary>
	public enum RigState
	{
		NONE,
		VR,
		TPS,
		FirstPersonKinect,
		BOT,

		DefaultCameraRig = NONE,
		First = NONE,
		Fps = NONE,
	}

	// Other names that callers use for the rig states.
	public static class CameraRigState
	{
		public const RigState NotVR = RigState.NONE;
		public const RigState VR = RigState.VR;
		public const RigState FirstPersonKinect = RigState.FirstPersonKinect;
	}

	public static class CameraState
	{
		public const RigState FirstPerson = RigState.NONE;
		public const RigState BOT = RigState.BOT;
	}

	public static class EnabledVRDevice
	{
		public const RigState None = RigState.NONE;
	}

	public static class HandsState
	{
		public const RigState None = RigState.NONE;
	}

	public static class VRMode
	{
		public const RigState Disabled = RigState.NONE;
	}

	/// <summary>
	/// Has a child named "Camera" that carries the main Camera.
	/// </summary>
	public GameObject MainCameras;
	public GameObject InventoryCameraRight;
	public GameObject InventoryCameraLeft;

	[SerializeField]
	private RigState state = RigState.NONE;

	public event Action<RigState> OnRigChanged;

	public RigState State
	{
		get { return state; }
	}
}
