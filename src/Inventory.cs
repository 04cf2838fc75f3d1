using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Holds the player's items as a list; duplicates are allowed and the newest item comes first.
/// </summary>
public class Inventory : Singleton<Inventory>
{
    [System.Serializable]
    public class InventoryItemData
    {
        public InventoryItem    identifier;
        public GameObject       modelPrefab;

        /// <summary>
        /// This check runs only in the editor; the call is removed in other builds.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void VerifyCorrectness(Object logContext = null)
        {
            if (modelPrefab != null && modelPrefab.name == "Inventory Item Placeholder")
            {
                UnityEngine.Debug.LogWarning("Placeholder inventory item model prefab is being used.", logContext);
            }
        }
    }

    public static System.Collections.Generic.List<InventoryItem> Items { get { return Instance.items; } }

    [SerializeField]
    private InventoryContent    everyInventoryItem;

    public event System.Action<InventoryItem>     itemAdded;
    public event System.Action<InventoryItem>     itemRemoved;

    /// <summary>
    /// Static wrappers that forward to the instance events, so subscribing creates the singleton
    /// instance.
    /// </summary>
    public static event System.Action<InventoryItem>  ItemAdded
    {
        add     { Instance.itemAdded += value; }
        remove  { Instance.itemAdded -= value; }
    }

    public static event System.Action<InventoryItem>  ItemRemoved
    {
        add     { Instance.itemRemoved += value; }
        remove  { Instance.itemRemoved -= value; }
    }

    private InventoryVisualization  visualization;

    private System.Collections.Generic.List<InventoryItem>    items = new List<InventoryItem>();

    public bool canUseObject;

    private void OnEnable()
    {
        visualization = AssetManager.Player.GetComponent<InventoryVisualization>();
        if (visualization == null)
        {
            UnityEngine.Debug.LogError("Player does not have a InventoryVisualization component.");
        }

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);

        foreach (InventoryItemData data in everyInventoryItem.items)
        {
        }
    }

    /// <summary>
    /// Adds an item to the player's inventory.
    /// </summary>
    /// <param name="item">The item to add to the player's inventory.</param>
    public static void AddItem(InventoryItem item)
    {
        // New items go to the front, so index 0 is always the most recent pickup.
        Instance.items.Insert(0, item);

        // If an observer has been added, invoke the events
        if (Instance.itemAdded != null)
        {
            Instance.itemAdded(item);
        }
    }

    public static bool HasItem(InventoryItem item)
    {
        return Items.Any(itemInInventory => itemInInventory == item);
    }

    /// <summary>
    /// Removes an item to the player's inventory.
    /// </summary>
    /// <param name="item">The item to remove from the player's inventory.</param>
    public static void RemoveItem(InventoryItem itemToRemove)
    {
        // Remove item
        int removeAt = Items.FindIndex(item => item == itemToRemove);
        // A missing item is ignored and no removed event fires.
        if (removeAt < 0) return;
        // Only the first match, the most recently added one, is removed.
        Items.RemoveAt(removeAt);

        // If an observer has been added, invoke the events
        if (Instance.itemRemoved != null)
        {
            Instance.itemRemoved(itemToRemove);
        }
    }

    /// <summary>
    /// Removes all items with the given type from the player's inventory.
    /// </summary>
    /// <param name="item">The item the player wishes to remove all instances of.``</param>
    public static void RemoveAllItemsOfType(InventoryItem itemTypeToRemove)
    {
        // The removed event fires once for each matching copy, while the list is being filtered.
        Items.RemoveAll(item =>
        {
            bool itemIsMarkedForRemoval = item == itemTypeToRemove;

            // If this item is being removed, and an observer has been added, invoke the events
            if (itemIsMarkedForRemoval && Instance.itemRemoved != null)
            {
                Instance.itemRemoved(itemTypeToRemove);
            }
            return itemIsMarkedForRemoval;
        });
    }

    /// <summary>
    /// Called when the player presses the inventory button.
    /// </summary>
    public static bool OnKeyPressed()
    {
        Instance.visualization.ToggleShowing();
        return true;
    }

    public static bool IsItemCurrentlySelected(InventoryItem item)
    {
        InventoryVisualization visualization = Instance.visualization;
        // False whenever nothing is selected, even if the item is held.
        return visualization.HasItemSelected && visualization.CurrentSelectedItem == item;
    }

    public static InventoryItemData GetDataForItem(InventoryItem item)
    {
        return Instance.everyInventoryItem.FindItem(item);
    }

    [Conditional("UNITY_EDITOR")]
    public static void VerifyInventoryItem(InventoryItem item)
    {
        InventoryItemData itemData = GetDataForItem(item);
    }


    public static List<InventoryItem> GetSerializableInventory()
    {
        // Returns the live list rather than a copy, so changes to it change the inventory.
        return Items;
    }

    public static void RestoreSerializedInventory(List<InventoryItem> items)
    {
        // The given list is used as it is and becomes the live inventory.
        Instance.items = items;
    }
}
