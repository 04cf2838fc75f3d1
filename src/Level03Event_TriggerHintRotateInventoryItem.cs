/*
 * When the player enters the trigger, posts the hintCollection hint on screen, but only if the
 * inventory holds at least one of the three level 3 pickups.
 */
using System.Linq;
using UnityEngine;

public class Level03Event_TriggerHintRotateInventoryItem : EventBase
{
    static readonly InventoryItem[] puzzlePieces = new[] {
        InventoryItem.Level3LeftWingPickup,
        InventoryItem.Level3RightWingPickup,
        InventoryItem.Level3LibraryPickup,
    };

    [SerializeField]
    string hintCollection = "RotateItem";

    protected override void PlayerEnteredTrigger()
    {
        bool found = puzzlePieces.Any(Inventory.HasItem);
        if (found)
        {
            ScreenTextManager.PostToScreen(hintCollection, false, 0f, PostToScreenType.Hint, false, false);
        }
    }
}
