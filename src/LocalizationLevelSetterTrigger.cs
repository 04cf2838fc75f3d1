/*
 * When the player first enters the trigger, this sends the configured level's enum name to
 * LocalizationManager.
 */
using UnityEngine;

public class LocalizationLevelSetterTrigger : EventBase
{
	private enum Levels
	{
		Level00,
		Level01,
		Level02,
		Level03,
		Level04,
		Level06,
		LevelHubPart01,
		LevelHubPart02,
		LevelHubPart03,
		Level06_Forest
	}

	[SerializeField]
	private Levels level = Levels.Level01;

	protected override void PlayerEnteredTriggerOnce()
	{
		base.PlayerEnteredTriggerOnce();
		// This runs after the base handler and sends the member name, which is "Level01" by
		// default.
		LocalizationManager.SetLevel(level.ToString());
	}
}
