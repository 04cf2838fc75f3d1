/*
 * Hides the vines blocking the door the first time the knife's rigidbody enters the trigger;
 * reverting the event clears the flag and shows the vines again.
 */
using UnityEngine;

public class Level03Puzzle01 : EventBase
{
    [SerializeField]
    private Rigidbody knife;

    [SerializeField]
    private GameObject vinesBlockingDoor;

    private bool eventCompleted;

    protected override void OtherEnteredTrigger(Collider collider)
    {
        if (collider.attachedRigidbody == knife && !eventCompleted)
        {
            eventCompleted = true;
            vinesBlockingDoor.SetActive(false);
        }
    }

    protected override void RevertEvent()
    {
        eventCompleted = false;
        vinesBlockingDoor.SetActive(true);
    }
}
