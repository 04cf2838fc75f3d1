/*
 * Asset holding the item data entries; FindItem returns the first entry whose identifier matches,
 * or null if none does.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryContent : ScriptableObject
{
    public List<Inventory.InventoryItemData> items = new List<Inventory.InventoryItemData>();

    public Inventory.InventoryItemData FindItem(InventoryItem identifier)
    {
        return items.Find(item => items != null && item.identifier == identifier);
    }
}
