/*
 * Saves the game when the player enters a checkpoint trigger that is not already the current
 * checkpoint. PrepareSavableCheckpoint finds the first active checkpoint matching the current one
 * and activates its area, or every area if it has no trigger assigned.
 */
using System;
using System.Linq;
using UnityEngine;

public class SavableCheckpoint : EventBase
{
  [SerializeField]
  public CheckpointIdentifier checkpointIdentifier;
  public TriggerSetActiveAreas triggerToActivate;


  protected override void OnEnable()
  {
      base.OnEnable();
  }

  protected override void PlayerEnteredTrigger()
  {
    // Re-entering the current checkpoint returns here, so walking through the trigger again does
    // not save again.
    if (GameProgress.currentProgress.currentCheckpoint == checkpointIdentifier)
      return;

    GameProgress.currentProgress.EnterCheckpoint(checkpointIdentifier);
    GameFileSerializer.SaveCurrentGame();
  }

  public void PrepareAreas()
  {
    if (triggerToActivate == null)
    {
      AreaObjectsManager.Instance.ActivateAll();
      return;
    }

    triggerToActivate.InvokeArea(true);
  }

  public static void PrepareSavableCheckpoint()
  {
    var savableCheckpoints = UnityEngine.Object.FindObjectsOfType<SavableCheckpoint>();

    var sameCheckpoints = savableCheckpoints.Where(c => c.checkpointIdentifier == GameProgress.currentProgress.currentCheckpoint).ToArray();
    if (sameCheckpoints.Length > 0)
    {
        Debug.Log("There are " + sameCheckpoints.Length + " Savable checkpoints with identifier: " + GameProgress.currentProgress.currentCheckpoint);

        var first = sameCheckpoints[0].GetComponent<SavableCheckpoint>();
        if (first != null)
        {
            Debug.Log("Found savable checkpoint, preparing area");
            first.PrepareAreas();
        }
    }
  }
}
