/*
 * Maps GameLevel values to scene names and back through two dictionaries filled once in the static
 * constructor. It also keeps an ordered array of selectable levels for converting indices.
 * CurrentLevel reads the loaded scene name and maps it back, falling back to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LevelNameConverter 
{
	public const string ProfileSetupName = "_ProfileSetup";
	public const string ObvariaIntroName = "_ObvariaIntro";
	public const string MainMenuName = "_MainMenu";
	public const string CreditsName = "_Credits";
	public const string Level00Name = "Level00";
	public const string Level01Name = "Level01";
	public const string Level02Name = "Level02";
	public const string Level03Name = "Level03";
	public const string Level04Name = "Level04";
	public const string Level06PreName = "Level06_pre";
	public const string Level06Name = "Level06_Forest";
	public const string LevelHubName = "LevelHub";
	public const string LevelDlcName = "LevelDLC";
	public const string LevelMuseumName = "LevelMuseum";

	static readonly Dictionary<GameLevel, string> levelToLevelName;
	static readonly Dictionary<string, GameLevel> levelNameToLevel;
	/// <summary>
	/// The array order fixes the selection indices: 0 is Level00 and 6 is LevelDlc. Level06,
	/// LevelHub and the menus have no index.
	/// </summary>
	static readonly GameLevel[] levelSelectionNames;

	static LevelNameConverter()
	{
		levelToLevelName = new Dictionary<GameLevel, string>();
		levelNameToLevel = new Dictionary<string, GameLevel>();

		levelSelectionNames = new[]
		{
			GameLevel.Level00,
			GameLevel.Level01,
			GameLevel.Level02,
			GameLevel.Level03,
			GameLevel.Level04,
			GameLevel.Level06Pre,
			GameLevel.LevelDlc,
		};

		AddLevel(GameLevel.ProfileSetup, ProfileSetupName);
		AddLevel(GameLevel.ObvariaIntro, ObvariaIntroName);
		AddLevel(GameLevel.MainMenu, MainMenuName);
		AddLevel(GameLevel.Credits, CreditsName);
		AddLevel(GameLevel.Level00, Level00Name);
		AddLevel(GameLevel.Level01, Level01Name);
		AddLevel(GameLevel.Level02, Level02Name);
		AddLevel(GameLevel.Level03, Level03Name);
		AddLevel(GameLevel.Level04, Level04Name);
		AddLevel(GameLevel.Level06Pre, Level06PreName);
		AddLevel(GameLevel.Level06, Level06Name);
		AddLevel(GameLevel.LevelHub, LevelHubName);
		AddLevel(GameLevel.LevelDlc, LevelDlcName);
		AddLevel(GameLevel.LevelMuseum, LevelMuseumName);
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key in either direction, so each level and each name
	/// must be unique. A throw here would happen during static construction and make the whole
	/// class unusable.
	/// </summary>
	static void AddLevel(GameLevel level, string levelName)
	{
		levelToLevelName.Add(level, levelName);
		levelNameToLevel.Add(levelName, level);
	}

	/// <summary>
	/// Out-of-range indices are clamped: 9 returns LevelDlc and -3 returns Level00.
	/// </summary>
	public static GameLevel LevelIndexToGameLevel(int index)
	{
		if (index >= levelSelectionNames.Length)
		{
			return levelSelectionNames[levelSelectionNames.Length - 1];
		}

		if (index < 0)
		{
			index = 0;
		}

		return levelSelectionNames[index];
	}

	public static int GameLevelToLevelIndex(GameLevel level)
	{
		// Array.IndexOf returns -1 for levels not in the selection array, such as LevelHub.
		return System.Array.IndexOf(levelSelectionNames, level);
	}

	public static string GameLevelToLevelName(GameLevel level) 
	{
		// The indexer throws KeyNotFoundException for a level never passed to AddLevel.
		return levelToLevelName[level];
	}

	public static GameLevel CurrentLevel 
	{
		get 
		{
			try
			{
				// An unregistered scene name is logged and reported as MainMenu instead of
				// throwing.
				return levelNameToLevel[Application.loadedLevelName];
			}
			catch (KeyNotFoundException)
			{
				Debug.Log("Could not find current level " + Application.loadedLevelName + ", pretending it's main menu.");
				return levelNameToLevel[MainMenuName];
			}
		}
	}
}
