/*
 * Chooses the crosshair image, size and opacity each frame and writes them to the shared
 * CrosshairRenderer singleton. Update reads flags that other components set on this one, the
 * current action state, the player's door opener and the teddy light state. GetTexture ranks these
 * into a single hand icon or null, and a null result falls back to the centre dot. VRSetup
 * separately tracks the screen size and derives horizontal and vertical crosshair positions from
 * it.
 */
using System;
using System.Collections.Generic;
using Obvaria;
using UnityEngine;

public class ColoredCrosshair : MonoBehaviour
{
    /// <summary>
    /// Set by other components and read each frame to pick the icon and its opacity.
    /// </summary>
    [HideInInspector]
    public bool canInteract;
    [HideInInspector]
    public bool canInteractTooFarAway;
    [HideInInspector]
    public bool isHoldingObject;
    /// <summary>
    /// Cleared at the start of each Update and set only when a hand icon texture is applied, so it
    /// reflects the most recent frame.
    /// </summary>
    public bool WasInteractionIconVisibleLastFrame { get; private set; }

    [SerializeField]
    private Texture2D handInteractable;
    [SerializeField]
    private Texture2D handInteracting;
    [SerializeField]
    private Texture2D handDoorHandle;
    [SerializeField]
    private Texture2D handLocked;
    [SerializeField]
    private Texture2D middleOfScreenDot;
    [SerializeField]
    private Texture2D pictureViewer;
    /// <summary>
    /// One-frame request: GetTexture clears it when it shows the picture viewer icon, so a caller
    /// must set it again every frame.
    /// </summary>
    [HideInInspector]
    public bool pictureViewerActive;

    public VRSetup vrSetup = new VRSetup();
    [Serializable]
    public class VRSetup
    {
        [HideInInspector]
        public float scaleSpeedY = 7f;

        public float ScreenHeight { get; private set; }
        public float ScreenWidth { get; private set; }
        public float HorizontalMainPosition { get; private set; }
        public float HorizontalSecondaryPosition { get; private set; }
        public float VerticalPosition { get; private set; }

        private float horizontalPosition50;

        public float verticalDeadzone = 75;

        public float crosshairDistanceModifier = 43.4f;
        public float horizontalOffset = 1;

        /// <summary>
        /// Records the current screen size, the vertical centre and the horizontal half width. The
        /// 75% and 25% horizontal positions are first assigned in CheckScreenAndPosition once the
        /// width later differs, or by the Calculate methods.
        /// </summary>
        public void Initiate()
        {
            ScreenHeight = Screen.height;
            ScreenWidth = Screen.width;

            VerticalPosition = ScreenHeight * .5f;
            horizontalPosition50 = ScreenWidth * .5f;
        }

        /// <summary>
        /// Recomputes positions only when a dimension changed; at width 1920 the main position is
        /// 1440, the secondary 480 and the half width 960. With useHorizontal, both horizontal
        /// positions are replaced by a quarter and three quarters of the mouse x delta.
        /// </summary>
        public void CheckScreenAndPosition(bool useHorizontal = false)
        {
            if (!MathUtils.ApproximatelyEqual(Screen.width, ScreenWidth))
            {
                ScreenWidth = Screen.width;
                HorizontalMainPosition = ScreenWidth * .75f;
                HorizontalSecondaryPosition = ScreenWidth * .25f;
                horizontalPosition50 = ScreenWidth * .5f;
            }
            if (!MathUtils.ApproximatelyEqual(Screen.height, ScreenHeight))
            {
                ScreenHeight = Screen.height;
                VerticalPosition = ScreenHeight * .5f;
            }

            if (useHorizontal)
            {
                float inputX = InputHandler.CurrentMouseDelta.x;
                HorizontalMainPosition = inputX * .25f;
                HorizontalSecondaryPosition = inputX * .75f;
            }
        }

        /// <summary>
        /// Places the main position left of centre by crosshairDistanceModifier percent: with half
        /// width 960 and modifier 43.4 it gives 543.36 minus offset.
        /// </summary>
        public void CalculateHorizontalMainPosition(float offset)
        {
            HorizontalMainPosition = horizontalPosition50 * (1 - crosshairDistanceModifier * 0.01f) - offset;
        }

        /// <summary>
        /// Mirror of the main position: 960 × 1.434 = 1376.64 minus offset for the same inputs.
        /// </summary>
        public void CalculateHorizontalSecondaryPosition(float offset)
        {
            HorizontalSecondaryPosition = horizontalPosition50 * (1 + crosshairDistanceModifier * 0.01f) - offset;
        }
    }

    public bool isVisible = true;
    [SerializeField]
    private float dotSize = 0.1f;
    [SerializeField]
    private float handIconSize = 0.2f;
    /// <summary>
    /// Opacity used whenever the icon is faded, such as when the target is out of reach.
    /// </summary>
    [SerializeField]
    private float handIconTransparencyWhenFarAway = 0.2f;
    
    /// <summary>
    /// Action states in which the grabbing-hand icon is shown.
    /// </summary>
    private readonly HashSet<AnimationStateMachine.ActionState> interactingStates = new HashSet<AnimationStateMachine.ActionState>
    {
        AnimationStateMachine.ActionState.DoorOpen,
        AnimationStateMachine.ActionState.DrawerOpen,
        AnimationStateMachine.ActionState.GravityGun,
        AnimationStateMachine.ActionState.HandIKInteraction,
        AnimationStateMachine.ActionState.Pushing
    };
    /// <summary>
    /// Action states in which only the centre dot is shown and the icon logic is skipped.
    /// </summary>
    private readonly HashSet<AnimationStateMachine.ActionState> busyStates = new HashSet<AnimationStateMachine.ActionState>
    {
        AnimationStateMachine.ActionState.Climb,
        AnimationStateMachine.ActionState.CustomAnimation,
        AnimationStateMachine.ActionState.Leaning
    };

    private CrosshairRenderer crosshairRenderer;

    /// <summary>
    /// Reset by Update before each GetTexture call, which may set it for a locked door the player
    /// cannot unlock.
    /// </summary>
    private bool forceTransparentIcon;

    private DoorOpener doorOpener;
    private TeddyLight3 teddyLight;

    private void OnEnable()
    {
        doorOpener = AssetManager.Player.GetComponent<DoorOpener>();
        teddyLight = AssetManager.Player.GetComponent<TeddyLight3>();

        crosshairRenderer = Singleton<CrosshairRenderer>.Instance;

        vrSetup.Initiate();

        this.VerifyAllReferences();
    }


    /// <summary>
    /// Picks the icon by priority: picture viewer, active interaction, the state of an openable
    /// current door, then any interactable target; null means no icon. A key-locked door shows the
    /// lock unless the player holds the key. Any other locked door shows the open hand when it can
    /// be unlocked at the handle, a faded open hand when the player looks at the handle but cannot
    /// unlock it, and the door-handle icon otherwise.
    /// </summary>
    private Texture2D GetTexture()
    {
        if (pictureViewerActive)
        {
            pictureViewerActive = false;
            return pictureViewer;
        }

        if (IsCurrentlyInteracting())
            return handInteracting;

        if (doorOpener.CurrentDoor != null && doorOpener.CurrentDoorBehaviour.Openable)
        {
            if (doorOpener.CurrentDoorBehaviour.IsLockedWithKey)
            {
                if (doorOpener.CurrentDoorBehaviour.PlayerHasKey)
                    return handInteractable;

                return handLocked;
            }
            if (doorOpener.CurrentDoorBehaviour.IsLocked)
            {
                if (doorOpener.CanUnlockCurrentDoor() && doorOpener.IsLookingAtDoorHandle)
                    return handInteractable;
                if (doorOpener.IsLookingAtDoorHandle)
                {
                    forceTransparentIcon = true;
                    return handInteractable;
                }

                return handDoorHandle;
            }
        }

        return canInteract || canInteractTooFarAway ? handInteractable : null;
    }

    public void Update()
    {
        vrSetup.CheckScreenAndPosition();
        WasInteractionIconVisibleLastFrame = false;

        if (!isVisible)
        {
            crosshairRenderer.CrosshairAlpha = 0.0f;
            return;
        }


        // While busy, the dot is shown at full opacity except in the in-game menu or while
        // loading, where the renderer keeps its current values; the early return leaves the
        // interaction flag false.
        if (IsCurrentlyBusy())
        {
            if (GameManager.State != GameManager.SystemState.IngameMenu && GameManager.State != GameManager.SystemState.SceneLoading)
            {
                crosshairRenderer.CrosshairTexture = middleOfScreenDot;
                crosshairRenderer.CrosshairAlpha = 1.0f;
                crosshairRenderer.CrosshairSize = dotSize;
            }

            return;
        }

        forceTransparentIcon = false;
        Texture2D texture = GetTexture();

        if (teddyLight.CurrentState == TeddyLight3.State.Enabled && !teddyLight.InteractionCanRemoveTeddyLight)
        {
            crosshairRenderer.CrosshairAlpha = handIconTransparencyWhenFarAway;
        }

        // The forced fade applies only when an interaction is possible or under way; otherwise
        // out-of-reach targets are faded and everything else is fully opaque.
        if ((IsCurrentlyInteracting() || canInteract) && forceTransparentIcon)
        {
            crosshairRenderer.CrosshairAlpha = handIconTransparencyWhenFarAway;
        }
        else if (canInteractTooFarAway)
        {
            crosshairRenderer.CrosshairAlpha = handIconTransparencyWhenFarAway;
        }
        else
        {
            crosshairRenderer.CrosshairAlpha = 1.0f;
        }

        if (texture != null)
        {
            crosshairRenderer.CrosshairTexture = texture;
            crosshairRenderer.CrosshairSize = handIconSize;
            WasInteractionIconVisibleLastFrame = true;
            return;
        }

        crosshairRenderer.CrosshairTexture = middleOfScreenDot;
        crosshairRenderer.CrosshairSize = dotSize;
    }

    private bool IsCurrentlyBusy()
    {
        return busyStates.Contains(AnimationStateMachine.CurrentActionState);
    }

    /// <summary>
    /// Holding an object counts as interacting regardless of the current action state.
    /// </summary>
    private bool IsCurrentlyInteracting()
    {
        if (isHoldingObject)
            return true;

        var state = AnimationStateMachine.CurrentActionState;

        return interactingStates.Contains(state);
    }

    public void ForceTransparentIcon()
    {
        forceTransparentIcon = true;
    }
}
