/// <summary>
/// Another name for the rig states of CameraRigReferences: Normal is the flat rig.
/// </summary>
public static class CameraState
{
	public const CameraRigReferences.RigState Normal = CameraRigReferences.RigState.NONE;
}
