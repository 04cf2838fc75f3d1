/*
 * Restores the third level from a saved game. On enable it decides whether a save is being loaded,
 * shows or hides the two saved wing-end checkpoints according to puzzle progress, and defers
 * LoadLevel. LoadLevel restores the puzzle from the saved pieces and moves the player to the
 * current checkpoint's spawn point. It then replays the furthest reached checkpoint through a
 * chain of AutoCompleteTo methods, each of which runs the earlier stage first. Reset, run in the
 * editor, fills the serialized references by looking objects up by name and creates the spawn
 * points under the loader, while inventory pickups during play switch the wing-end checkpoints
 * back on.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;


#region

#endregion

/// <summary>
///     Loads the third level and handles the some aspects of level serialisation
/// </summary>
public class Level03Loader : LevelLoader
{
    [SerializeField]
    private Level02Event_Slide startSlide;
    [SerializeField]
    private Level03Event_Puzzle puzzleEvent;
    [SerializeField]
    private Level03Event_PaintingFade[] leftWingPaintingFaders;
    [SerializeField]
    private Level03Event_PaintingFade[] rightWingPaintingFaders;
    [SerializeField]
    private Level03Event_PaintingFade[] libraryWingPaintingFaders;

    [SerializeField]
    private MeshRenderer leftWingPainting;
    [SerializeField]
    private MeshRenderer rightWingPainting;
    [SerializeField]
    private MeshRenderer libraryWingPainting;

    [SerializeField]
    private DoorBehaviour masterBedroomAirDuct;

    [SerializeField]
    private EventKeyObjectPickup keyObjectPickupEvent;
    [SerializeField]
    private GameObject[] endOfLevelTriggers;

    [SerializeField]
    private GameObject hydaIslandKey;
    [SerializeField]
    private GameObject[] planksOutsideHydaIslandStorage;

    [SerializeField]
    private Transform leftWingStartSpawnPoint;
    [SerializeField]
    private Transform leftWingMidSpawnPoint;

    [SerializeField]
    private Transform leftWingEndSpawnPoint;
    [SerializeField]
    private Transform rightWingStartSpawnPoint;
    [SerializeField]
    private Transform wellSpawnPoint;
    [SerializeField]
    private Transform hydaIslandSpawnPoint;
    [SerializeField]
    private Transform rightWingEndSpawnPoint;
    [SerializeField]
    private Transform libraryStartSpawnPoint;
    [SerializeField]
    private Transform libraryEndSpawnPoint;

    [SerializeField]
    private SavableCheckpoint leftWingEnd;
    [SerializeField]
    private SavableCheckpoint rightWingEnd;

    /// <summary>
    /// Set in OnEnable before LoadLevel is scheduled, since SpawnPlayer moves it.
    /// </summary>
    private Transform player;
    /// <summary>
    /// Stays null unless a save with a checkpoint is loading, and null is what makes OnEnable
    /// switch off both wing-end checkpoints.
    /// </summary>
    private InventoryItem[] puzzleCompletedItems;

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset. Every lookup here is
    /// by object name, and GameObject.Find returns null for a missing or inactive object, so a
    /// chained .transform or GetComponent call then throws.
    /// </summary>
    private void Reset()
    {
        startSlide = Find.FirstInScene<Level02Event_Slide>();

        puzzleEvent = Find.FirstInScene<Level03Event_Puzzle>();

        // Keeps only children whose names start with the trigger prefix; a matching child without
        // the component leaves a null entry in the array.
        leftWingPaintingFaders =
            GameObject.Find("LeftWing Painting")
                .transform.GetAllChildren()
                .Where(child => child.name.StartsWith("LeftWing Painting Trigger "))
                .Select(child => child.GetComponent<Level03Event_PaintingFade>())
                .ToArray();

        rightWingPaintingFaders =
            GameObject.Find("RightWing Painting")
            .transform.GetAllChildren()
            .Where(child => child.name.StartsWith("RightWing Painting Trigger "))
            .Select(child => child.GetComponent<Level03Event_PaintingFade>())
            .ToArray();


        libraryWingPaintingFaders =
            GameObject.Find("Library Painting")
            .transform.GetAllChildren()
            .Where(child => child.name.StartsWith("Library Painting Trigger "))
            .Select(child => child.GetComponent<Level03Event_PaintingFade>())
            .ToArray();

        leftWingPainting = GameObject.Find("03_LeftWing_Painting_Canvas").GetComponent<MeshRenderer>();
        rightWingPainting = GameObject.Find("03_RightWing_Painting_Canvas").GetComponent<MeshRenderer>();
        libraryWingPainting = GameObject.Find("03_Library_Painting_Canvas").GetComponent<MeshRenderer>();

        leftWingEnd = GameObject.Find("Checkpoint_Saved Leftwing End").GetComponent<SavableCheckpoint>();
        rightWingEnd = GameObject.Find("Checkpoint_Saved RightWing End").GetComponent<SavableCheckpoint>();

        keyObjectPickupEvent = Find.FirstInScene<EventKeyObjectPickup>();
        // Built from six separate lookups, so a name that is not found leaves a null slot rather
        // than a shorter array.
        endOfLevelTriggers = new []
        {
            GameObject.Find("Teddy Enter Memory Field VA Trigger"),
            GameObject.Find("Imagination Sphere"),
             GameObject.Find("Mom Memory Field VA Trigger"),
              GameObject.Find("Music box img field"),
               GameObject.Find("mom triger 03"),
                  GameObject.Find("Teddy Memory Sighting VA Trigger")
        };

        // A slash-separated name makes GameObject.Find walk the hierarchy as a path from a root
        // object.
        hydaIslandKey = GameObject.Find("Gamelogic/Events/Event HydaForest Gate/Event Objects/03_HydaForest_Key Animator Parent");


        GenerateSpawnPoints();

        if (SceneReset != null) SceneReset(GameLevel.Level03);
    }

    private void GenerateSpawnPoints()
    {
        // Positions and angles are world-space values. A yaw of 280 - 360 is -80 degrees, the same
        // heading as 280.
        leftWingStartSpawnPoint = MakeGameObject("Left Wing Start Spawn Point", new Vector3(-11.4f, 0, 0.2f), new Vector3(0, 280 - 360, 0));

        leftWingMidSpawnPoint = MakeGameObject("Left Wing Mid Spawn Point", new Vector3(-17.25f, 1, 19.25f), new Vector3(0, 280 - 360, 0));

        leftWingEndSpawnPoint = MakeGameObject("Left Wing End Spawn Point", new Vector3(-4.8f, 0.5f, 0), new Vector3(0, 90, 0));

        rightWingStartSpawnPoint = MakeGameObject("Right Wing Start Spawn Point", new Vector3(10.5f, 0, 0), new Vector3(0, 90, 0));

        wellSpawnPoint = MakeGameObject("Well Spawn Point", new Vector3(31.58f, 0.2f, -0.1f), new Vector3(0, 133, 0.082f));

        hydaIslandSpawnPoint = MakeGameObject("Hyda Island Spawn Point", new Vector3(12.2f, 0, -31.4f), new Vector3(0, 135f, 0f));

        rightWingEndSpawnPoint = MakeGameObject("Right Wing End Spawn Point", new Vector3(6f, 0.5f, 0), new Vector3(0, -90, 0));

        libraryStartSpawnPoint = MakeGameObject("Library Start Spawn Point", new Vector3(0.1f, 0.3f, 8.5f), new Vector3(0, 0, 0));
        libraryEndSpawnPoint = MakeGameObject("Library End Spawn Point", new Vector3(3, 0, 34.5f), new Vector3(0, 350, 0));
    }


    /// <summary>
    /// Returns an existing direct child with this name untouched, so running Reset again neither
    /// duplicates spawn points nor resets their placement; only a missing one is created.
    /// </summary>
    private Transform MakeGameObject(string name, Vector3 position, Vector3 eulerAngles)
    {
        var t = transform.Find(name);
        if (t)
        {
            return t;
        }

        // The nested initializer sets the parent first and then the world position and rotation,
        // so the given values stay in world space wherever the loader sits.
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
        get { return GameLevel.Level03; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        player = AssetManager.Player.transform;

        ReferenceVerifier.VerifyAllReferences(this);

        // There are three outcomes. Loading with a checkpoint hides the start slide, reads the
        // saved puzzle pieces and hands LoadLevel to DelayedExecution with zero delay. Loading
        // with no checkpoint does nothing here. Not loading records Level03 with no checkpoint and
        // saves the game.
        if (GameStateSerializer.IsCurrentlyLoading)
        {
            if (GameProgress.currentProgress.currentCheckpoint != CheckpointIdentifier.None)
            {
                startSlide.gameObject.SetActive(false);
                //Load the puzzle state from the game loading serializer
                puzzleCompletedItems = GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.level3CompletedPuzzlePieces;

                //Note: By deferring the loading of the level and not using a subroutine we don't get the overhead of the subroutine
                DelayedExecution.AddDelayedCallback(0f, LoadLevel);
            }
        }
        else
        {
            //Only occurs if we're loading this level by changing scenes from the editor window or directly from another level
            GameProgress.currentProgress.currentLevel = GameLevel.Level03;
            GameProgress.currentProgress.currentCheckpoint = CheckpointIdentifier.None;
            //Save the game with the latest info
            GameFileSerializer.SaveCurrentGame();
        }

        // With no saved pieces, both wing-end checkpoints start off. Otherwise each stays on only
        // if its pickup is among the saved pieces or already in the inventory. For example, saved
        // pieces holding only Level3LeftWingPickup and an inventory without the right pickup leave
        // LeftWingEnd on and RightWingEnd off.
        if (puzzleCompletedItems == null)
        {
            leftWingEnd.gameObject.SetActive(false);
            rightWingEnd.gameObject.SetActive(false);
        }
        else
        {
            if (!(puzzleCompletedItems.Contains(InventoryItem.Level3LeftWingPickup) || (Inventory.HasItem(InventoryItem.Level3LeftWingPickup))))
                leftWingEnd.gameObject.SetActive(false);
            if (!(puzzleCompletedItems.Contains(InventoryItem.Level3RightWingPickup) || (Inventory.HasItem(InventoryItem.Level3RightWingPickup))))
                rightWingEnd.gameObject.SetActive(false);
        }

        // The handler is removed again in OnDisable.
        Inventory.ItemAdded += InventoryItemAdded;

        // ScenePreloaded is raised on every enable, loading or not; SceneLoaded is raised only
        // from LoadLevel.
        if (ScenePreloaded != null) ScenePreloaded(CurrentLevel);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // On a scene unload the inventory can be gone first.
        if (Singleton<Inventory>.Instance != null)
            Inventory.ItemAdded -= InventoryItemAdded;
    }

    /// <summary>
    /// Turns a wing-end checkpoint back on when its pickup enters the inventory during play,
    /// undoing the gating in OnEnable; any other item is ignored.
    /// </summary>
    private void InventoryItemAdded(InventoryItem item)
    {
        if (item == InventoryItem.Level3LeftWingPickup)
            leftWingEnd.gameObject.SetActive(true);
        if (item == InventoryItem.Level3RightWingPickup)
            rightWingEnd.gameObject.SetActive(true);
    }

    /// <summary>
    /// PrepareSavableCheckpoint runs first, and the puzzle is restored before the player is moved
    /// and earlier stages are auto-completed; SceneLoaded is raised last.
    /// </summary>
    private void LoadLevel()
    {

        SavableCheckpoint.PrepareSavableCheckpoint();

        //Restore the puzzle state
        puzzleEvent.RestoreSerializedState(puzzleCompletedItems);
        GameProgress progress = GameProgress.currentProgress;
        LoadCheckpointProgress(progress);

        if (SceneLoaded != null) SceneLoaded(GameLevel.Level03);
    }

    /// <summary>
    /// The switch places the player from progress.currentCheckpoint, while the else-if chain reads
    /// progress.reachedCheckpoints, so position and restored world state can come from different
    /// checkpoints.
    /// </summary>
    private void LoadCheckpointProgress(GameProgress progress)
    {
        // Any checkpoint not listed, including None, leaves the player's position unchanged.
        switch (progress.currentCheckpoint)
        {
            case CheckpointIdentifier.Level03LibraryEnd:
                SpawnPlayer(libraryEndSpawnPoint);
                break;

            case CheckpointIdentifier.Level03LibraryStart:
                SpawnPlayer(libraryStartSpawnPoint);
                break;

            case CheckpointIdentifier.Level03RightWingEnd:
                SpawnPlayer(rightWingEndSpawnPoint);
                break;

            case CheckpointIdentifier.Level03HydaIsland:
                SpawnPlayer(hydaIslandSpawnPoint);
                break;

            case CheckpointIdentifier.Level03Well:
                SpawnPlayer(wellSpawnPoint);
                break;

            case CheckpointIdentifier.Level03RightWingStart:
                SpawnPlayer(rightWingStartSpawnPoint);
                break;

            case CheckpointIdentifier.Level03LeftWingEnd:
                SpawnPlayer(leftWingEndSpawnPoint);
                break;
            case CheckpointIdentifier.Level03LeftWingStart:
                SpawnPlayer(leftWingStartSpawnPoint);
                break;
            case CheckpointIdentifier.Level03LeftWingMid:
                SpawnPlayer(leftWingMidSpawnPoint);
                break;
        }

        // Reached checkpoints are tested from the latest stage to the earliest, and only the first
        // match runs. Each AutoCompleteTo calls the previous stage, so one call undoes every
        // earlier stage. For example, reached {LeftWingStart, RightWingStart, Well} matches Well,
        // which runs RightWingStart, LeftWingEnd and LeftWingStart, hiding both wing paintings and
        // their fade triggers.
        if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03LibraryEnd))
        {
            AutoCompleteToLibraryEnd();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03LibraryStart))
        {
            AutoCompleteToLibraryStart();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03RightWingEnd))
        {
            AutoCompleteToRightWingEnd();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03HydaIsland))
        {
            AutoCompleteToHydaIsland();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03Well))
        {
            AutoCompleteToWell();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03RightWingStart))
        {
            AutoCompleteToRightWingStart();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03LeftWingEnd))
        {
            AutoCompleteToLeftWingEnd();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03LeftWingStart))
        {
            AutoCompleteToLeftWingStart();
        }
        else if (progress.reachedCheckpoints.Contains(CheckpointIdentifier.Level03LeftWingMid))
        {
            // When LeftWingMid is the only reached checkpoint, it restores the same state as
            // LeftWingStart.
            AutoCompleteToLeftWingStart();
        }
    }

    private void SpawnPlayer(Transform spawnPoint)
    {
        player.position = spawnPoint.position;
        player.rotation = spawnPoint.rotation;
    }

    /// <summary>
    /// Each painting stage switches off its fade triggers and disables the canvas renderer, leaving
    /// the canvas object itself active.
    /// </summary>
    private void AutoCompleteToLeftWingStart()
    {
        foreach (Level03Event_PaintingFade paintingFade in leftWingPaintingFaders)
            paintingFade.gameObject.SetActive(false);

        leftWingPainting.enabled = false;
    }

    private void AutoCompleteToLeftWingEnd()
    {
        AutoCompleteToLeftWingStart();
    }

    private void AutoCompleteToRightWingStart()
    {
        AutoCompleteToLeftWingEnd();

        foreach (Level03Event_PaintingFade paintingFade in rightWingPaintingFaders)
            paintingFade.gameObject.SetActive(false);

        rightWingPainting.enabled = false;
    }

    private void AutoCompleteToWell()
    {
        AutoCompleteToRightWingStart();
    }

    /// <summary>
    /// The key object is hidden only when the square key is already held, and the planks are hidden
    /// unconditionally; earlier stages run after these changes.
    /// </summary>
    private void AutoCompleteToHydaIsland()
    {
        if (Inventory.HasItem(InventoryItem.Level3SquareKey))
            hydaIslandKey.SetActive(false);

        foreach (var go in planksOutsideHydaIslandStorage)
            go.SetActive(false);

        AutoCompleteToWell();
    }

    private void AutoCompleteToRightWingEnd()
    {
        AutoCompleteToHydaIsland();
    }

    private void AutoCompleteToLibraryStart()
    {
        AutoCompleteToRightWingEnd();

        foreach (Level03Event_PaintingFade paintingFade in libraryWingPaintingFaders)
            paintingFade.gameObject.SetActive(false);

        libraryWingPainting.enabled = false;
    }

    /// <summary>
    /// Whenever library end was reached, the air duct is locked and made unopenable. The key-object
    /// pickup is auto-completed and the end-of-level triggers are switched off only when
    /// Level3Fragment is in the inventory.
    /// </summary>
    private void AutoCompleteToLibraryEnd()
    {
        AutoCompleteToLibraryStart();

        masterBedroomAirDuct.Openable = false;
        masterBedroomAirDuct.IsLocked = true;

        if (Inventory.HasItem(InventoryItem.Level3Fragment))
        {
            keyObjectPickupEvent.AutoComplete();

            foreach (GameObject go in endOfLevelTriggers)
                go.SetActive(false);
        }
    }
}
