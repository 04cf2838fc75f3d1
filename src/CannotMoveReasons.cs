/// <summary>
/// A player-motor lock bit for CharacterMotor.canControl, held during a cutscene. It uses a bit
/// that CharacterMotor.CanControlLockMasks (2 to 128) leaves free.
/// </summary>
public enum CannotMoveReasons
{
	TemporaryCutscene = 256,
}
