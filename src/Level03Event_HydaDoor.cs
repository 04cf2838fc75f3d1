/*
 * Unlocks a door with a key item. While the key is the selected inventory item, a click on the
 * padlock uses up the key, clears the door's key lock and hides the padlock. The component then
 * turns itself off.
 */
using UnityEngine;

public class Level03Event_HydaDoor : MonoBehaviour
{
    [SerializeField]
    private Rigidbody padlock;
    [SerializeField]
    private DoorBehaviour door;

    const InventoryItem ItemType = InventoryItem.Level3HydaDoorKey;

    private PlayerRaycaster raycaster;

    private void OnEnable()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        // Runs after the raycaster lookup, so that reference is included in the check.
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
    }

    private void Update()
    {
        // The selection check comes first, so clicks on the padlock without the key selected are
        // ignored.
        if (Inventory.IsItemCurrentlySelected(ItemType))
            if (raycaster.TryClickObject(padlock))
            {
                Inventory.RemoveItem(ItemType);
                UnlockDoor();

                // Disable for performance.
                enabled = false;
            }
    }

    private void UnlockDoor()
    {
        // Only the key lock is cleared; IsLocked is left as it is.
        door.IsLockedWithKey = false;
        padlock.gameObject.SetActive(false);
    }
}
