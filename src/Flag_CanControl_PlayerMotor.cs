/// <summary>
/// A player-motor lock bit for CharacterMotor.canControl, held while door animations play. It
/// uses a bit that CharacterMotor.CanControlLockMasks (2 to 128) leaves free.
/// </summary>
public enum Flag_CanControl_PlayerMotor
{
	ANIMATIONS_LOCKED = 512,
}
