/*
 * Lets the player pick up this object by left-clicking it while it is the raycaster's close hit,
 * then adds its item to the inventory and hides it. OnEnable caches the player's raycaster, the
 * teddy light and this rigidbody, which Update polls every frame. PickUp then raises OnItemPickup,
 * toggles the listed objects, deactivates this object, and may shake the camera and queue a voice
 * line.
 */
using System;
using UnityEngine;

/// <summary>
/// A component that makes the attached game object clickable with the left mouse button.
/// Automatically adds the target object to the player inventory on click and hides the object.
/// <para>CONDITIONS: Object with component MUST have a RIGIDBODY attached.</para>
/// </summary>
[SelectionBase]
[RequireComponent(typeof(Rigidbody))]
public class ClickableInventoryItem : MonoBehaviour
{
    public event System.Action<ClickableInventoryItem>      OnItemPickup;

    /// <summary>
    /// Shared by every instance, and set to Time.frameCount only in the branch where the
    /// gravity-gun state is blocked but the teddy light is enabled.
    /// </summary>
    public static int                                       LastInteractableObjectFoundFrame { get; private set; }

    [SerializeField]
    private CameraShake.CameraShakeData                     cameraShake;
    
    public                                                  InventoryItem itemIdentifier;


    [SerializeField]
    private PlayerAudioSource                               audioPickup;


    [SerializeField]
    private GameObject[]                                    gameobjectsToToggleOnPickup;

    
    [Header("Voice/Subtitle On Pickup")]
    [SerializeField]
    private string                                          voiceLineToPlayOnPickup;
    [SerializeField]
    private float                                           voiceDelay;

    [SerializeField]
    private bool                                            dontShowSubtitles = true;


    private Rigidbody                                       rb;
    private PlayerRaycaster                                 raycaster;
    private TeddyLight3                                     teddyLight;


    private void OnEnable()
    {
        raycaster   = AssetManager.Player.GetComponent<PlayerRaycaster>();
        rb          = GetComponent<Rigidbody>();
        // The teddy light is looked up on the raycaster's game object, so the raycaster has to be
        // fetched first.
        teddyLight  = raycaster.GetComponent<TeddyLight3>();

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
    }

    private void Update()
    {
        if (raycaster.HasCloseHit)
        {
            if (raycaster.ClosestHit.rigidbody == rb)
            {
                // If the gravity-gun action state is allowed, the object counts as interactable.
                // If it is not, the object still counts while the teddy light is enabled, and is
                // reported as unavailable in every other case.
                bool canEnterActionState = AnimationStateMachine.CanEnterActionState(AnimationStateMachine.ActionState.GravityGun);

                if (canEnterActionState)
                {
                    raycaster.FoundInteractableObject();

                    if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
                    {
                        if(teddyLight.CurrentState == TeddyLight3.State.Enabled)
                        {
                            // Only ever set to true here, and only while the light is already
                            // enabled; this component never clears it.
                            teddyLight.AllowTeddyLightOnInteract = true;
                        }

                        PickUp();
                    }
                }
                else
                {
                    if (!canEnterActionState && teddyLight.CurrentState == TeddyLight3.State.Enabled)
                    {
                        LastInteractableObjectFoundFrame = Time.frameCount;

                        raycaster.FoundInteractableObject();

                        if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
                        {
                            if (teddyLight.CurrentState == TeddyLight3.State.Enabled)
                            {
                                teddyLight.AllowTeddyLightOnInteract = true;
                            }

                            PickUp();
                        }
                    }
                    else
                    {
                        raycaster.FoundUnavailableObject();
                    }
                }
            }
        }
    }


    public void PickUp()
    {
        // Inventory.AddItem inserts the item at the front of the list and fires its itemAdded
        // event, so inventory listeners run before OnItemPickup.
        Inventory.AddItem(itemIdentifier);

        AudioManager.CheckAndPlay(audioPickup);

        if(OnItemPickup != null)
        {
            OnItemPickup(this);
        }

        if(gameobjectsToToggleOnPickup != null)
        {
            for (int i = 0; i < gameobjectsToToggleOnPickup.Length; i++)
            {
                if (gameobjectsToToggleOnPickup[i])
                {
                    // Uses activeInHierarchy, so an object that is active itself but sits under an
                    // inactive parent reads as false and is set active rather than switched off.
                    gameobjectsToToggleOnPickup[i].SetActive(!gameobjectsToToggleOnPickup[i].activeInHierarchy);
                }
            }
        }

        // Deactivating this object stops Update, so the item can't be clicked again unless it is
        // re-enabled, and OnEnable then fetches its references again.
        gameObject.SetActive(false);

        if(cameraShake.amount > 0)
        {
            AssetManager.CameraBehaviour.CameraShakeAngular(cameraShake);
        }
            
        if(!string.IsNullOrEmpty(voiceLineToPlayOnPickup))
        {
            // The callback reads voiceLineToPlayOnPickup and dontShowSubtitles when it runs, not
            // when it is queued.
            DelayedExecution.AddDelayedCallback(voiceDelay, delegate 
            {
				ScreenTextManager.PostToScreen(voiceLineToPlayOnPickup, true, 0.0f, PostToScreenType.Subtitle, false, dontShowSubtitles);
            }, false, DelayedExecution.Mode.Normal);
        }
    }
}
