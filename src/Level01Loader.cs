/*
 * Restores Level01 to match saved progress. Reset collects scene references by name or path and
 * creates three spawn-point children. In OnEnable, loading a save that has a checkpoint takes
 * level1State from the loading serializer and defers LoadLevel. A fresh start instead records
 * Level01 with no checkpoint and saves. LoadLevel skips the intro, then moves the player and
 * auto-completes earlier events according to the reached checkpoints and the two LevelState flags.
 */
using UnityEngine;

public class Level01Loader : LevelLoader
{
	[SerializeField]
	private Level01EventIntroV2 introEvent;

	[SerializeField]
	private GameObject washingMachineEvent;

	[SerializeField]
	private TeddyLight3 teddyLight;

	[SerializeField]
	private SkinnedMeshRenderer teddyMeshOnKid;

	[SerializeField]
	private Level01SpawnFruitbowl kitchenFruitBowlEvent;

	[SerializeField]
	private GameObject livingRoomThunderEvent;

	[SerializeField]
	private GameObject kitchenBowlFallingFromKitchenIslandEvent;
	
	[SerializeField]
	private DoorBehaviour kitchenDoor;

	[SerializeField]
	private GameObject hallwayLightning;

	[SerializeField]
	private GameObject parentBedroomEnterTrigger;

	[SerializeField]
	private DoorBehaviour cupboardToMotherBedroomDoor;

	[SerializeField]
	private Level01MainEventParentRoom parentRoomEvent;

	[SerializeField]
	private Level01_LivingroomJumpScare haraldEvent;

	[SerializeField]
	private DoorBehaviour motherBedroomDoor;

	[SerializeField]
	private Transform stairsSpawnPoint;

	[SerializeField]
	private Transform hallwaySpawnPoint;

	[SerializeField]
	private Transform motherBedroomSpawnPoint;

	private GameObject lightOutsideKidRoom;
	private Transform player;
	/// <summary>
	/// Replaced by the saved state when loading or by RestoreSerializedState. The event callbacks
	/// write into whichever instance is in place when they fire.
	/// </summary>
	private LevelState levelState = new LevelState();

	public LevelState CurrentLevelState
	{
		get { return levelState; }
	}

	public override GameLevel CurrentLevel
	{
		get { return GameLevel.Level01; }
	}

	/// <summary>
	/// The lookups depend on exact hierarchy names and paths, so renaming those scene objects
	/// breaks this setup.
	/// </summary>
	void Reset()
	{
		introEvent = Find.FirstInScene<Level01EventIntroV2>();
		washingMachineEvent = GameObject.Find("15 Washing Room, Teddy In Washing Machine");
		teddyLight = AssetManager.Player.GetComponent<TeddyLight3>();
		teddyMeshOnKid = AssetManager.Player.transform.Find("TeddyMesh").GetComponent<SkinnedMeshRenderer>();
		kitchenFruitBowlEvent = Find.FirstInScene<Level01SpawnFruitbowl>();
		livingRoomThunderEvent = GameObject.Find("25 Living Room, Thunder");
		kitchenBowlFallingFromKitchenIslandEvent = GameObject.Find("32 Kitchen, Bowl Falling");
		kitchenDoor = GameObject.Find("Area Kitchen/Modules Kitchen/01_Module_Door_WithFrame_L/Door_Position_Parent2/Door Interactable").GetComponent<DoorBehaviour>();
		hallwayLightning = GameObject.Find("40 Hallway, Lightning");
		parentBedroomEnterTrigger = GameObject.Find("ParentBedroomEnterTrigger");
		cupboardToMotherBedroomDoor = GameObject.Find("Area Kitchen/Modules Kitchen/01_Module_DoorFrame WalkinClosetDoor/Door_Position_Parent2/Closet_Ribbed_Door_L").GetComponent<DoorBehaviour>();
		parentRoomEvent = Find.FirstInScene<Level01MainEventParentRoom>();
		haraldEvent = Find.FirstInScene<Level01_LivingroomJumpScare>();
		haraldEvent = GameObject.Find("Gamelogic/Events/100 Living Room, Lightning, Shadowbeing").transform.Find("100 Living Room, Lightning, Shadowbeing Trigger").GetComponent<Level01_LivingroomJumpScare>();
		motherBedroomDoor = GameObject.Find("Area ParentsBedroom/Modules ParentBedroom/01_Module_Door_WithFrame_R/Door_Position_Parent/Door Interactable").GetComponent<DoorBehaviour>();

		// Position is set after parenting, so these coordinates are world-space no matter where
		// the loader sits.
		stairsSpawnPoint = MakeGameObject("Stairs Spawn Point", new Vector3( 10.6f, 0.2f, -1.5f ), new Vector3( 0, -30.0f, 0.0f));
		hallwaySpawnPoint = MakeGameObject("Hallway Spawn Point", new Vector3( -0.9f, 0.0f, 11.1f ), new Vector3( 0.0f, 80.0f, 0.0f));
		motherBedroomSpawnPoint = MakeGameObject("Mother Bedroom Spawn Point", new Vector3( 5.4f, 0.0f, 15.0f ), new Vector3( 0.0f, -90.0f, 0.0f));

		if ( SceneReset != null )
		{
			SceneReset( CurrentLevel );
		}
	}

	Transform MakeGameObject(string name, Vector3 position, Vector3 eulerAngles)
	{
		var go = new GameObject( name ).transform;
		go.parent = transform;
		go.position = position;
		go.eulerAngles = eulerAngles;
		return go;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		player = AssetManager.Player.transform;
		lightOutsideKidRoom = GameObject.Find( "Hallway Ambient Boost Light" );

		// After the first swap the name already matches, so later enables keep the stored child.
		if ( livingRoomThunderEvent.name != "EventNode_02_Trigger" )
		{
			livingRoomThunderEvent = livingRoomThunderEvent.FindChild("EventNode_02_Trigger");
		}

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);

		if ( GameStateSerializer.IsCurrentlyLoading )
		{
			// When loading with checkpoint None, the default levelState stays and LoadLevel is
			// never called, so the level plays from its start.
			if (GameProgress.currentProgress.currentCheckpoint != CheckpointIdentifier.None)
			{
				// This is a reference assignment, so the completion callbacks below mutate the
				// serializer's own state object.
				levelState = GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.level1State;

				// This lets the intro use the correct path to load the correct level
				DelayedExecution.AddDelayedCallback( 0f, LoadLevel, false, DelayedExecution.Mode.Normal );
			}
		}
		else
		{
			// A fresh entry overwrites the level, clears any checkpoint and saves at once, so a
			// later load starts here.
			GameProgress.currentProgress.currentLevel = CurrentLevel;
			GameProgress.currentProgress.currentCheckpoint = CheckpointIdentifier.None;
			GameFileSerializer.SaveCurrentGame();
		}

		// Writes go through CurrentLevelState rather than a captured object, so they reach the
		// state that is current when the event completes.
		parentRoomEvent.EventCompletedCallback += delegate
		{
			CurrentLevelState.hasCompletedMotherBedroomEvent = true;
		};

		haraldEvent.EventCompletedCallback += delegate
		{
			CurrentLevelState.hasSpawnedHarald = true;
		};

		if ( ScenePreloaded != null )
		{
			ScenePreloaded( CurrentLevel );
		}
	}

	public void LoadLevel()
	{
		// The intro is skipped and the teddy enabled before checkpoint progress is applied.
		SavableCheckpoint.PrepareSavableCheckpoint();
		introEvent.SkipIntro();
		teddyLight.canBeUsed = true;
		teddyMeshOnKid.enabled = true;
		washingMachineEvent.SetActive(false);

		var progress = GameProgress.currentProgress;
		LoadCheckpointProgress( progress );

		if ( SceneLoaded != null )
		{
			SceneLoaded( CurrentLevel );
		}
	}

	void LoadCheckpointProgress( GameProgress progress )
	{
		// Only these three checkpoints move the player. Any other value leaves the player where
		// the scene placed them.
		switch (progress.currentCheckpoint)
		{
			case CheckpointIdentifier.Level01MotherBedroom:
				SpawnPlayer(motherBedroomSpawnPoint);
				break;
			case CheckpointIdentifier.Level01Hallway:
				SpawnPlayer(hallwaySpawnPoint);
				break;
			case CheckpointIdentifier.Level01FirstFloorStairs:
				SpawnPlayer(stairsSpawnPoint);
				break;
		}

		// AutoCompleteToMotherBedroom already runs the hallway steps, so else-if avoids repeating
		// them. For example, if both Hallway and MotherBedroom were reached, only the mother
		// bedroom branch runs.
		if (progress.reachedCheckpoints.Contains( CheckpointIdentifier.Level01MotherBedroom ))
		{
			AutoCompleteToMotherBedroom();
		}
		else if (progress.reachedCheckpoints.Contains( CheckpointIdentifier.Level01Hallway ))
		{
			AutoCompleteToHallway();
		}

		// This check is independent of the two branches above and depends only on whether the
		// stairs checkpoint was reached.
		if (progress.reachedCheckpoints.Contains( CheckpointIdentifier.Level01FirstFloorStairs ))
		{
			lightOutsideKidRoom.SetActive(false);
		}

		// This depends on the saved flag, not on a checkpoint. The door is cleared on all three
		// lock properties, and the event component is destroyed after AutoComplete so it cannot
		// run again.
		if (CurrentLevelState.hasCompletedMotherBedroomEvent)
		{
			motherBedroomDoor.IsLockedWithKey = false;
			motherBedroomDoor.IsLocked = false;
			motherBedroomDoor.Openable = true;
			parentRoomEvent.AutoComplete();
			Destroy( parentRoomEvent );
		}

		// The trigger and the event are hidden only when both flags are set.
		if (CurrentLevelState.hasCompletedMotherBedroomEvent
		    && CurrentLevelState.hasSpawnedHarald)
		{
			parentBedroomEnterTrigger.gameObject.SetActive( false );
			haraldEvent.gameObject.SetActive( false );
		}
	}

	private void SpawnPlayer(Transform spawnPoint)
	{
		player.position = spawnPoint.position;
		player.rotation = spawnPoint.rotation;
	}

	private void AutoCompleteToHallway()
	{
		kitchenFruitBowlEvent.CompleteEvent();
		livingRoomThunderEvent.SetActive(false);
		kitchenBowlFallingFromKitchenIslandEvent.SetActive(false);
		kitchenDoor.IsLocked = false;
	}

	private void AutoCompleteToMotherBedroom()
	{
		AutoCompleteToHallway();
		hallwayLightning.SetActive(false);
		parentBedroomEnterTrigger.SetActive(false);
		cupboardToMotherBedroomDoor.IsLocked = false;
		kitchenDoor.IsLocked = false;
	}
	
	/// <summary>
	/// Returns the live state object that the completion callbacks update.
	/// </summary>
	public LevelState GetSerializableState()
	{
		return levelState;
	}
	
	/// <summary>
	/// Replaces the state object outright. Callbacks subscribed earlier then write into this new
	/// instance.
	/// </summary>
	public void RestoreSerializedState(LevelState levelState)
	{
		this.levelState = levelState;
	}

	[System.Serializable]
	public class LevelState
	{
		public bool hasCompletedMotherBedroomEvent;
		public bool hasSpawnedHarald;
	}
}
