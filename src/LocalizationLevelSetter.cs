/*
 * On Start, passes the name of the selected level to LocalizationManager.SetLevel.
 */
using UnityEngine;

public class LocalizationLevelSetter : MonoBehaviour
{
	public enum Levels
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
		Level06_Forest,
		LevelDLC,
		LevelMuseum
	}

	[SerializeField]
	private Levels level = Levels.Level01;

	private void Start()
	{
		// ToString returns the enum member's name, so selecting Level06_Forest sends
		// "Level06_Forest".
		LocalizationManager.SetLevel(level.ToString());
	}
}
