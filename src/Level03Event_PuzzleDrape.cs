/*
 * Lets the player pull a drape aside by clicking it and dragging the mouse. Motion along
 * dragDirection raises a blend shape weight and shrinks the drape's colliders, and past a
 * threshold the drape finishes opening by itself. State moves from waiting for a press, to
 * following input, to auto-completing, to waiting for the button's release, and finally to
 * Completed, which disables the component. Player and camera movement stay locked from the grab
 * until release. Update handles clicks, release and auto-completion, while FixedUpdate applies the
 * dragging.
 */
using System.Collections;
using Obvaria;
using Obvaria.InputManager;
using UnityEngine;

public class Level03Event_PuzzleDrape : EventBase
{
    private const int BlendShapeIndex = 0;
    private const float MaxBlendShapeWeight = 100f;

    [SerializeField]
    private Rigidbody drape;

    [SerializeField]
    private SkinnedMeshRenderer drapeRenderer;

    [SerializeField]
    private Transform colliderParent;

    [SerializeField]
    private PlayerAudioSource drapeRemovedSound;

    [SerializeField]
    private PlayerAudioSource drapeMovedSound;

    [SerializeField]
    private Vector3 dragDirection = Vector3.left;

    [SerializeField]
    private float dragSpeed = 1;

    [SerializeField]
    [Range(0, MaxBlendShapeWeight)]
    private float autoCompleteWhenReached = 70f;

    PlayerRaycaster raycaster;
    ColoredCrosshair coloredCrosshair;

    private State currentState = State.WaitForMousePress;
    bool tryingToStop;

    float yieldTime;

    float BlendWeight
    {
        get
        {
            return drapeRenderer.GetBlendShapeWeight(BlendShapeIndex);
        }
        set
        {
            drapeRenderer.SetBlendShapeWeight(BlendShapeIndex, value);
        }
    }

    enum State
    {
        WaitForMousePress,
        UsePlayerInput,
        AutoComplete,
        WaitForMouseRelease,
        Completed
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        raycaster = player.GetComponent<PlayerRaycaster>();
        coloredCrosshair = AssetManager.CameraBehaviour.GetComponent<ColoredCrosshair>();

        if (GameStateSerializer.IsCurrentlyLoading)
        {
            LoadState();
        }
    }

    private void LoadState()
    {
        // When a save is loaded past the left-wing checkpoint, the drape starts fully opened and
        // the event is already finished.
        if (GameProgress.currentProgress.HasReachedAnyCheckpoint(CheckpointIdentifier.Level03LeftWingStart))
        {
            drapeRenderer.SetBlendShapeWeight(BlendShapeIndex, MaxBlendShapeWeight);
            CompleteEvent();
        }
    }

    void Update()
    {
        if (currentState == State.WaitForMousePress && IsPlayerInTrigger)
        {
            if (raycaster.TryClickObject(drape))
            {
                GrabDrape();

                currentState = State.UsePlayerInput;
            }
        }

        var mouseState = InputHandler.GetKeyStateForAction(KeybindingsMapper.Action.LeftMouse);

        if (currentState == State.UsePlayerInput)
        {
            coloredCrosshair.isHoldingObject = true;

            // Letting go before the threshold unlocks movement and waits for a new click; the
            // weight reached so far is kept.
            if (mouseState == InputHandler.KeyState.KeyReleased)
            {
                StopHoldingDrape();
                currentState = State.WaitForMousePress;
            }
        }

        if (currentState == State.AutoComplete)
        {
            // Adds dragSpeed every frame, so with the default of 1 the weight climbs from just
            // over 70 to 100 in about 30 frames.
            ChangeBlendWeight(dragSpeed);

            if (BlendWeight >= MaxBlendShapeWeight)
            {
                EventCompleted = true;
                currentState = State.WaitForMouseRelease;
            }
        }

        // The default KeyState also counts as released, so a button that is simply up ends the
        // event too.
        bool isMouseReleased = (mouseState == InputHandler.KeyState.KeyReleased) ||
                                        (mouseState == default(InputHandler.KeyState));

        if (currentState == State.WaitForMouseRelease && isMouseReleased)
        {
            StopHoldingDrape();
            CompleteEvent();
        }
    }

    private void GrabDrape()
    {
        CustomAnimation.DisableCameraMovement();
        CustomAnimation.DisablePlayerMovement();
    }

    private void StopHoldingDrape()
    {
        CustomAnimation.EnableCameraMovement();
        CustomAnimation.EnablePlayerMovement();
    }

    private void CompleteEvent()
    {
        currentState = State.Completed;
        // Disabling the component stops Update and FixedUpdate, and hiding colliderParent removes
        // the drape's colliders.
        enabled = false;
        colliderParent.gameObject.SetActive(false);
    }

    private void ChangeBlendWeight(float delta)
    {
        float newBlendWeight = BlendWeight + delta;
        newBlendWeight = Mathf.Clamp(newBlendWeight, 0f, MaxBlendShapeWeight);

        drapeRenderer.SetBlendShapeWeight(BlendShapeIndex, newBlendWeight);

        // The colliders shrink along local x as the drape opens: weight 70 gives scale 0.3, and
        // weight 100 gives 0.
        float scaleX = 1 - (newBlendWeight * 0.01f);
        colliderParent.localScale = new Vector3(scaleX, 1f, 1f);
    }

    void FixedUpdate()
    {
        if (currentState == State.UsePlayerInput)
        {
            DragDrape();
        }
    }

    private void DragDrape()
    {
        Vector2 mouseDelta = InputHandler.AverageMouseDelta;

        if (mouseDelta == Vector2.zero)
        {
            StartCoroutine(TryToStopAudio());
            return;
        }

        yieldTime = Time.time + .3f;

        // Rotates the mouse delta by the player's rotation into a horizontal world direction, so
        // dragging the way the drape opens works whichever way the player faces.
        Vector3 mouseDeltaWorldSpace = player.rotation * new Vector3(mouseDelta.x, 0, mouseDelta.y);
        // Only the direction of the motion matters; with a unit dragDirection the dot ranges from
        // -1 to 1, so dragging the opposite way closes the drape.
        float dot = Vector3.Dot(mouseDeltaWorldSpace.normalized, dragDirection);

        ChangeBlendWeight(dot * dragSpeed);

        if (!drapeMovedSound.AreAnyonePlaying())
        {
            AudioManager.CheckAndPlay(drapeMovedSound);
        }

        if (BlendWeight > autoCompleteWhenReached)
        {
            currentState = State.AutoComplete;
            AudioManager.CheckAndPlay(drapeRemovedSound);
            drapeMovedSound.StopAll();
        }

        Debug.DrawRay(drape.position, mouseDeltaWorldSpace, Color.green);
    }

    /// <summary>
    /// Only one instance runs at a time. It waits until 0.3 seconds after the last mouse movement,
    /// and each new movement pushes that moment back; then it fades the drag sound.
    /// </summary>
    private IEnumerator TryToStopAudio()
    {
        if (tryingToStop)
        {
            yield break;
        }

        tryingToStop = true;

        while (yieldTime >= Time.time)
        {
            yield return null;
        }

        drapeMovedSound.FadeDownAll(.3f);

        tryingToStop = false;
    }
}
