/*
 * Listens for the yellow star key pickup and keeps the component disabled until then, when it
 * re-enables itself. On the player's first entry into the trigger, the heap object is activated.
 */
using UnityEngine;

public class Level04_SpawnHeap : EventBase
{
    [SerializeField]
    private ClickableInventoryItem yellowStarKey = null;
    [SerializeField]
    private GameObject heap = null;

    private bool keyPickedUp = false;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!keyPickedUp)
        {
            yellowStarKey.OnItemPickup -= YellowStartKeyPickedUp;
            yellowStarKey.OnItemPickup += YellowStartKeyPickedUp;
            // Disabling itself here, after subscribing, means only the pickup callback turns the
            // component back on.
            enabled = false;
        }
    }

    private void YellowStartKeyPickedUp(ClickableInventoryItem item)
    {
        // Once this is set, later OnEnable calls neither resubscribe nor disable the component
        // again.
        keyPickedUp = true;
        yellowStarKey.OnItemPickup -= YellowStartKeyPickedUp;
        enabled = true;
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        heap.SetActive(true);
    }
}
