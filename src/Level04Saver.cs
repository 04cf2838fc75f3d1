/*
 * Tracks whether the moon and star locked doors have been unlocked, using a serializable
 * LevelState. On enable it swaps in the loading save's level4State and hooks each door's
 * DoorUnlocked event to set the matching flag. When autoSaveWhenOpeningDoors is set, each unlock
 * also saves the game. Level04Loader reads the flags through CurrentLevelState.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
///     Saves some events that could potentially reward the player with special story info
/// </summary>
public class Level04Saver : MonoBehaviour
{
    [SerializeField]
    private ClickableLockedDoor moonDoor;
    [SerializeField]
    private ClickableLockedDoor starDoor;

    [SerializeField]
    private bool autoSaveWhenOpeningDoors;

    /// <summary>
    /// Starts with both flags false; OnEnable replaces it only while a save is loading.
    /// </summary>
    private LevelState levelState = new LevelState();

    public LevelState CurrentLevelState
    {
        get { return levelState; }
    }

    private void Reset()
    {
        moonDoor = GameObject.Find("04_MoonDoor").transform.parent.GetComponent<ClickableLockedDoor>();
        starDoor = GameObject.Find("04_StarDoor").transform.parent.GetComponent<ClickableLockedDoor>();
    }

    private void OnEnable()
    {
        if (GameStateSerializer.IsCurrentlyLoading)
        {
            levelState = GameStateSerializer.CurrentlyLoadingSerializer.dataToSerialize.level4State;
        }

        moonDoor.DoorUnlocked += MoonDoorUnlocked;
        starDoor.DoorUnlocked += StarDoorUnlocked;

        ReferenceVerifier.VerifyAllReferences(this);
    }

    private void MoonDoorUnlocked()
    {
        levelState.hasOpenedMoonKeyDoor = true;
        SaveProgress();
    }

    private void StarDoorUnlocked()
    {
        levelState.hasOpenedStarKeyDoor = true;
        SaveProgress();
    }

    private void SaveProgress()
    {
        if (autoSaveWhenOpeningDoors)
            GameFileSerializer.SaveCurrentGame();
    }

    /// <summary>
    /// Returns the live instance rather than a copy, because LevelState is a class, so changes made
    /// through it alter this saver's state.
    /// </summary>
    public LevelState GetSerializableState()
    {
        return levelState;
    }

    public void RestoreSerializedState(LevelState levelState)
    {
        this.levelState = levelState;
    }

    [Serializable]
    public class LevelState
    {
        public bool hasOpenedMoonKeyDoor;
        public bool hasOpenedStarKeyDoor;
    }
}
