/*
 * When the yellow star key enters the inventory, or AutoComplete is called, disables the pre-hub
 * triggers and enables the post-hub triggers and the moon room door.
 */
using UnityEngine;

public class Level04_RelpaceHubTriggers : EventBase
{
    [SerializeField]
    private GameObject preHubTriggers = null;
    [SerializeField]
    private GameObject postHubTriggers = null;
    [SerializeField]
    private GameObject moonRoomDoor = null;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Removing before adding prevents duplicate handlers on the static event after repeated
        // enables.
        Inventory.ItemAdded -= InventoryItemAdded;
        Inventory.ItemAdded += InventoryItemAdded;
    }

    private void InventoryItemAdded(InventoryItem item)
    {
        // A destroyed component compares equal to null, so the leftover static handler removes
        // itself.
        if (this == null)
        {
            Inventory.ItemAdded -= InventoryItemAdded;
            return;
        }

        if (item == InventoryItem.Level4YellowStarShapedKey)
        {
            TransformHallway();
        }
    }

    private void TransformHallway()
    {
        preHubTriggers.SetActive(false);
        postHubTriggers.SetActive(true);

        moonRoomDoor.SetActive(true);
    }

    public void AutoComplete()
    {
        TransformHallway();
    }
}
