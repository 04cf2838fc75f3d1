/*
 * Switches the player between standing and crawling. A start call first gets the animation state
 * machine to accept a crawl state. Then, after a delay that is nonzero only when a camera rig is
 * active, it raises crawlingStarted, swaps the standing capsule for a small feet sphere and tells
 * the camera to crouch, and a second delay clears the transition flag. Stopping mirrors this, but
 * first checks with three overlap spheres along the standing capsule that there is room to stand.
 * The static properties and events route to the instance held by the player's KidController, and
 * IsInTransition blocks new changes until the pending callbacks finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Obvaria;
using Obvaria.Steam.Lobby;
using Obvaria.TextTools;

[Serializable]
public class CrawlingController
{
	/// <summary>
	/// Resolves to the Crawling instance on the player's KidController, or null when AssetManager
	/// reports no assets; the static IsCrawling and IsInTransition accessors dereference it without
	/// a check, so they need that player to exist.
	/// </summary>
	private static CrawlingController Instance
	{
		get
		{
			if (!AssetManager.Exist) return null;
			return AssetManager.Player.GetComponent<KidController>().Crawling;
		}
	}

	/// <summary>
	/// Layer mask built once by Layer.MaskIgnore from the listed layer indices and passed to each
	/// OverlapSphere call in CanStandUp.
	/// </summary>
	private readonly int overlapCheckIgnoreLayers = Layer.MaskIgnore(new int[] { 8, 17, 13, 9, 10, 25 });

	public static bool IsCrawling
    {
        get { 	return Instance.isCrawling; }
        private set { Instance.isCrawling = value; }
    }

    private bool isCrawling;

    public bool UseCrawlSpeedForMovement { get; private set; }

    public static event Action CrawlingStarted {
        // Removing before adding keeps a handler from being subscribed twice when a listener
        // registers more than once; removal swallows the NullReferenceException thrown while
        // Instance is null, so listeners can unsubscribe after the player is gone.
        add { Instance.crawlingStarted -= value; Instance.crawlingStarted += value; }
        remove { try { Instance.crawlingStarted -= value; } catch (NullReferenceException) { } }
    }
    private event Action crawlingStarted;

    public static event Action CrawlingStopped {
        add { Instance.crawlingStopped -= value; Instance.crawlingStopped += value; }
        remove { try { Instance.crawlingStopped -= value; } catch (NullReferenceException) { } }
    }
    private event Action crawlingStopped;
    

    public static bool IsInTransition
    {
        get {
	        return Instance.isInTransition;
        }
        private set {
            Instance.isInTransition = value;
        }
    }

    private CapsuleCollider playerCollider;
    private SphereCollider feetCollider;
    private CameraBehaviour cameraBehaviour;
    private KidController kidController;
    private TeddyLight3 teddyLight;

    /// <summary>
    /// Delay before the collider and camera switch when the camera rig state is anything but NONE;
    /// without a rig the switch is scheduled with a zero delay.
    /// </summary>
    private float vrCameraFadeTime;



    [SerializeField] private PlayerAudioSource unableToStandErrorSound;

    private bool isInTransition = false;

    /// <summary>
    /// Static gate checked by both TryStartCrawling and TryStopCrawling, unlike
    /// AllowEnteringCrawlMode, which only blocks entering.
    /// </summary>
    public static bool IsAllowedToChangeCrawlMode = true;

	public bool AllowEnteringCrawlMode = true;

    /// <summary>
    /// Seconds after the switch to crawling before IsInTransition clears; crawlToUpTime plays the
    /// same role for standing up and also delays entering the upright movement state and
    /// SetStanding.
    /// </summary>
    [SerializeField] private float upToCrawlTime = 0.3f;
    [SerializeField] private float crawlToUpTime = 1.0f;
    
    /// <summary>
    /// Must run before any start, stop or CanStandUp call, since those use these cached colliders,
    /// camera and teddy light; FeetCollider is looked up as a child of the player's capsule.
    /// </summary>
    public void Initialize ()
    {
        playerCollider = AssetManager.Player.GetComponent<CapsuleCollider>();
        feetCollider = playerCollider.transform.Find("FeetCollider").GetComponent<SphereCollider>();
        cameraBehaviour = AssetManager.CameraBehaviour;
        kidController = playerCollider.GetComponent<KidController>();
        teddyLight = playerCollider.GetComponent<TeddyLight3>();
    }
    
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void ErrorCheck()
    {
        ReferenceVerifier.VerifyAllReferences(this, "KidController.Crawling", AssetManager.Player, ReferenceVerifier.VariableMode.All);
    }
    
    
    public bool TryStartCrawling ()
    {
	    // Crawling is refused while the teddy light is on or switching on, so the retry started by
	    // the coroutine below only succeeds once the light has been turned off.
	    if (teddyLight.CurrentState == TeddyLight3.State.Enabling || teddyLight.CurrentState == TeddyLight3.State.Enabled)
		    return false;

	    if (IsInTransition || !AllowEnteringCrawlMode || !IsAllowedToChangeCrawlMode) return false;

	    // Crawl is chosen when the kid is moving and CrawlIdle otherwise; the state machine has to
	    // accept it before anything else changes.
	    if (AnimationStateMachine.TryEnterMovementState(kidController.isMoving ? AnimationStateMachine.MovementState.Crawl : AnimationStateMachine.MovementState.CrawlIdle))
	    {
			// Set at once so a second call during the delay is refused, even though IsCrawling
			// only flips inside the callback; the method returns true before the switch actually
			// happens.
			IsInTransition = true;

		    DelayedExecution.AddDelayedCallback(Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.NONE ? vrCameraFadeTime : 0f, () =>
		    {
				if(crawlingStarted!=null)
					crawlingStarted();

				// Crawling disables the standing capsule and makes the feet sphere the body:
				// radius 0.2 lifted 0.05 up, against 0.15 at the origin when standing.
				playerCollider.enabled = false;
				feetCollider.radius = 0.2f;
				feetCollider.center = new Vector3( 0, 0.05f, 0 );
				UseCrawlSpeedForMovement = true;
				IsCrawling = true;

			    cameraBehaviour.SetCrawling();

			    DelayedExecution.AddDelayedCallback(upToCrawlTime, () =>
			    {
				    IsInTransition = false;
			    });
		    });
	    
	        return true;
	    }
	    else
	    {
		    // When the state machine refuses because the teddy light action is active, the light
		    // is turned off in a coroutine that retries crawling afterwards.
		    if (AnimationStateMachine.CurrentActionState == AnimationStateMachine.ActionState.TeddyLight)
		    {
			    kidController.StartCoroutine(RemoveTeddyLightAndCrawl());
		    }
	    }

	    return false;
    }

    /// <summary>
    /// Same sequence as TryStartCrawling, but it skips the teddy light check and both allow flags,
    /// keeping only the transition guard.
    /// </summary>
    public bool ForceStartCrawling()
    {
	    if (IsInTransition) return false;

	    if (AnimationStateMachine.TryEnterMovementState(kidController.isMoving ? AnimationStateMachine.MovementState.Crawl : AnimationStateMachine.MovementState.CrawlIdle))
	    {
			IsInTransition = true;

		    DelayedExecution.AddDelayedCallback(Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.NONE ? vrCameraFadeTime : 0f, () =>
		    {
				if(crawlingStarted!=null)
					crawlingStarted();

				playerCollider.enabled = false;
				feetCollider.radius = 0.2f;
				feetCollider.center = new Vector3( 0, 0.05f, 0 );
				UseCrawlSpeedForMovement = true;
				IsCrawling = true;

			    cameraBehaviour.SetCrawling();

			    DelayedExecution.AddDelayedCallback(upToCrawlTime, () =>
			    {
				    IsInTransition = false;
			    });
		    });
	    
	        return true;
	    }
	    else
	    {
		    if (AnimationStateMachine.CurrentActionState == AnimationStateMachine.ActionState.TeddyLight)
		    {
			    kidController.StartCoroutine(RemoveTeddyLightAndCrawl());
		    }
	    }

	    return false;
    }

	/// <summary>
	/// Acts only if the light is fully enabled: it waits for DisableLight to finish, then calls
	/// TryStartCrawling, so the allow flags and transition guard apply to the retry, and its result
	/// is dropped.
	/// </summary>
	private IEnumerator RemoveTeddyLightAndCrawl()
	{
		if (teddyLight.CurrentState == TeddyLight3.State.Enabled)
		{
			yield return kidController.StartCoroutine(teddyLight.DisableLight());
			TryStartCrawling();
		}
	}
    
    
    public bool TryStopCrawling ()
    {
	    if (IsInTransition || !IsAllowedToChangeCrawlMode) return false;

	    
	    // A blocked head plays the error sound and leaves the player crawling with nothing
	    // scheduled.
	    if (!CanStandUp())
	    {
		    unableToStandErrorSound.PlayAll();
			return false;
        }

        // The upright state is picked from the movement at the time of the call and only checked
        // here; it is entered after crawlToUpTime, and a refusal at that point is only logged.
        var newMovementState = kidController.isMoving ? AnimationStateMachine.MovementState.Walk : AnimationStateMachine.MovementState.Idle;

        if (!AnimationStateMachine.CanEnterMovementState(newMovementState))
	        return false;

        IsInTransition = true;

	    DelayedExecution.AddDelayedCallback(Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.NONE ? vrCameraFadeTime : 0f, () =>
	    {
		    if(crawlingStopped!=null)
			    crawlingStopped();

		    IsCrawling = false;

		    playerCollider.enabled = true;
		    feetCollider.radius = 0.15f;
		    feetCollider.center = Vector3.zero;

		    DelayedExecution.AddDelayedCallback(crawlToUpTime, () =>
		    {
			    // UseCrawlSpeedForMovement stays on through the whole stand-up delay, so the
			    // player keeps crawl speed until here, and it is left on if IsCrawling has become
			    // true again by then.
			    if (!IsCrawling)
				    UseCrawlSpeedForMovement = false;

			    IsInTransition = false;

			    if (!AnimationStateMachine.TryEnterMovementState(newMovementState))
			    {
				    Debug.Log(string.Format("Failed to enter state '{0}' when attempting to leave crawl mode", newMovementState));
			    }
			    cameraBehaviour.SetStanding();
		    });
	    });
	    
        return true;
    }

    
    
    public bool OnJumpPressed()
    {
        // Returns false when not crawling; otherwise a jump becomes a stand-up attempt and its
        // result is returned.
        if (!IsCrawling) return false;

        return TryStopCrawling();
    }
    
    
    public bool CanStandUp()
    {
        // The standing capsule is used as the shape to test even while disabled: its two end
        // sphere centres and their midpoint give three probe points along it.
        GeometryUtils.ExtractSphereCentersFromCapsule(playerCollider, out var playerColliderBottomSphere, out var playerColliderTopSphere);
        
        Vector3 playerColliderMiddleSphere = Vector3.Lerp(playerColliderBottomSphere, playerColliderTopSphere, 0.5f);

        // Probe radius is the capsule radius times the transform's x scale, then times 0.8; a 0.3
        // radius at scale 1 gives 0.24, leaving a margin inside the capsule's full width.
        float sphereCastRadius = playerCollider.radius * playerCollider.transform.lossyScale.x;

        sphereCastRadius *= 0.8f;
        
        DebugUtils.DrawLineSphereAroundPoint( playerColliderTopSphere, Color.magenta, sphereCastRadius, 1, false );
	    DebugUtils.DrawLineSphereAroundPoint( playerColliderMiddleSphere, Color.magenta, sphereCastRadius, 1, false );
	    DebugUtils.DrawLineSphereAroundPoint( playerColliderBottomSphere, Color.magenta, sphereCastRadius, 1, false );

	    // Hits from the three spheres are pooled, so one collider can appear more than once; only
	    // whether the list ends up empty matters. Trigger colliders are removed because they do
	    // not block standing.
	    List<Collider> overlappingColliders = new List<Collider>();
	    overlappingColliders.AddRange(Physics.OverlapSphere(playerColliderTopSphere, sphereCastRadius,
			    overlapCheckIgnoreLayers));
	    overlappingColliders.AddRange(Physics.OverlapSphere(playerColliderMiddleSphere, sphereCastRadius,
		    overlapCheckIgnoreLayers));
	    overlappingColliders.AddRange(Physics.OverlapSphere(playerColliderBottomSphere, sphereCastRadius,
		    overlapCheckIgnoreLayers));
	    overlappingColliders.RemoveAll(collider => collider.isTrigger);

	    // Each blocker is logged with its name, position, rotation and scale, passing the collider
	    // as the context object.
	    if (overlappingColliders.Count != 0)
	    {
		    for (int i = 0; i < overlappingColliders.Count; i++)
		    {
			    Debug.LogWarning("Cant Stand Up, Blocking Object: " + overlappingColliders[i].name + " : " +
			                     overlappingColliders[i].transform.position + " : " +
			                     overlappingColliders[i].transform.eulerAngles + " : " +
			                     overlappingColliders[i].transform.lossyScale, overlappingColliders[i]);
		    }
	    }

	    return overlappingColliders.Count == 0;
    }
}
