/*
 * Restores Level02 to match saved progress, driven mostly by which seesaw owls have been picked
 * up. Reset collects scene references and creates three spawn-point children. In OnEnable, loading
 * a save that has a checkpoint hides the starting slide and its audio, reads the owl states, may
 * hide day lighting, and defers LoadLevel. A fresh start records Level02 with no checkpoint and
 * saves. LoadLevel hands the owl state to the seesaw event, completes the gated events, then
 * positions the player.
 */
using System.Linq;
using UnityEngine;

public class Level02Loader : LevelLoader
{
	[SerializeField]
	private Level02EventShedLock shedEvent;

	[SerializeField]
	private Level02Event_OpenPlaygroundEvent openPlaygroundEvent;
	
	[SerializeField]
	private Level02Event_Slide startingSlide;

	[SerializeField]
	private Level02Event_Seesaw seesawEvent;
	
	[SerializeField]
	private Level02EventMazeEntranceClose mazeEntrance;

	[SerializeField]
	private Collider[] chestEventBranchColliders;
	
	[SerializeField]
	private Transform playerInsideShedSpawnPosition;
	
	[SerializeField]
	private Transform playerNearSeesawSpawnPosition;
	
	[SerializeField]
	private Transform playerNearSmallSlideSpawnPosition;
	
	private Transform player;
	/// <summary>
	/// Set only on the loading path, which is also the only path that calls LoadLevel.
	/// </summary>
	private Level02Event_Seesaw.Owls seesawOwls;
	private GameObject lightingDay;
	private GameObject startSlideAudio;

	public override GameLevel CurrentLevel
	{
		get { return GameLevel.Level02; }
	}

	void Reset()
	{
		shedEvent = Find.FirstInScene<Level02EventShedLock>();
		// LINQ First throws InvalidOperationException if no slide's full path contains that name.
		startingSlide = Find.InScene<Level02Event_Slide>().First( slide => slide.transform.GetFullPath().Contains("Entrance_Pipe_Slide_Long_2" ) );
		seesawEvent = Find.FirstInScene<Level02Event_Seesaw>();
		// Collects every collider with this exact name. If none match, the array is empty and no
		// branches are disabled later.
		chestEventBranchColliders = Find.InScene<Collider>().Where( col => col.name == "Branch collider" ).ToArray();
		var mazeEntranceObject = GameObject.Find( "GameLogic/EventSystem_Level02/Event Close Maze Entrance Gate/EventTriggers/ActivationTrigger" );

		// This is the only lookup here with a null check. If the path is missing, mazeEntrance
		// stays unassigned.
		if (mazeEntranceObject != null)
		{
			mazeEntrance = mazeEntranceObject.GetComponent<Level02EventMazeEntranceClose>();
		}

		playerInsideShedSpawnPosition = MakeGameObject("Player Inside Shed Spawn", new Vector3( -14.2f, 0.3f, -10.1f ), new Vector3( 0.0f, 29.0f, 0.0f));
		playerNearSeesawSpawnPosition = MakeGameObject("Player Near Seesaw Spawn", new Vector3( -3.6f, 1.2f, -12.2f ), new Vector3( 0.0f, -40.0f, 0.0f));
		playerNearSmallSlideSpawnPosition = MakeGameObject("Player Near Small Slide Spawn", new Vector3( -10.9f, 0.3f, -2.8f ), new Vector3( 0.0f, 170.0f, 0.0f));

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
		lightingDay = GameObject.Find( "Lighting Day" );
		startSlideAudio = GameObject.Find( "Kid SLide start" );

		ReferenceVerifier.VerifyAllReferences( this, ReferenceVerifier.VariableMode.All );

		if ( GameStateSerializer.IsCurrentlyLoading )
		{
			if (GameProgress.currentProgress.currentCheckpoint != CheckpointIdentifier.None)
			{
				startingSlide.gameObject.SetActive( false );
				startSlideAudio.SetActive( false );
				seesawOwls = GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.level2Owls;

				// Any owl state other than NotPickedUp counts as progress.
				if (seesawOwls.shedOwl.state != Level02Event_Seesaw.OwlState.NotPickedUp)
				{ // Hide day time when the shed has been unlocked. All playtesters have reacted to the sudden turn of day time
					// they even mentioned it when they first came to that area. 
					lightingDay.SetActive( false );
				}

				// This lets the intro use the correct path to load the correct level
				DelayedExecution.AddDelayedCallback( 0f, LoadLevel, false, DelayedExecution.Mode.Normal );
			}
		}
		else
		{
			GameProgress.currentProgress.currentLevel = CurrentLevel;
			GameProgress.currentProgress.currentCheckpoint = CheckpointIdentifier.None;
			GameFileSerializer.SaveCurrentGame();
		}

		if ( ScenePreloaded != null )
		{
			ScenePreloaded( CurrentLevel );
		}
	}

	private void LoadLevel()
	{
		SavableCheckpoint.PrepareSavableCheckpoint();
		// The state is pushed into the event and then read back, so later steps use the event's
		// own state object rather than the deserialized one.
		seesawEvent.RestoreSerializedState( seesawOwls );
		seesawOwls = seesawEvent.GetSerializedState();

		var progress = GameProgress.currentProgress;
		// Events are completed before the player is placed.
		ApplyProgress(progress);
		SpawnPlayer(progress);

		if ( SceneLoaded != null )
		{
			SceneLoaded( CurrentLevel );
		}
	}

	private void ApplyProgress(GameProgress progress)
	{
		// The shed owl gates both the shed lock and the playground opening.
		if (seesawOwls.shedOwl.state != Level02Event_Seesaw.OwlState.NotPickedUp)
		{
			shedEvent.CompleteEventImmediately();
			openPlaygroundEvent.CompleteEventImmediately();
		}

		if (seesawOwls.mazeOwl.state != Level02Event_Seesaw.OwlState.NotPickedUp)
		{
			mazeEntrance.CompleteEventImmediately();
		}

		if (seesawOwls.treeChestOwl.state != Level02Event_Seesaw.OwlState.NotPickedUp)
		{
			// Turning off the branch colliders stands in for the completed tree-chest event.
			foreach (var chestColl in chestEventBranchColliders)
			{
				chestColl.enabled = false;
			}
		}
	}

	private void SpawnPlayer(GameProgress progress)
	{
		// Level02Shed matches neither of the following branches, so this placement is not
		// overwritten.
		if (progress.currentCheckpoint == CheckpointIdentifier.Level02Shed)
		{
			player.position = playerInsideShedSpawnPosition.position;
			player.rotation = playerInsideShedSpawnPosition.rotation;
		}

		if (progress.currentCheckpoint == CheckpointIdentifier.Level02NearSmallSlide)
		{
			SpawnNearSmallSlide();
		}
		else if (progress.currentCheckpoint == CheckpointIdentifier.Level02NearSeesaw)
		{
			player.position = playerNearSeesawSpawnPosition.position;
			player.rotation = playerNearSeesawSpawnPosition.rotation;
		}
	}

	/// <summary>
	/// Faces the first owl not yet picked up, checked in the order carousel, tree chest, maze. For
	/// example, if the carousel owl is taken but the tree-chest owl is not, the player faces the
	/// tree-chest item. If all are taken, the spawn point's rotation is used.
	/// </summary>
	private void SpawnNearSmallSlide()
	{
		player.position = playerNearSmallSlideSpawnPosition.position;
		
		Vector3 lookAtPos;
		
		if (seesawOwls.playgroundCarouselOwl.state == Level02Event_Seesaw.OwlState.NotPickedUp)
		{
			lookAtPos = seesawOwls.playgroundCarouselOwl.clickableItem.transform.position;
		}
		else if (seesawOwls.treeChestOwl.state == Level02Event_Seesaw.OwlState.NotPickedUp)
		{
			lookAtPos = seesawOwls.treeChestOwl.clickableItem.transform.position;
		}
		else if (seesawOwls.mazeOwl.state == Level02Event_Seesaw.OwlState.NotPickedUp)
		{
			lookAtPos = seesawOwls.mazeOwl.clickableItem.transform.position;
		}
		else
		{
			player.rotation = playerNearSmallSlideSpawnPosition.rotation;
			return;
		}
		
		// Using the player's own height makes LookAt turn only around the vertical axis.
		lookAtPos.y = player.position.y;
		player.LookAt(lookAtPos);
	}
	

}
