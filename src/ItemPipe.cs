/*
 * Once other code enables it, waits for the player to click this object's rigidbody as a close
 * raycast hit, then sets an activation flag that stops further checks.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * \class   ItemPipe    ItemPipe.cs "Assets/Game/Events/ItemPipe.cs"
 * \brief   Takes an item and has it disappear in a cool way.
 */
public class ItemPipe : MonoBehaviour
{
    public LevelHub_Part01              master;

    private PlayerRaycaster             raycaster;
    private bool                        haveBeenActivated;

    private void Start()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();                                                                      
        // Start turns the component off, so Update doesn't run until something enables it;
        // ImaginationSphere's CoroutinePickup does this.
        enabled = false;
    }

    private void Update()
    {
        if (haveBeenActivated) return;
        if (!raycaster.HasHit) return;

        RaycastHit hit = raycaster.ClosestHit;
        Rigidbody  hitRb = hit.collider.attachedRigidbody;

        // Logs on every frame with any raycast hit, before the rigidbody comparison.
        Debug.LogWarning("Hello my name is ItemPipe and I am a deprecated script. Please remove me.", gameObject);
        if (hitRb != gameObject.GetComponent<Rigidbody>()) return;


        raycaster.FoundInteractableObject();

        if (!InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse)) return;
        // Highlighting needs only a hit, but a click counts only when the hit is also close.
        if (!raycaster.HasCloseHit) return;
        haveBeenActivated = true;
    }
}
