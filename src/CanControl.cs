/// <summary>
/// Another name for CharacterMotor's lock bits.
/// </summary>
public static class CanControl
{
	public static class Flag
	{
		public const CharacterMotor.CanControlLockMasks ClimbingSystem = CharacterMotor.CanControlLockMasks.ClimbingSystem;
	}
}
