/*
 * Builds new save profiles that begin at a chosen level, with every earlier main level recorded as
 * completed. Each GenerateLevelNProfile starts from GenerateEmptyProfile, which takes the profile
 * name, key bindings, settings and museum pajama flag from settingsSource and carries over its
 * persistent level completion. AddLevels then marks the earlier levels, and currentLevel is set.
 * The DLC profile is built on top of the level 6 profile and then empties the inventory.
 */
using System;
using System.Linq;

public static class ProfileGenerator
{
  public static GameStateSerializer GenerateLevel0Profile(GameStateSerializer settingsSource)
  {
    var serializer = GenerateEmptyProfile(settingsSource);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level00;

    return serializer;
  }

  public static GameStateSerializer GenerateLevel1Profile(GameStateSerializer settingsSource)
  {
    var serializer = GenerateEmptyProfile(settingsSource);
    AddLevels(serializer.dataToSerialize.gameProgress, GameLevel.Level00);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level01;

    return serializer;
  }

  public static GameStateSerializer GenerateLevel2Profile(GameStateSerializer settingsSource)
  {
    var serializer = GenerateEmptyProfile(settingsSource);
    AddLevels(serializer.dataToSerialize.gameProgress, GameLevel.Level00, GameLevel.Level01);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level02;

    return serializer;
  }

  public static GameStateSerializer GenerateLevel3Profile(GameStateSerializer settingsSource)
  {
    var serializer = GenerateEmptyProfile(settingsSource);
    AddLevels(serializer.dataToSerialize.gameProgress, GameLevel.Level00, GameLevel.Level01, GameLevel.Level02);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level03;

    return serializer;
  }

  public static GameStateSerializer GenerateLevel4Profile(GameStateSerializer settingsSource)
  {
    var serializer = GenerateEmptyProfile(settingsSource);
    AddLevels(serializer.dataToSerialize.gameProgress, GameLevel.Level00, GameLevel.Level01, GameLevel.Level02, GameLevel.Level03);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level04;

    return serializer;
  }

  /// <summary>
  /// The completed list runs Level00 to Level04 and play starts at Level06Pre. The new profile also
  /// gets the toy elephant in its inventory.
  /// </summary>
  public static GameStateSerializer GenerateLevel6Profile(GameStateSerializer settingsSource)
  {
    var serializer = GenerateEmptyProfile(settingsSource);
    AddLevels(serializer.dataToSerialize.gameProgress, GameLevel.Level00, GameLevel.Level01, GameLevel.Level02, GameLevel.Level03, GameLevel.Level04);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level06Pre;
    serializer.dataToSerialize.inventoryItems.Add(InventoryItem.Level4ToyElephant);

    return serializer;
  }

  public static GameStateSerializer GenerateLevelDlcProfile(GameStateSerializer settingsSource)
  {
    // Starts from the level 6 profile to reuse its setup. The inventory is cleared afterwards, so
    // the toy elephant added there does not carry into the DLC profile.
    var serializer = GenerateLevel6Profile(settingsSource);
    AddLevels(serializer.dataToSerialize.gameProgress, GameLevel.Level00, GameLevel.Level01, GameLevel.Level02, GameLevel.Level03, GameLevel.Level04, GameLevel.Level06Pre);
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.LevelDlc;
    serializer.dataToSerialize.inventoryItems.Clear();

    return serializer;
  }

  /// <summary>
  /// The checkpoint is reset to None, and the reached-checkpoint set, completed list and inventory
  /// start empty, so apart from the copied settings only persistent completion comes from
  /// settingsSource. Achievement data comes from the TrophiesPS4 singleton, not from
  /// settingsSource.
  /// </summary>
  private static GameStateSerializer GenerateEmptyProfile(GameStateSerializer settingsSource)
  {
    var serializer = new GameStateSerializer();
    serializer.dataToSerialize.gameProgress = new GameProgress(settingsSource.dataToSerialize.gameProgress.profileName);
    serializer.dataToSerialize.gameProgress.completedMainLevels = new System.Collections.Generic.List<GameLevel>();
    serializer.dataToSerialize.gameProgress.currentLevel = GameLevel.Level00;
    serializer.dataToSerialize.gameProgress.reachedCheckpoints = new System.Collections.Generic.HashSet<CheckpointIdentifier>();
    serializer.dataToSerialize.gameProgress.currentCheckpoint = CheckpointIdentifier.None;

    CopyPersistentLevelCompletion(settingsSource.dataToSerialize.gameProgress, serializer.dataToSerialize.gameProgress);

    serializer.dataToSerialize.keybindings = settingsSource.dataToSerialize.keybindings;
    serializer.dataToSerialize.joystickKeybindings = settingsSource.dataToSerialize.joystickKeybindings;
    serializer.dataToSerialize.settings = settingsSource.dataToSerialize.settings;
    serializer.dataToSerialize.inventoryItems = new System.Collections.Generic.List<InventoryItem>();
    serializer.dataToSerialize.achievementData = TrophiesPS4.Instance.GetSerializeableAchievementData();
    serializer.dataToSerialize.hasUnlockedMuseumPajama = settingsSource.dataToSerialize.hasUnlockedMuseumPajama;

    return serializer;
  }

  /// <summary>
  /// Each level goes into both lists, so the profile counts it as completed in this run and also
  /// keeps it in the persistent record.
  /// </summary>
  private static void AddLevels(GameProgress progress, params GameLevel[] levels)
  {
    foreach (var level in levels)
    {
      progress.completedMainLevels.Add(level);
      progress.persistentCompletedMainLevels.Add(level);
    }
  }

  /// <summary>
  /// Copies the source's persistent levels without duplicates, then adds any of the six main levels
  /// the source finished in its current run that the persistent list lacks. Example: a source that
  /// completed {Level00, Level01} with persistent {Level00} gives a destination persistent list of
  /// {Level00, Level01}.
  /// </summary>
  private static void CopyPersistentLevelCompletion(GameProgress source, GameProgress destination)
  {
    foreach (var level in source.persistentCompletedMainLevels.Distinct())
    {
      destination.persistentCompletedMainLevels.Add(level);
    }

    CopyIfMissing(source.completedMainLevels, destination.persistentCompletedMainLevels, GameLevel.Level00);
    CopyIfMissing(source.completedMainLevels, destination.persistentCompletedMainLevels, GameLevel.Level01);
    CopyIfMissing(source.completedMainLevels, destination.persistentCompletedMainLevels, GameLevel.Level02);
    CopyIfMissing(source.completedMainLevels, destination.persistentCompletedMainLevels, GameLevel.Level03);
    CopyIfMissing(source.completedMainLevels, destination.persistentCompletedMainLevels, GameLevel.Level04);
    CopyIfMissing(source.completedMainLevels, destination.persistentCompletedMainLevels, GameLevel.Level06Pre);
  }

  /// <summary>
  /// Adds level only when source has it and destination does not, so calling this repeatedly never
  /// adds it twice.
  /// </summary>
  private static void CopyIfMissing(System.Collections.Generic.List<GameLevel> source, System.Collections.Generic.List<GameLevel> destination, GameLevel level)
  {
    if (source.Contains(level) && !destination.Contains(level))
      destination.Add(level);
  }
}
