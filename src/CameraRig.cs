/// <summary>
/// Another name for the rig states of CameraRigReferences.
/// </summary>
public static class CameraRig
{
	public static class State
	{
		public const CameraRigReferences.RigState Free = CameraRigReferences.RigState.NONE;
	}
}
