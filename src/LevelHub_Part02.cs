/*
 * Drives the teddy through this hub part as timed coroutines and input-machine events. OnEnable
 * subscribes to the machine's events and starts EnteredLevel, which after 4 seconds spawns the
 * teddy at the pipe and has it follow the player. When the trigger calls StartEvent, the teddy
 * walks the player to the machine, hands over the key item and enables the machine. The machine's
 * ItemStored event starts MoveToDoor, which leads to the button routine, the door effects and the
 * exit. ExitActivated lets the player carry the teddy again. Every coroutine moves the teddy
 * through SetPath, using the agentLocomotion reference that Start looks up.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

//boiling pot
public class LevelHub_Part02 : HubEventBase
{
	[SerializeField]
	private GameObject teddyHandPosition;
	[SerializeField]
	[HideInInspector]
	private AgentLocomotion agentLocomotion;
    [SerializeField]
    private AgentMecanimTeddy agentMecanim;
    [SerializeField]
	private MotherHeadLook headLookTeddy;
    [SerializeField]
    private Transform mainObjectPosition;

    [SerializeField]
    private PlayerAudioSource audioMom;
    [SerializeField]
    private PlayerAudioSource audioDoorUnstuck;
    [SerializeField]
    private PlayerAudioSource audioLevelChange;
    [SerializeField]
    private PlayerAudioSource audioDoorClose;
    [SerializeField]
    private PlayerAudioSource audioTeddyButton;
    [SerializeField]
    private PlayerAudioSource audioTeddyStrain;
    [SerializeField]
    private PlayerAudioSource audioInsertKey;
    [SerializeField]
    private PlayerAudioSource audioMusicBox;


    [SerializeField]
    private LevelHub_Load hubLoad;
    [SerializeField]
    private LevelHub_InputMachine inputMachine;
    [SerializeField]
    private Transform inputMachineLocation;
    [SerializeField]
    private LevelHub_TeddyPaths teddypath;
    [SerializeField]
    private LevelHub_TeddyFollow teddyfollow;
    [SerializeField]
    private SkinnedMeshRenderer teddyBackMesh;

    [SerializeField]
    private GameObject doorTeddyEffects;

   

    /// <summary>
    /// Filled in OnEnable with FindObjectOfType when not already set, then passed to the inherited
    /// button routine in MoveToDoor.
    /// </summary>
    private LevelHub_DoorButtons buttons;

	/// <summary>
	/// Taken from agentLocomotion's object in Start, so moving this transform moves the teddy agent
	/// itself.
	/// </summary>
	private Rigidbody teddyRB;
	private GameObject key;

    #region Enable Disable
	/// <summary>
	/// Each handler attached here is detached in OnDisable, so enable/disable cycles do not stack
	/// subscriptions. EnteredLevel starts here, before Start, but its 4 second wait leaves Start
	/// time to fill agentLocomotion and teddyRB.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable ();

        inputMachine.StartPuttingItemIntoMachine += StartPuttingItemIntoMachine;
        inputMachine.ItemPutIntoMachine += ItemPutIntoMachine;
        inputMachine.MachineDoorClosed += MachineDoorClosed;
        inputMachine.ExitActivation += ExitActivation;
        inputMachine.ExitActivated += ExitActivated;
        inputMachine.ItemStored += ItemStored;

        if (buttons == null)
        {
            buttons = FindObjectOfType<LevelHub_DoorButtons>();
        }

        StartCoroutine(EnteredLevel());
	}

    protected override void OnDisable()
    {
        base.OnDisable();

        inputMachine.StartPuttingItemIntoMachine -= StartPuttingItemIntoMachine;
        inputMachine.ItemPutIntoMachine -= ItemPutIntoMachine;
        inputMachine.MachineDoorClosed -= MachineDoorClosed;
        inputMachine.ExitActivation -= ExitActivation;
        inputMachine.ExitActivated -= ExitActivated;
        inputMachine.ItemStored -= ItemStored;
    }
    #endregion

    private void Start()
	{
		// agentLocomotion is hidden in the Inspector and looked up here. If agentMecanim is unset,
		// it keeps its serialized value and the teddyRB lookup below depends on it.
		if(agentMecanim != null)
		{
            agentLocomotion = agentMecanim.gameObject.GetComponent<AgentLocomotion>();	
		}

		teddyRB = agentLocomotion.GetComponent<Rigidbody>();

		AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = false;
		// The key item is added one second after Start through DelayedExecution rather than in the
		// same frame.
		DelayedExecution.AddDelayedCallback(1, ()=>
		{
			Inventory.AddItem(hubLoad.CurrentKeyObjectInventoryItem);
		});	
	}

    /// <summary>
    /// FollowtoDoor is started without being awaited, and the zero-second wait then ends this
    /// coroutine.
    /// </summary>
    private IEnumerator EnteredLevel()
    {
		yield return new WaitForSeconds (4);


		StartCoroutine (FollowtoDoor ());

		yield return new WaitForSeconds (0);

    }


	public void StartEvent()
	{
		StartCoroutine (CoroutineEventActions ());
	}


	/// <summary>
	/// Takes the teddy from the kid, places the agent at the door spawn and activates it, then
	/// waits until ExplainToKid has finished.
	/// </summary>
	private IEnumerator CoroutineEventActions()
	{
        hubLoad.DisableTeddyFromKid ();

        agentMecanim.gameObject.transform.position = teddypath.teddyAtDoorSpawn.transform.position;
        agentMecanim.gameObject.SetActive (true);


		yield return StartCoroutine (ExplainToKid());
	}

	private IEnumerator FollowtoDoor()
	{
        UnityEngine.AI.NavMeshAgent teddyAgent = agentLocomotion.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
        teddyBackMesh.enabled = false;

        teddyfollow.canPickUpDownTeddy = true;
		// The NavMeshAgent and locomotion are both off while the teddy is teleported to the pipe
		// spawn. An enabled NavMeshAgent drives the transform itself, so they are switched back on
		// only after the move.
		teddyAgent.enabled = false;
        agentLocomotion.enabled = false;
        teddyRB.transform.position = teddypath.spawnAtPipe.transform.position;
        teddyRB.gameObject.SetActive(true);
        teddyAgent.enabled = true;
        agentLocomotion.enabled = true;


		// The 0.1 second pause comes before the teddy turns to the player and walks to the plank.
		// Following starts only once that path completes.
		yield return new WaitForSeconds (0.1f);
		yield return StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));

		yield return StartCoroutine (SetPath(teddypath.startMoveToPlank));
        teddyfollow.StartFollowPlayer();
        yield return null;
    }

	private IEnumerator ExplainToKid()
	{       


		// Pickup is switched off and following stops before the scripted walk. ExitActivated
		// switches pickup back on.
		teddyfollow.canPickUpDownTeddy = false;

		teddyfollow.StopFollowPlayer ();
		
		var navAgent = agentLocomotion.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();

		navAgent.enabled = true;
		agentLocomotion.enabled = true;
		
		agentMecanim.gameObject.transform.position = teddypath.teddyAtDoorSpawn.transform.position;
		
		
		
		
		yield return new WaitForSeconds (0.7f);
		// The position is assigned again after the 0.7 second wait, once the just-enabled agent
		// has run for some frames.
		agentMecanim.gameObject.transform.position = teddypath.teddyAtDoorSpawn.transform.position;
		
		ScreenTextManager.PostToScreen ("VA_Hub2_Teddy_05", false, 0f, PostToScreenType.Subtitle);
		yield return StartCoroutine (SetPath (teddypath.middleOfRoomPos));

        ScreenTextManager.PostToScreen("VA_Hub2_Teddy_06", false, 0f, PostToScreenType.Subtitle);
        ScreenTextManager.PostToScreen("VA_Hub2_Teddy_07", false, 0f, PostToScreenType.Subtitle);

        // The player deposits this key item in the input machine, and the machine's ItemStored
        // event drives the next step.
        Inventory.AddItem(hubLoad.CurrentKeyObjectInventoryItem);

        yield return new WaitForSeconds (5);

		yield return StartCoroutine (SetPath (teddypath.depositItemPos));
        // The machine is enabled only after the 5 second pause and the walk to the deposit point.
        inputMachine.EnableInputMachine();

        yield return StartCoroutine(agentMecanim.RotateTowardPos (teddypath.depositItemCenter.transform.position));

		agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.TalkGenericEager, "Teddy_GenericTalkEager");
		
		yield return new WaitForSeconds (2);
		
        yield return StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
    }

    


	/// <summary>
	/// Started from ItemStored. The 2 second wait plus the 3 second callback delay puts the
	/// subtitle about 5 seconds after arrival, and it fires whether or not the button routine below
	/// has finished.
	/// </summary>
	private IEnumerator MoveToDoor()
	{
		yield return StartCoroutine (SetPath (teddypath.inFrontOfTeddyButton));

		yield return new WaitForSeconds(2);
		DelayedExecution.AddDelayedCallback(3, ()=>
		{
			ScreenTextManager.PostToScreen ("VA_Hub2_Teddy_11", true);
		});

        // Yielding the IEnumerator directly makes Unity run the inherited routine as a nested
        // coroutine. The door audio, effects and exit follow only once it completes.
        yield return TeddyPressButtonWaitForPlayer(agentMecanim, teddypath, buttons);



        audioDoorUnstuck.PlayAll();
        audioLevelChange.PlayAll();
        doorTeddyEffects.SetActive(true);
        


        // Fades begin right after playback starts, with 6 for the door sound and 16 for the
        // level-change sound.
        audioDoorUnstuck.FadeDownAll(6);
        audioLevelChange.FadeDownAll(16);

        inputMachine.ActivateExitVoid ();


        yield return StartCoroutine (SetPath (teddypath.hexadoorFront));
    }

	/// <summary>
	/// Calls Continue and hands the waypoints to SetPath, then yields one frame at a time until
	/// AgentDone reports true. If it never does, the calling coroutine never resumes.
	/// </summary>
	private IEnumerator SetPath(params GameObject[] path)
	{
		agentLocomotion.Continue ();
		agentLocomotion.SetPath (path);
		while(!agentLocomotion.AgentDone())
		{
			yield return null;
		}
	}
	private void TeddyLookAt(Transform objectPosition)
	{
		if(objectPosition == null)
			return;
		
		// Rotation updates are turned off so locomotion does not turn the teddy back. The target's
		// y is replaced with the teddy's own height, so the teddy only turns about its vertical
		// axis.
		agentLocomotion.UpdateRotation = false;
        agentLocomotion.gameObject.transform.LookAt(new Vector3(objectPosition.position.x, agentLocomotion.gameObject.transform.position.y, objectPosition.position.z));
    }

    private void StartPuttingItemIntoMachine()
    {
    }

    private void ItemPutIntoMachine()
    {

        audioInsertKey.PlayAll();
    }

    private void MachineDoorClosed()
    {
        audioDoorClose.PlayAll();
    }

    /// <summary>
    /// The mom audio is delayed 2 seconds, while MoveToDoor starts in the same frame.
    /// </summary>
    private void ItemStored()
    {
        DelayedExecution.AddDelayedCallback(2, () =>
        {
            audioMom.PlayAll();
        });
    

        StartCoroutine(MoveToDoor());
        
    }

    private void ExitActivation()
    {
    }

    /// <summary>
    /// The turn toward the player is started but not awaited, so pickup is re-enabled in the same
    /// frame.
    /// </summary>
    private void ExitActivated()
    {
        audioMusicBox.PlayAll();

        ScreenTextManager.PostToScreen("VA_Hub2_Teddy_13", false, 0, PostToScreenType.Subtitle);
        StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        teddyfollow.canPickUpDownTeddy = true;

    }
    #region classes

        [System.Serializable]
    private class TeddyPositions
	{
		public Transform lookAtPosition;
		public Transform climbPosition;
		public Transform moveCloserToBowlPosition;
		public Transform bowlClimbPosition;
		public Transform TeddyJumpFromTable;
		public Transform TeddyFloorPos;
    }

	[System.Serializable]
	private class Audio
	{
        public AmbiencePlayer ambCauldron;
        public AmbiencePlayer ambPipe;
        public AmbiencePlayer ambInit;

        public PlayerAudioSource audioKeyObject;
		public PlayerAudioSource audioSplash;
		public PlayerAudioSource audiodrip;
        public PlayerAudioSource audioMusicBox;
    }
    #endregion
}
