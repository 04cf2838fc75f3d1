/*
 * Restores the fourth level from a saved game. On enable it caches the player and the scene's
 * Level04Saver, and when a save with a checkpoint is loading it hides the start slide and defers
 * LoadLevel. LoadLevel maps the current checkpoint to one AutoCompleteTo method; each runs the
 * previous stage first and then moves the player, so the last stage's spawn point is where the
 * player ends up. Door state kept by Level04Saver decides whether the moon door is reopened.
 * Reset, run in the editor, fills the references by object name and creates the spawn points.
 */
using System.Linq;
using UnityEngine;


#region

#endregion

/// <summary>
///     Loads the fourth level and handles some aspects of level serialisation
/// </summary>
public class Level04Loader : LevelLoader
{
	[SerializeField]
	private Level02Event_Slide startSlide;
	[SerializeField]
	private EndlessDrawerAnimated endlessDrawer;
	[SerializeField]
	private GameObject postIntroRoom1PoltergeistEvent;
	[SerializeField]
	private GameObject endlessDrawerBottle;

	[SerializeField]
	private Level04_KitchenEvent_MoveHallway moveHallwayEvent;
	[SerializeField]
	private GameObject starKeyBottle;

	[SerializeField]
	private GameObject moonKeyBottle;
	[SerializeField]
	private DoorBehaviour moonDoor;
	[SerializeField]
	private GameObject moonDoorKeyPart;

	[SerializeField]
	private Transform afterFirstEndlessDrawerSpawnPoint;
	[SerializeField]
	private Transform introRoom1SpawnPoint;
	[SerializeField]
	private Transform moonKeyRoomSpawnPoint;
	[SerializeField]
	private Transform afterEndlessDrawerSpawnPoint;
	[SerializeField]
	private Transform afterKitchenSpawnPoint;

	private Transform player;
	/// <summary>
	/// Found in OnEnable; LevelState reads through it, so it has to be set before any
	/// AutoCompleteTo runs.
	/// </summary>
	private Level04Saver level04Saver;

	private void Reset()
	{
		startSlide = Find.FirstInScene<Level02Event_Slide>();

		endlessDrawer = Find.FirstInScene<EndlessDrawerAnimated>();

		postIntroRoom1PoltergeistEvent = GameObject.Find("Event PostIntro Room 1");
		endlessDrawerBottle = GameObject.Find("04_Bottle_02_HeapSpawn NO HEAP SPAWN");

		moveHallwayEvent = Find.FirstInScene<Level04_KitchenEvent_MoveHallway>();
		// Stores the parent of the key object, which is what AutoCompleteToAfterKitchen switches
		// off.
		starKeyBottle = GameObject.Find("Star Shaped Key").transform.parent.gameObject;

		moonKeyBottle = GameObject.Find("04_Key_Moon").transform.parent.gameObject;
		moonDoor = GameObject.Find("04_Door_Moon").GetComponentInChildren<DoorBehaviour>();
		// GameObject.Find only returns active objects, and this part is switched on later with
		// SetActive(true). It is taken from Find.AllGameObjectsInScene instead, and First throws
		// if no object is named MoonDoor_06.
		moonDoorKeyPart = Find.AllGameObjectsInScene().First(go => go.name == "MoonDoor_06");

		GenerateSpawnPoints();

		if (SceneReset != null) SceneReset(GameLevel.Level04);
	}

	/// <summary>
	/// Reads the saver's state on each access rather than keeping a copy, so it sees whatever the
	/// saver holds when LoadLevel runs.
	/// </summary>
	private Level04Saver.LevelState LevelState
	{
		get { return level04Saver.CurrentLevelState; }
	}

	private void GenerateSpawnPoints()
	{
		afterFirstEndlessDrawerSpawnPoint = MakeGameObject("Spawn After First Endless Drawer", new Vector3(-10.64f, -1.41f, 12.73f), new Vector3(0, -90f, 0));
		introRoom1SpawnPoint = MakeGameObject("Spawn Post Intro Room 1", new Vector3(-19.46f, -0.75f, 10.58f), new Vector3(0, 120f, 0));
		moonKeyRoomSpawnPoint = MakeGameObject("Spawn Moon Key Room", new Vector3(-16.71f, -2.65f, 6.83f), new Vector3(0, 45f, 0));
		afterEndlessDrawerSpawnPoint = MakeGameObject("Spawn After Endless Drawer", new Vector3(-7.16f, -1.45f, -2.81f), new Vector3(0, 135f, 0));
		afterKitchenSpawnPoint = MakeGameObject("Spawn After Kitchen", new Vector3(-6.1f, -1.5f, -6.77f), new Vector3(0, -90, 0));
	}

	private Transform MakeGameObject(string name, Vector3 position, Vector3 eulerAngles)
	{
		var t = transform.Find(name);
		if (t)
		{
			return t;
		}

		var go = new GameObject(name)
		{
			transform =
			{
				parent = transform,
				position = position,
				eulerAngles = eulerAngles
			}
		};

		return go.transform;
	}

	public override GameLevel CurrentLevel
	{
		get { return GameLevel.Level04; }
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		player = AssetManager.Player.transform;

		level04Saver = Find.FirstInScene<Level04Saver>();
		ReferenceVerifier.VerifyAllReferences(this);

		// Loading with no checkpoint does nothing here; not loading records Level04 with no
		// checkpoint and saves the game.
		if (GameStateSerializer.IsCurrentlyLoading)
		{
			if (GameProgress.currentProgress.currentCheckpoint != CheckpointIdentifier.None)
			{
				startSlide.gameObject.SetActive(false);
				//Note: By deferring the loading of the level and not using a subroutine we don't get the overhead of the subroutine
				DelayedExecution.AddDelayedCallback(0.0f, LoadLevel);
			}
		}
		else
		{
			//Only occurs if we're loading this level by changing scenes from the editor window or directly from another level
			GameProgress.currentProgress.currentLevel = GameLevel.Level04;
			GameProgress.currentProgress.currentCheckpoint = CheckpointIdentifier.None;
			//Save the game with the latest info
			GameFileSerializer.SaveCurrentGame();
		}

		if (ScenePreloaded != null) ScenePreloaded(GameLevel.Level04);
	}

	private void LoadLevel()
	{
		SavableCheckpoint.PrepareSavableCheckpoint();

		GameProgress progress = GameProgress.currentProgress;
		LoadCheckpointProgress(progress);

		if (SceneLoaded != null) SceneLoaded(GameLevel.Level04);
	}

	/// <summary>
	/// Uses only currentCheckpoint, unlike the third level's loader, which also reads
	/// reachedCheckpoints; an unlisted checkpoint, including None, leaves the scene as it is.
	/// </summary>
	private void LoadCheckpointProgress(GameProgress progress)
	{
		switch (progress.currentCheckpoint)
		{
			// For example, Level04AfterKitchen runs AfterEndlessDrawer, MoonKeyRoom, IntroRoom1
			// and AfterFirstEndlessDrawer in turn, calling SpawnPlayer five times; the final move
			// to afterKitchenSpawnPoint wins.
			case CheckpointIdentifier.Level04AfterKitchen:
				AutoCompleteToAfterKitchen();
				break;

			case CheckpointIdentifier.Level04AfterEndlessDrawer:
				AutoCompleteToAfterEndlessDrawer();
				break;

			case CheckpointIdentifier.Level04MoonKeyRoom:
				AutoCompleteToMoonKeyRoom();
				break;

			case CheckpointIdentifier.Level04PostIntroRoom1:
				AutoCompleteToIntroRoom1();
				break;

			case CheckpointIdentifier.Level04AfterFirstEndlessDrawer:
				AutoCompleteToAfterFirstEndlessDrawer();
				break;
		}
	}

	private void AutoCompleteToAfterFirstEndlessDrawer()
	{
		SpawnPlayer(afterFirstEndlessDrawerSpawnPoint);

		endlessDrawer.AutoCompleteFirstBlocker();
		endlessDrawerBottle.SetActive(false); //The bottle that required the interaction to spawn
	}

	private void AutoCompleteToIntroRoom1()
	{
		AutoCompleteToAfterFirstEndlessDrawer();
		SpawnPlayer(introRoom1SpawnPoint);

		postIntroRoom1PoltergeistEvent.SetActive(false); //bottle spawns and light breaks if the player has these particular memories
	}

	private void AutoCompleteToMoonKeyRoom()
	{
		AutoCompleteToIntroRoom1();

		// The moon key bottle is hidden if the key is held or the door was already opened. An
		// opened door also gets its key part shown and its key lock cleared, and it is pushed open
		// through OpenDoorWithPhysics.
		if (Inventory.HasItem(InventoryItem.Level4MoonShapedKey))
			moonKeyBottle.SetActive(false);



		if (LevelState.hasOpenedMoonKeyDoor)
		{
		    moonKeyBottle.SetActive(false);
            moonDoorKeyPart.SetActive(true);
           moonDoor.IsLockedWithKey = false;
            moonDoor.OpenDoorWithPhysics(10.0f);
		}

        SpawnPlayer(moonKeyRoomSpawnPoint);
	}

	private void AutoCompleteToAfterEndlessDrawer()
	{
		AutoCompleteToMoonKeyRoom();
		endlessDrawer.AutoCompleteSecondBlocker();


		SpawnPlayer(afterEndlessDrawerSpawnPoint);
	}

	private void AutoCompleteToAfterKitchen()
	{
		AutoCompleteToAfterEndlessDrawer();
		moveHallwayEvent.AutoComplete();
		starKeyBottle.SetActive(false); //bottle that spills the key after the player completes an interaction - also the hallway blocker has precedence for opening the * door so the bottle will never spawn

		// Switches off the object two levels above the endless drawer, along with everything
		// beneath it.
		endlessDrawer.transform.parent.parent.gameObject.SetActive(false);

		SpawnPlayer(afterKitchenSpawnPoint);
	}

	/// <summary>
	/// Copies world position and Euler angles from the spawn point.
	/// </summary>
	private void SpawnPlayer(Transform spawnPoint)
	{
		player.position = spawnPoint.position;
		player.eulerAngles = spawnPoint.eulerAngles;
	}
}
