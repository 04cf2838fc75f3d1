/*
 * Opens a padlocked gate when the configured key item is selected and the padlock collider is
 * clicked. OpenGate clears both lock flags and plays the unlock audio. The padlock's animation
 * plays and its body becomes non-kinematic, so physics moves it from then on. The key is removed
 * from the inventory and the listed objects are toggled.
 */
using UnityEngine;

public class Level03Event_HydaForestGate : MonoBehaviour
{
    [SerializeField]
    private DoorBehaviour gate;
    [SerializeField]
    private Collider gatePadlock;
    [SerializeField]
    private PlayerAudioSource audio_unlock;
    /// <summary>
    /// Set in the Inspector, with the same default key as the door event.
    /// </summary>
    [SerializeField]
    private InventoryItem ItemType = InventoryItem.Level3HydaDoorKey;
    [SerializeField]
    private GameObject[] gameobjectsToDisable;
    [SerializeField]
    private GameObject[] gameobjectsToEnable;

    private PlayerRaycaster raycaster;
   

    private void OnEnable()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
    }

    private void Update()
    {
        if (Inventory.IsItemCurrentlySelected(ItemType))
            if (raycaster.TryClickObject(gatePadlock))
            {
                OpenGate();
            }
    }

    void OpenGate()
    {
        gate.IsLocked = false;
        audio_unlock.PlayAll();
        gate.IsLockedWithKey = false;
        // The padlock is reached through the collider's attached rigidbody, so the collider must
        // belong to a body that also carries an Animation.
        gatePadlock.attachedRigidbody.GetComponent<Animation>().Play();
        gatePadlock.attachedRigidbody.isKinematic = false;
        Inventory.RemoveItem(ItemType);

        foreach (GameObject go in gameobjectsToDisable)
            go.SetActive(false);

		foreach (GameObject go in gameobjectsToEnable)
			go.SetActive(true);
    }
}
