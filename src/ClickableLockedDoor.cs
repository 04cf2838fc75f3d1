/*
 * Unlocks a key-locked door when the player's DoorOpener targets this door, the required item is
 * in the inventory and selected, and the player clicks the door. While those conditions hold, it
 * marks the door as keyed each frame and lets the inventory know whether the item can be used. A
 * click consumes the item, clears the lock, plays the sound and any child animation, toggles the
 * listed objects and raises DoorUnlocked.
 */
using UnityEngine;

[RequireComponent(typeof(DoorBehaviour), typeof(Rigidbody))]
public class ClickableLockedDoor : MonoBehaviour
{
    /// <summary>
    /// Raised on each unlocking click, after every other unlock step has run.
    /// </summary>
    public event System.Action DoorUnlocked;

    [SerializeField]
    private InventoryItem itemToUnlockDoor;

    private DoorOpener doorOpener;
    private PlayerRaycaster raycaster;
    private DoorBehaviour doorBehaviour;
    private Rigidbody rb;

    [SerializeField]
    private PlayerAudioSource audioDoorUnlock;

    [SerializeField]
    private GameObject[] gameObjectsToEnableOnUnlock;

    [SerializeField]
    private GameObject[] gameObjectsToDisableOnUnlock;

    private void OnEnable()
    {
        doorOpener = AssetManager.Player.GetComponent<DoorOpener>();
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        rb = GetComponent<Rigidbody>();
        doorBehaviour = GetComponent<DoorBehaviour>();
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
        if (!doorBehaviour.IsLockedWithKey)
        {
            Debug.LogWarning($"The door '{doorBehaviour.name}' is not locked with a key. This eliminates the purpose of this script.");
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (doorOpener.CurrentDoorBehaviour == doorBehaviour && Inventory.HasItem(itemToUnlockDoor) && Inventory.IsItemCurrentlySelected(itemToUnlockDoor))
        {
            doorOpener.CurrentDoorBehaviour.PlayerHasKey = true;

            // The item counts as usable only while the raycaster reports a close hit on the door's
            // Rigidbody, the same component cached in rb.
            Inventory.Instance.canUseObject = raycaster.HasCloseHitOn(doorBehaviour.GetComponent<Rigidbody>());

            var clicked = raycaster.TryClickObject(rb);

            if (clicked)
            {
                // With the item removed, HasItem fails on the next frame, so the else branch
                // clears PlayerHasKey for this door.
                Inventory.RemoveItem(itemToUnlockDoor);

                doorBehaviour.IsLockedWithKey = false;

                AudioManager.CheckAndPlay(audioDoorUnlock);

                if (GetComponentInChildren<Animation>())
                {
                    GetComponentInChildren<Animation>().Play();
                }

                foreach (var go in gameObjectsToEnableOnUnlock)
                {
                    go.SetActive(true);
                }

                foreach (var go in gameObjectsToDisableOnUnlock)
                {
                    go.SetActive(false);
                }


                // Checked for null so that a click with no subscribers does not throw.
                if (DoorUnlocked != null)
                {
                    DoorUnlocked();
                }
            }
        }
        else
        {
            // Otherwise clears PlayerHasKey, but only when the current door is this one.
            if (doorOpener.CurrentDoorBehaviour == doorBehaviour)
            {
                doorOpener.CurrentDoorBehaviour.PlayerHasKey = false;
            }
        }
    }
}
