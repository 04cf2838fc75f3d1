using System;
using UnityEngine;

/// <summary>
/// Basement doll event: once the player has entered the basement trigger, clicking the doll
/// solves the puzzle, turns the basement cozy and raises DollEventCompleted. CompleteEvent()
/// restores the solved state from a save without raising it.
/// </summary>
public class LevelDLC_Event_Doll_Basement : EventBase {

    [SerializeField]
    private Rigidbody doll;
    [SerializeField]
    private GameObject[] gameobjectsToEnableOnEventComplete = new GameObject[0];
    [SerializeField]
    private GameObject[] gameobjectsToDisableOnEventComplete = new GameObject[0];
    [SerializeField]
    private PlayerAudioSource audioSolved;

    private PlayerRaycaster raycaster;
    private bool eventActive;

    public event Action DollEventCompleted;

    private void Start()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        // A save may already have completed the event before Start.
        if (!EventCompleted)
        {
            EnableObjects(gameobjectsToEnableOnEventComplete, false);
        }
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        if (!EventCompleted)
        {
            eventActive = true;
        }
    }

    private void Update()
    {
        if (!eventActive || EventCompleted || raycaster == null)
        {
            return;
        }

        if (raycaster.TryClickObject(doll))
        {
            AudioManager.CheckAndPlay(audioSolved);
            CompleteEvent(false);
            // Only a completion by the player raises the event, which marks the level state and
            // schedules a save.
            if (DollEventCompleted != null)
            {
                DollEventCompleted();
            }
        }
    }

    /// <summary>
    /// Called with the default true from other scripts, for example on load, to jump straight to
    /// the finished state. Update passes false.
    /// </summary>
    public void CompleteEvent(bool autoCompleteFromOtherScript = true)
    {
        eventActive = false;

        LevelDLCSerialization.SetRoomState(LevelDLCSerialization.RoomType.Basement, LevelDLCSerialization.RoomState.Cozy, autoCompleteFromOtherScript ? 0.5f : 5f);

        EnableObjects(gameobjectsToEnableOnEventComplete, true);
        EnableObjects(gameobjectsToDisableOnEventComplete, false);

        if (doll)
        {
            doll.gameObject.SetActive(false);
        }

        EventCompleted = true;
    }

    protected override void RevertEvent()
    {
        base.RevertEvent();
        // A solved basement stays solved; only an unsolved one waits for the player again.
        if (!EventCompleted)
        {
            eventActive = false;
        }
    }

    private static void EnableObjects(GameObject[] objects, bool active)
    {
        foreach (GameObject go in objects)
        {
            // Null or destroyed entries are skipped.
            if (go)
            {
                go.SetActive(active);
            }
        }
    }
}
