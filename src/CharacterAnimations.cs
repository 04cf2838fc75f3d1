using UnityEngine;

// Animation machine for UnityAnimationSystem child.
// This controls/interacts the merging/blending between all animations (locomotion, jumping, climbing, leaning, etc etc)
internal class CharacterAnimations : MonoBehaviour
{
    #region Menu Hands
    /********** Menu **********/
    // We store references to the Animation States so that we reset them when we move (they speed)
    // Might be slightly performance expensive but this can be changed later on
    private AnimationState handsInFrontOfFace;

	#endregion

	/********** Other Public Variables **********/
	[HideInInspector]
	public KidController kid; //Controller Object

	[HideInInspector]
	public CharacterMotor motor; //Character Motor

	/********** Leaning **********/
	[SerializeField]
	private float leanMoveSpeedMultiplier = 0.4f; // How slow the kid moves while leaning

	[SerializeField]
	private CapsuleCollider leaningCollider;

	[SerializeField]
	private float leanSpeed = 0.1f; // The speed at which the kid will switch from left to right or right to left

	[SerializeField][Range(0f, 1f)]
	private float maxLeanLeftWeight = 1f; // Left Peek Percentage

	[SerializeField][Range(0f, 1f)]
	private float maxLeanRightWeight = 1f; // Right Peek Percentage

	private float leanRatio = 0f;
	private AnimationState leanLeftAnimation;
	private AnimationState leanRightAnimation;

	private void OnDisable()
	{
		motor.CharacterLanded -= OnCharacterLanded;
		motor.CharacterLeftGround -= OnCharacterLeftGround;
	}

	private void OnEnable()
	{
		kid = GetComponent<KidController>();
		motor = GetComponent<CharacterMotor>();

		// These handlers are removed in OnDisable. Adding them here keeps one subscription per
		// enabled period.
		motor.CharacterLanded += OnCharacterLanded;
		motor.CharacterLeftGround += OnCharacterLeftGround;

		// Pre-Load Animations
		Animation anim = GetComponent<Animation>();

		handsInFrontOfFace = anim["Kid_Menu"];
		leanLeftAnimation = anim["Kid_LeanLeftIdle"];
		leanRightAnimation = anim["Kid_LeanRightIdle"];

		// Prepare Leaning
		Transform t = transform.Find("Reference/Hip/Spine1");
		Transform c = transform.Find("CameraCatParent");
		
		// The mixing transforms limit the lean clips to the spine chain and the camera parent, so
		// the lower body keeps its locomotion.
		leanLeftAnimation.AddMixingTransform(t);
		leanRightAnimation.AddMixingTransform(t);
		leanLeftAnimation.AddMixingTransform(c);
		leanRightAnimation.AddMixingTransform(c);

		// Set general animation properties
		SetAnimationProperties(GetComponent<Animation>());

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}

	private void OnCharacterLanded(float inAirDuration, Vector3 playerVelocity)
	{
		AnimationStateMachine.IsCharacterGrounded = true;
		kid.idleTimer = 0f;
	}

	private void OnCharacterLeftGround()
	{
		AnimationStateMachine.IsCharacterGrounded = false;
		kid.idleTimer = 0f;
	}

	// Helper function...
	// Default values: Layer = 0, Weight 0
	private static void SetAnimationProperties(AnimationState state, WrapMode wrapMode, int layer, float weight = 0, float speed = 1f, bool enabled = false)
	{
		state.wrapMode = wrapMode;
		state.layer = layer;
		state.weight = weight;
		state.speed = speed;
		state.enabled = enabled;
	}

	// Set Animation State Properties...
	private static void SetAnimationProperties(Animation anim)
	{
		// Climbing (Animations are not going to work with active ragdoll stuff/push reactions etc! They all rely on kid having pretty much zero velocity)
		SetAnimationProperties(anim["Kid_Climb"], WrapMode.ClampForever, 3, enabled: false);
		SetAnimationProperties(anim["Kid_Climb_Reposition"], WrapMode.ClampForever, 3, enabled: false);
		SetAnimationProperties(anim["Kid_Climb2"], WrapMode.ClampForever, 3, enabled: false);
		SetAnimationProperties(anim["Kid_Climb2_Reposition"], WrapMode.ClampForever, 3, enabled: false);

		// Hand IK
		// If using Hand IK, make sure to disable this to save on performance
		SetAnimationProperties(anim["Kid_GrabObjects"], WrapMode.Loop, 2, enabled: false);

		// Single hand animations (Also disable if using Hand IK)
		// Right Hand
		SetAnimationProperties(anim["Kid_GrabRightHand"], WrapMode.Loop, 2, enabled: false);
		
		// Left Hand
		SetAnimationProperties(anim["Kid_GrabLeftHand"], WrapMode.Loop, 2, enabled: false);

		// Leaning Animations (They need to be on layer 4 because they blend opposite of the crouching and climbing animations)
		SetAnimationProperties(anim["Kid_LeanLeftIdle"], WrapMode.Loop, 4);
		SetAnimationProperties(anim["Kid_LeanRightIdle"], WrapMode.Loop, 4);

		// Menu (High Layer)...
        SetAnimationProperties(anim["Kid_Menu"], WrapMode.ClampForever,
            int.MaxValue);

        // Sync idle layers...

        anim.SyncLayer(2);
		anim.SyncLayer(3);
		anim.SyncLayer(4);
	}

	#region Leaning Logic
	private bool IsLeaning
	{
		get { return !Obvaria.MathUtils.ApproximatelyEqual(leanRatio, 0f, 0.01f); }
	}

	private void LateUpdate()
	{
		// Leaning...

		float frame = Time.deltaTime / 0.0166666675f;
		bool left = InputHandler.IsActionHeld(KeybindingsMapper.Action.LeanLeft);
		bool right = InputHandler.IsActionHeld(KeybindingsMapper.Action.LeanRight);

		// No leaning while sprinting!
		if (kid.IsSprinting || CrawlingController.IsCrawling)
			left = right = false;
		
		// Leaning Input
		if (left || right)
		{
			// The ratio changes only if the state machine admits the Leaning state. Holding both
			// keys adds and subtracts the same step, so the ratio stays put.
			bool entered = AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Leaning);

			if (entered)
			{
				if (left)
					leanRatio -= leanSpeed * frame;
				
				if (right)
					leanRatio += leanSpeed * frame;
			}
		}

		// No Lean Input
		if (!left && !right)
		{
			// Without lean input the ratio decays by 10% per call. From 1 it needs about 66 calls
			// to drop under 0.001, and then it snaps to zero.
			leanRatio *= 0.9f;

			// The non-zero check makes the leave call fire once, on the call where the ratio snaps
			// to zero, and not on every idle frame afterwards.
			if (Obvaria.MathUtils.ApproximatelyEqual(leanRatio, 0f, 0.001f) && leanRatio != 0f)
			{
				leanRatio = 0f;
				AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Leaning);
			}
		}

		// Left weight is stored as a negative ratio, so the clamp range is -maxLeanLeftWeight to
		// maxLeanRightWeight. With both at 1 the ratio stays within -1..1.
		leanRatio = Mathf.Clamp(leanRatio, -maxLeanLeftWeight, maxLeanRightWeight);
		leanLeftAnimation.enabled = leanRightAnimation.enabled = IsLeaning;

		// Peek Stuff
		float leanLeftTime = Mathf.Clamp01(leanRatio * -1f);
		float leanRightTime = Mathf.Clamp01(leanRatio);
		
		if (IsLeaning)
		{
			float realPercentage = Mathf.Abs(leanRatio);

			// Movement scales linearly from 1 with no lean down to leanMoveSpeedMultiplier at full
			// lean. With 0.4 and a ratio of 0.5, the multiplier is 1 - 0.5 * 0.6 = 0.7.
			float toSubtract = realPercentage * (1f - leanMoveSpeedMultiplier);
			float overallPercentage = 1f - toSubtract;

			kid.moveMultiplier = new Vector3(overallPercentage, overallPercentage, overallPercentage);
			leaningCollider.enabled = true;
		}
		else
		{
			kid.moveMultiplier = Vector3.one;
			leaningCollider.enabled = false;
		}
		
		leanLeftAnimation.weight = leanLeftTime;
		leanRightAnimation.weight = leanRightTime;
	}
	#endregion

	/********** Hand In Front Of Face Code for Menu**********/
	public float PutHandsInFrontOfFaceDuration
	{
		get {
			return handsInFrontOfFace.length;
		}
	}

	public bool AreHandsInFrontOfFace { get; private set; }

	public void PutHandsInFrontOfFace()
	{
		handsInFrontOfFace.GhettoPlay();
		AreHandsInFrontOfFace = true;
	}

	/// <summary>
	/// The clip plays backwards from its end, which brings the hands down with the same clip used
	/// to raise them.
	/// </summary>
	public void PutHandsDown()
	{
		handsInFrontOfFace.GhettoPlay();
		handsInFrontOfFace.speed = -1f;
		handsInFrontOfFace.normalizedTime = 1f;
	}

	/// <summary>
	/// Only this method clears AreHandsInFrontOfFace. PutHandsDown leaves it true.
	/// </summary>
	public void DisableMenuHandsAnimation()
	{
		handsInFrontOfFace.Reset();
		AreHandsInFrontOfFace = false;
	}
}
