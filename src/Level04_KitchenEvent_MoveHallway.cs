/*
 * When the yellow star key enters the inventory, or AutoComplete is called, swaps the hallways.
 * The post-pickup hallway moves to the world origin, the pre-pickup hallway moves 100 units along
 * local x, and each occlusion portal flips its open state. Hallway references left empty are found
 * by object name on enable.
 */
using UnityEngine;

public class Level04_KitchenEvent_MoveHallway : EventBase
{
    [SerializeField]
    private Transform prePerspectiveRoomHallway = null;
    [SerializeField]
    private Transform postPerspectiveRoomHallway = null;
    [SerializeField]
    private OcclusionPortal[] occlusionPortals = null;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (prePerspectiveRoomHallway == null)
        {
            prePerspectiveRoomHallway = GameObject.Find("Hallway PRE Star Key Pickup").transform;
        }

        if (postPerspectiveRoomHallway == null)
        {
            postPerspectiveRoomHallway = GameObject.Find("Hallway POST Star Key Pickup").transform;
        }

        // Removing before adding keeps repeated enables from stacking handlers on the static
        // event.
        Inventory.ItemAdded -= InventoryItemAdded;
        Inventory.ItemAdded += InventoryItemAdded;
    }

    private void InventoryItemAdded(InventoryItem item)
    {
        // A destroyed Unity object compares equal to null while the static event still holds this
        // handler, so the handler removes itself.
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
        postPerspectiveRoomHallway.position = Vector3.zero;
        prePerspectiveRoomHallway.localPosition = new Vector3(100f, 0f, 0f);

        foreach (OcclusionPortal oclPortal in occlusionPortals)
        {
            // This toggles rather than sets, so running TransformHallway twice puts every portal
            // back in its first state.
            oclPortal.open = !oclPortal.open;
        }
    }

    public void AutoComplete()
    {
        TransformHallway();
    }
}
