/*
 * Holds one profile's story progress: the levels completed, the checkpoints reached, and the
 * current level and checkpoint. A single static instance is created lazily. On first access it is
 * loaded from the "profile" file through GameFileSerializer, or a new one is created and saved if
 * that file does not exist. Level loaders write currentLevel and currentCheckpoint.
 * EnterCheckpoint and CompleteCurrentLevel record progress, and LoadLevel opens the scene mapped
 * from currentLevel. ResetProgress replaces the instance but keeps the persistent list of
 * completed levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameProgress
{
	/// <summary>
	/// Stays null until currentProgress or Initialize first runs, or until a load assigns it
	/// through the setter.
	/// </summary>
	private static GameProgress _currentProgress;
	public List<GameLevel> completedMainLevels = new List<GameLevel>();
	/// <summary>
	/// This list is carried into the new instance by ResetProgress, unlike completedMainLevels. It
	/// is a List, so completing a level twice adds it twice.
	/// </summary>
	public List<GameLevel> persistentCompletedMainLevels = new List<GameLevel>();
	public GameLevel lastCompletedMainLevel;
	/// <summary>
	/// Because this is a HashSet, entering the same checkpoint again adds nothing new.
	/// </summary>
	public HashSet<CheckpointIdentifier> reachedCheckpoints = new HashSet<CheckpointIdentifier>();
	public DateTime lastSavedUtc = DateTime.MinValue;

	public GameLevel currentLevel;
	public CheckpointIdentifier currentCheckpoint;

	public string profileName;

	public GameProgress(string profileName)
	{
		this.profileName = profileName;
	}

	public static GameProgress currentProgress
	{
		get
		{
			if ( _currentProgress == null )
				CreateDefaultProgress();
			return _currentProgress;
		}
		set
		{
			_currentProgress = value;
		}
	}

	public static void ResetProgress()
	{
		// Chapters once finished stay unlocked, as with a new story from the main menu.
		GameProgress progress = new GameProgress("profile");
		// This reads currentProgress, which may first load or create a default profile. The same
		// list object is then reused, not copied.
		progress.persistentCompletedMainLevels = currentProgress.persistentCompletedMainLevels;
		_currentProgress = progress;
		GameFileSerializer.SaveCurrentGame();
	}

	private static void CreateDefaultProgress()
	{
		var profileName = "profile";
		if (GameFileSerializer.ProfileFileExists(profileName))
		{
			GameFileSerializer.LoadGameFromDisk(profileName, (defaultProfile) =>
			{
				defaultProfile.LoadSettings();
				_currentProgress = defaultProfile.dataToSerialize.gameProgress;
			}, false);
		}
		else
		{
			_currentProgress = new GameProgress(profileName);
			GameFileSerializer.SaveCurrentGame();
		}
	}

	public static void Initialize()
	{
		if ( _currentProgress == null )
		{
			CreateDefaultProgress();
		}
	}

	public GameLevel HubPartToLoad
	{
		get
		{
			// Level06Pre maps to Level04. Any value not listed, including the default enum value,
			// falls back to Level01.
			if (lastCompletedMainLevel.Equals( GameLevel.Level04 ) || lastCompletedMainLevel.Equals( GameLevel.Level06Pre ))
			{
				return GameLevel.Level04;
			}
			else if (lastCompletedMainLevel.Equals( GameLevel.Level03 ))
			{
				return GameLevel.Level03;
			}
			else if (lastCompletedMainLevel.Equals( GameLevel.Level02 ))
			{
				return GameLevel.Level02;
			}
			else if (lastCompletedMainLevel.Equals( GameLevel.Level01 ))
			{
				return GameLevel.Level01;
			}
			else
			{
				return GameLevel.Level01;
			}
		}
	}

	public void EnterCheckpoint(CheckpointIdentifier checkpoint)
	{
		currentCheckpoint = checkpoint;
		reachedCheckpoints.Add( checkpoint );
	}

	public void CompleteCurrentLevel()
	{
		lastCompletedMainLevel = currentLevel;

		completedMainLevels.Add( currentLevel );

		persistentCompletedMainLevels.Add( currentLevel );
	}

	/// <summary>
	/// An empty argument list returns true.
	/// </summary>
	public bool HasReachedAllCheckpoints(params CheckpointIdentifier[] checkpoints)
	{
		foreach (var checkpoint in checkpoints)
		{
			if ( !reachedCheckpoints.Contains( checkpoint ) )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// An empty argument list returns false.
	/// </summary>
	public bool HasReachedAnyCheckpoint(params CheckpointIdentifier[] checkpoints)
	{
		foreach (var checkpoint in checkpoints)
		{
			if ( reachedCheckpoints.Contains( checkpoint ) )
			{
				return true;
			}
		}

		return false;
	}

	public void LoadLevel()
	{
		// Throws KeyNotFoundException if currentLevel has no scene name registered in
		// LevelNameConverter.
		Application.LoadLevel( LevelNameConverter.GameLevelToLevelName( currentLevel ) );
	}
}
