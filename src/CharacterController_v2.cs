/// <summary>
/// Holds a player-motor lock bit for CharacterMotor.canControl.
/// </summary>
public static class CharacterController_v2
{
	/// <summary>
	/// HubMachineInput is held while the hub input machine is used. It uses a bit that
	/// CharacterMotor.CanControlLockMasks (2 to 128) leaves free.
	/// </summary>
	public enum LockType
	{
		HubMachineInput = 1024,
	}
}
