/*
 * Extends the animator helper with a longer CustomState list and with SetCustomState overloads
 * that store the state before forwarding it. It also adds a ladder-climb coroutine and two audio
 * callbacks that play configured sources.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class AgentMecanimTeddy : AgentMecanim {

    public enum CustomState
    {
        None = 0,
        Climb = 1,
		WashingMachine = 2,

		// Kid Part 1
		LookForToys = 3,
		PutInBowl = 4,
		ReachDownInBowl = 5,
		LookAtItem = 6,
		LookAtPipe = 7,
		TalkGenericQuestion = 8,
		TalkGenericEager = 9,
		GrabItem = 10,
		OfferItem = 11,
		HoldOutHand = 12,
		Turn = 13,
		PickUpObject = 14,
		LookInBowl = 15,
		DownFromTable = 16,
		LookInBowlSurprised = 17,
		
		// Kid Part 2
		WashingMachineStart = 18
    }

    public CustomState customState = CustomState.None;

	/// <summary>
	/// Holds the sources played by TeddyStep and TeddyCloth.
	/// </summary>
	public TeddyAudio teddyAudio = new TeddyAudio();

    [System.Serializable]
    public class TeddyAudio
    {
        public PlayerAudioSource test;
        public PlayerAudioSource audioTeddyCloth;
    }

    public void SetCustomState(float resetAfterSeconds = 0f)
    {
        SetCustomState<CustomState>(customState, resetAfterSeconds);
    }

    public void SetCustomState(CustomState state, float resetAfterSeconds = 0f)
    {
        customState = state;
        SetCustomState<CustomState>(state, resetAfterSeconds);
    }

    public void SetCustomState(string stateMachineName, string stateName, CustomState state, float resetAfterSeconds = 0f)
    {
        customState = state;
        SetCustomState<CustomState>(stateMachineName, stateName, state, resetAfterSeconds);
    }

    /// <summary>
    /// Uses the enum name as the state machine name, so CustomState.Climb targets machine "Climb".
    /// </summary>
    public void SetCustomState(CustomState state, string stateName, float resetAfterSeconds = 0f)
    {
        customState = state;
        SetCustomState<CustomState>(state.ToString(), stateName, state, resetAfterSeconds);
    }

	/// <summary>
	/// Turns off the NavMeshAgent, sets the state and waits for it to be entered. Then, each frame,
	/// it matches the right hand to rightHand's position between the animator's MatchStart and
	/// MatchEnd values until the state passes 96% of its length.
	/// </summary>
	public IEnumerator Climb(CustomState customState, string customName, Transform rightHand)
	{
		NavMeshAgent nmAgent = GetComponent<NavMeshAgent>();
		nmAgent.enabled = false;
		isClimbing = true;
		
		SetCustomState(customState, customName);
		
		yield return StartCoroutine(WaitForStateToEnter(customState.ToString(), customName));
		
		while(isClimbing)
		{
			// Match Hand with ladder.
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			
			// The weight mask gives full weight to all position axes and zero to rotation, so
			// rightHand.rotation has no effect.
			animator.MatchTarget(
				rightHand.position,
				rightHand.rotation,
				AvatarTarget.RightHand,
				new MatchTargetWeightMask(new Vector3(1f, 1f, 1f), 0f),
				animator.GetFloat("MatchStart"),
				animator.GetFloat("MatchEnd"));
			
			// normalizedTime counts loops as whole numbers, so 0.96 means 96% through the first
			// pass.
			if (state.normalizedTime > 0.96)
			{
				isClimbing = false;
				Debug.Log("Jumping NETHERLAND");
			}
			yield return null;
		}
		yield return null;
	}

    public void TeddyStep()
    {
        teddyAudio.test.PlayAll(false);
    }

    public void TeddyCloth()
    {
        teddyAudio.audioTeddyCloth.PlayAll(false);
    }

    private void LateUpdate()
    {
    }
}
