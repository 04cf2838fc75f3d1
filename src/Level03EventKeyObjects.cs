/*
 * Handles picking up key parts that sit inside imagination fields. Each frame, Update asks the
 * player's raycaster whether any listed key part was clicked. A click runs PickedUpKeyObject,
 * which ends the imagination effect for that field, unlocks the master bedroom door, hides the
 * configured objects and adds the part's inventory item.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level03EventKeyObjects : EventBase 
{
    [SerializeField]
    private PlayerAudioSource audioPickup;
    [SerializeField]
    private PlayerAudioSource audioMother;
    [SerializeField]
    private DoorBehaviour masterBedroomDoor;
    [SerializeField]
    private GameObject[] objectsToDisable;

    /// <summary>
    /// Taken in Start from the player object inherited from EventBase; Update depends on it.
    /// </summary>
    private PlayerRaycaster raycaster;
    [SerializeField]
    private List<ImaginationEventObject> imaginationEventObjects = new List<ImaginationEventObject>();

    [System.Serializable]
    public class ImaginationEventObject
    {
        public Rigidbody keyPart;
        public GameObject imaginationField;
        public InventoryItem inventoryItem;
    }

    private void Start()
    {
        raycaster = player.GetComponent<PlayerRaycaster>();
    }

    private void Update()
    {
        foreach (ImaginationEventObject imaginationEventObject in imaginationEventObjects)
        {
            if (raycaster.TryClickObject(imaginationEventObject.keyPart))
                PickedUpKeyObject(imaginationEventObject);
        }
    }

    public void PickedUpKeyObject(ImaginationEventObject imaginationObject)
    {
        // The sphere's exit handling runs first, while the field is still active; the field is
        // turned off two lines below.
        imaginationObject.imaginationField.GetComponent<TriggerImaginationVolumeSphere>().ExitedVolume();
        imaginationObject.keyPart.gameObject.SetActive(false);
        imaginationObject.imaginationField.SetActive(false);
        AssetManager.MainCamera.transform.GetComponent<Desaturate>().enabled = false;
        audioPickup.PlayAll();
        audioMother.PlayAll();
        // Both lock flags are cleared, so the door opens without a key check.
        masterBedroomDoor.IsLockedWithKey = false;
        masterBedroomDoor.IsLocked = false;

        foreach (GameObject go in objectsToDisable)
            go.SetActive(false);
        
        Inventory.AddItem(imaginationObject.inventoryItem);
    }
}
