/// <summary>
/// Another name for two existing states: Gameplay is GameManager's Playing state, and Normal is
/// the flat camera rig.
/// </summary>
public static class GameState
{
	public const GameManager.SystemState Gameplay = GameManager.SystemState.Playing;
	public const CameraRigReferences.RigState Normal = CameraRigReferences.RigState.NONE;
}
