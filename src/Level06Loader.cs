/*
 * Restores level 6 state when a saved game loads into this scene. While GameStateSerializer
 * reports a load, OnEnable hides the forest intro event if a checkpoint was reached and schedules
 * LoadLevel. LoadLevel picks a routine by the current checkpoint, which places the player and sets
 * the toy elephant and teddy arm items to match that point of progress. ScenePreloaded is raised
 * at the end of every OnEnable, SceneLoaded only after LoadLevel, and SceneReset from the editor's
 * Reset.
 */
using UnityEngine;

public class Level06Loader : LevelLoader
{
  public override GameLevel CurrentLevel
  {
    get { return GameLevel.Level06; }
  }

  [SerializeField]
  private GameObject eventForestIntro;

  [SerializeField]
  private Transform hubSpawnPoint;

  [SerializeField]
  private Transform kidRoomSpawnPoint;

  private Transform player;

  /// <summary>
  /// Unity calls Reset when the component is added or reset in the editor. It fills the serialized
  /// references by searching the scene by object name.
  /// </summary>
  private void Reset()
  {
    eventForestIntro = GameObject.Find("Event Forest Intro");
    GenerateSpawnPoints();

    var sceneReset = SceneReset;
    if (sceneReset != null)
      sceneReset(CurrentLevel);
  }

  private void GenerateSpawnPoints()
  {
    hubSpawnPoint = GameObject.Find("Teleport Destination Hub").transform;
    kidRoomSpawnPoint = MakeGameObject("Spawn Kid Room", new Vector3(13.1f, 3.08f, 7.33f), Vector3.zero);
  }

  /// <summary>
  /// Returns an existing child with this name if there is one, so running Reset again reuses the
  /// spawn point instead of adding a second one.
  /// </summary>
  private Transform MakeGameObject(string name, Vector3 position, Vector3 eulerAngles)
  {
    var existingObject = this.transform.Find(name);
    if (existingObject != null)
      return existingObject;

    var newObject = new GameObject(name);
    var transform = newObject.transform;
    transform.parent = this.transform;
    transform.position = position;
    transform.eulerAngles = eulerAngles;
    return transform;
  }

  protected override void OnEnable()
  {
    base.OnEnable();
    player = AssetManager.Player.transform;

    ReferenceVerifier.VerifyAllReferences(this);

    if (GameStateSerializer.IsCurrentlyLoading)
    {
      if (GameProgress.currentProgress.currentCheckpoint != CheckpointIdentifier.None)
        eventForestIntro.SetActive(false);

      DelayedExecution.AddDelayedCallback(0f, LoadLevel);
    }

    var scenePreloaded = ScenePreloaded;
    if (scenePreloaded != null)
      scenePreloaded(CurrentLevel);
  }

  private void LoadLevel()
  {
    var progress = GameProgress.currentProgress;
    LoadCheckpointProgress(progress);

    var sceneLoaded = SceneLoaded;
    if (sceneLoaded != null)
      sceneLoaded(CurrentLevel);
  }

  private void LoadCheckpointProgress(GameProgress progress)
  {
    switch (progress.currentCheckpoint)
    {
      // With no checkpoint, the inventory fix-up runs 0.1 seconds later and the player is not
      // moved. Checkpoints not listed here change nothing.
      case CheckpointIdentifier.None:
        DelayedExecution.AddDelayedCallback(0.1f, AutoCompleteToStart);
        break;
      case CheckpointIdentifier.Level06Hub:
        AutoCompleteToHub();
        break;
      case CheckpointIdentifier.Level06KidRoom:
        AutoCompleteToKidRoom();
        break;
    }
  }

  /// <summary>
  /// Each HasItem check lets the add or remove run only when the item is not already in the wanted
  /// state.
  /// </summary>
  private void AutoCompleteToStart()
  {
    if (!Inventory.HasItem(InventoryItem.Level4ToyElephant))
      Inventory.AddItem(InventoryItem.Level4ToyElephant);

    if (Inventory.HasItem(InventoryItem.Level4TeddyArm))
      Inventory.RemoveItem(InventoryItem.Level4TeddyArm);
  }

  private void AutoCompleteToHub()
  {
    SpawnPlayer(hubSpawnPoint);

    if (!Inventory.HasItem(InventoryItem.Level4ToyElephant))
      Inventory.AddItem(InventoryItem.Level4ToyElephant);

    if (!Inventory.HasItem(InventoryItem.Level4TeddyArm))
      Inventory.AddItem(InventoryItem.Level4TeddyArm);
  }

  private void AutoCompleteToKidRoom()
  {
    SpawnPlayer(kidRoomSpawnPoint);

    if (Inventory.HasItem(InventoryItem.Level4ToyElephant))
      Inventory.RemoveItem(InventoryItem.Level4ToyElephant);

    if (Inventory.HasItem(InventoryItem.Level4TeddyArm))
      Inventory.RemoveItem(InventoryItem.Level4TeddyArm);
  }

  private void SpawnPlayer(Transform spawnPoint)
  {
    player.position = spawnPoint.position;
    player.eulerAngles = spawnPoint.eulerAngles;
  }
}
