/*
 * Runs the hub's scripted teddy sequence as a chain of coroutines driven by time, subtitle
 * completion and input-machine events. Start resolves the teddy's components and runs
 * EnteredLevel, which hides the teddy, then spawns it at the pipe, walks it to the plank and has
 * it follow the player. When the player enters the trigger, ExplainToKid has the teddy pick up a
 * toy, walk to the deposit point and enable the input machine. From then on, the machine's events
 * take over: ItemStored starts the two-button door sequence in MoveToDoor, and ExitActivated
 * starts the closing dialogue. Every scripted walk goes through SetPath, which blocks until the
 * locomotion agent reports it is done.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.AI;

public class LevelHub_Part01 : EventBase
{
	/// <summary>
	/// Inspector-editable bundle of a clip, a collider, a deposit position and a colour;
	/// activationColor starts as black.
	/// </summary>
	[Serializable]
	public class ImaginationEvent
	{
		public AnimationClip kidClip;
		public Rigidbody depositItemCollider;
		public GameObject playerDepositPosition;
		public Color activationColor = Color.black;
	}

	[SerializeField]
	GameObject teddyHandPosition = null;
    /// <summary>
    /// Hidden in the inspector because Start replaces it with the AgentLocomotion on agentMecanim's
    /// object whenever agentMecanim is set.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private AgentLocomotion agentLocomotion = null;
    [SerializeField]
    AgentMecanimTeddy agentMecanim = null;
    [SerializeField]
    private MotherHeadLook headLookTeddy = null;
    [SerializeField]
    Transform mainObjectPosition = null;
    /// <summary>
    /// Not serialized; OnEnable finds it in the scene the first time it is null.
    /// </summary>
    private LevelHub_DoorButtons buttons;
    [SerializeField]
    LevelHub_TeddyPaths teddypath = null;
    [SerializeField]
    GameObject toyToPickUp = null;
    [SerializeField]
    GameObject hexadoorTriggerpoint = null;
    [SerializeField]
    LevelHub_TeddyFollow teddyfollow = null;
	[SerializeField]
	LevelHub_Load hubLoad = null;
	[SerializeField]
	LevelHub_InputMachine inputMachine = null;

    [SerializeField]
    SkinnedMeshRenderer teddyBackMesh = null;

	[SerializeField]
	GameObject doorTeddyEffects = null;
	[SerializeField]
	Material interactableMaterial = null;
	[SerializeField]
	MeshRenderer interactableGameobject = null;

	[SerializeField]
	PlayerAudioSource audioTeddyStrain = null;
	PlayerRaycaster raycaster;

	/// <summary>
	/// Taken from the locomotion object in Start; it serves as the handle for moving, showing and
	/// hiding the teddy.
	/// </summary>
	Rigidbody teddyRB;
	/// <summary>
	/// The interactable renderer's original shared material, cached in Start.
	/// </summary>
	Material nonInteractableMaterial;
	bool useInteractableMaterial = true;

	[SerializeField]
	Audio audio = new Audio ();

	bool doorOpen = false;
	bool waitForHexadoorClick = false;

	/// <summary>
	/// Groups the sound sources so the inspector shows them as one foldout, created inline so the
	/// field is never null.
	/// </summary>
	[Serializable]
	class Audio
	{
		public AmbiencePlayer ambCauldron = null;
		public AmbiencePlayer ambPipe = null;
		public AmbiencePlayer ambInit = null;

		public PlayerAudioSource audioInsertKey = null;
		public PlayerAudioSource audioKeyObject = null;
		public PlayerAudioSource audioSplash = null;
		public PlayerAudioSource audioCauldron = null;
		public PlayerAudioSource audiodrip = null;
		public PlayerAudioSource audioCloth = null;
		public PlayerAudioSource audioTeddy = null;
		public PlayerAudioSource audioTeddyClimb = null;
		public PlayerAudioSource audioTeddyStrain = null;
		public PlayerAudioSource audioKidSpeak = null;
		public PlayerAudioSource audioFall = null;
		public GameObject audioZone = null;
		public PlayerAudioSource audioMom = null;
		public PlayerAudioSource audioMomPre = null;
		public PlayerAudioSource audioDoorUnstuck = null;
		public PlayerAudioSource audioDoorClosed = null;
		public PlayerAudioSource audioLevelChange = null;
		public PlayerAudioSource audioTeddyButton = null;
	}

    /// <summary>
    /// Written by WaitForPlayerPress and polled by MoveToDoor, so the two coroutines share it while
    /// they run side by side.
    /// </summary>
    private bool _playerPressed = false;
	/// <summary>
	/// Rich-text template for DebugSay: the speaker in bold, the line in cyan italics.
	/// </summary>
	private const string sayStringFormat = "<b>{0}</b> says: <color=cyan><i>{1}</i></color>";

	/// <summary>
	/// Unity calls OnEnable before Start, so the activation below uses the serialized locomotion
	/// reference, not the one Start looks up.
	/// </summary>
	protected override void OnEnable()
	{
        base.OnEnable();
        agentLocomotion.gameObject.SetActive(true);
        if (buttons == null)
        {
            buttons = FindObjectOfType<LevelHub_DoorButtons>();
        }

		// These six subscriptions must match the six removals in OnDisable; otherwise disabling
		// and re-enabling would attach each handler twice.
		inputMachine.StartPuttingItemIntoMachine += StartPuttingItemIntoMachine;
		inputMachine.ItemPutIntoMachine += ItemPutIntoMachine;
		inputMachine.MachineDoorClosed += MachineDoorClosed;
		inputMachine.ExitActivation += ExitActivation;
		inputMachine.ExitActivated += ExitActivated;
		inputMachine.ItemStored += ItemStored;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        agentLocomotion.gameObject.SetActive(false);
        inputMachine.StartPuttingItemIntoMachine -= StartPuttingItemIntoMachine;
		inputMachine.ItemPutIntoMachine -= ItemPutIntoMachine;
		inputMachine.MachineDoorClosed -= MachineDoorClosed;
		inputMachine.ExitActivation -= ExitActivation;
		inputMachine.ExitActivated -= ExitActivated;
		inputMachine.ItemStored -= ItemStored;
    }

    /// <summary>
    /// Order matters here: agentLocomotion must be resolved before teddyRB is read from it.
    /// </summary>
    private void Start()
    {
        if(agentMecanim != null)
        {
            agentLocomotion = agentMecanim.gameObject.GetComponent<AgentLocomotion>();
        }
        raycaster = player.GetComponent<PlayerRaycaster> ();

        teddyRB = agentLocomotion.GetComponent<Rigidbody>();

		nonInteractableMaterial = interactableGameobject.sharedMaterial;

        StartCoroutine(EnteredLevel());

		// The key object goes into the inventory one second after Start rather than at once.
		DelayedExecution.AddDelayedCallback (1f, delegate {
			Inventory.AddItem(hubLoad.CurrentKeyObjectInventoryItem);
		});
	}

    /// <summary>
    /// The whole explanation runs through CoroutineEventActions, which at present only awaits
    /// ExplainToKid.
    /// </summary>
    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(CoroutineEventActions());
    }

    /// <summary>
    /// The teddy light is made unusable and the teddy hidden for 4 s before it appears at the pipe.
    /// </summary>
    public IEnumerator EnteredLevel()
    {
        AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = false;
        teddyRB.gameObject.SetActive(false);
        yield return new WaitForSeconds(4f);
        yield return StartCoroutine(FollowtoDoor());
    }

    IEnumerator CoroutineEventActions()
    {
        yield return StartCoroutine(ExplainToKid());
    }

    IEnumerator FollowtoDoor()
    {
        teddyBackMesh.enabled = false;
        teddyfollow.canPickUpDownTeddy = true;
        // The NavMeshAgent and locomotion are off while the transform is moved and on again
        // afterwards. This lets the agent take up the new pipe spawn position instead of holding
        // its previous one on the navmesh.
        NavMeshAgent teddyAgent = agentLocomotion.gameObject.GetComponent<NavMeshAgent>();
        teddyAgent.enabled = false;
        agentLocomotion.enabled = false;
        teddyRB.transform.position = teddypath.spawnAtPipe.transform.position;
        teddyRB.gameObject.SetActive(true);
        teddyAgent.enabled = true;
        agentLocomotion.enabled = true;

        yield return new WaitForSeconds(0.1f);
        yield return StartCoroutine (agentMecanim.RotateTowardPos (AssetManager.Player.transform.position));
        yield return StartCoroutine (SetPath (teddypath.startMoveToPlank));
        // Following starts only after the walk to the plank has finished.
        teddyfollow.StartFollowPlayer();

        yield return null;
    }


    IEnumerator MoveToToyObject()
    {
        // Pickup and following are switched off so the player cannot carry the teddy or pull it
        // away during the toy scene.
        teddyfollow.canPickUpDownTeddy = false;
        teddyfollow.StopFollowPlayer();
        NavMeshAgent navAgent = agentLocomotion.gameObject.GetComponent<NavMeshAgent>();
        navAgent.enabled = true;
        agentLocomotion.enabled = true;
        headLookTeddy.FadeHeadWeightTo(0);
        yield return StartCoroutine (SetPath (toyToPickUp));
        AudioManager.CheckAndPlay (audio.audioTeddy);
        agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.PickUpObject,"Teddy_PickUpObject", 0);
        // The 0.75 s wait lines up the attach with the pickup animation.
        yield return new WaitForSeconds(0.75f);
        //pick up the object
        Transform prevParent = toyToPickUp.transform.parent;
        // Child 0 is the physical toy and child 1 a marker for its held pose. The toy copies the
        // marker's local pose, and the root is then parented to the hand at zero offset, which
        // places the toy at that pose relative to the hand.
        Transform child = toyToPickUp.transform.GetChild(0);
        child.GetComponent<Collider>().enabled = false;
        child.GetComponent<Rigidbody>().useGravity = false;
        // Collider off and kinematic on, so physics cannot push the toy out of the hand while it
        // is parented.
        child.GetComponent<Rigidbody>().isKinematic = true;
        Transform target = toyToPickUp.transform.GetChild(1);
        child.localPosition = target.localPosition;
        child.localEulerAngles = target.localEulerAngles;
        toyToPickUp.transform.parent = teddyHandPosition.transform;
        toyToPickUp.transform.localPosition = Vector3.zero;
        toyToPickUp.transform.localEulerAngles = Vector3.zero;
        yield return new WaitForSeconds(2.25f);
        //put the object back down
        toyToPickUp.transform.parent = prevParent;
        child.GetComponent<Collider>().enabled = true;
        child.GetComponent<Rigidbody>().useGravity = true;
        child.GetComponent<Rigidbody>().isKinematic = false;
        // The coroutine does not return until the animator has left the pickup state, so callers
        // resume with the teddy free to walk.
        yield return StartCoroutine (agentMecanim.WaitForStateToExit (AgentMecanimTeddy.CustomState.PickUpObject.ToString(), "Teddy_PickUpObject"));

    }

    IEnumerator ExplainToKid()
    {
        yield return StartCoroutine(MoveToToyObject());

        yield return StartCoroutine (SetPath (teddypath.hexadoorLookatPos));
        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_08", false, 0f, PostToScreenType.Subtitle);

        yield return new WaitForSeconds (2f);

        ScreenTextManager.PostToScreen ("VA_Hub1_Teddy_09", false, 0f, PostToScreenType.Subtitle);
        yield return StartCoroutine (ScreenTextManager.WaitForScreenTextToFinish ("VA_Hub1_Teddy_09", PostToScreenType.Subtitle));

        // Both rotations run without being awaited, the second one second after the first, while
        // the next subtitle and walk go ahead.
        StartCoroutine (agentMecanim.RotateTowardPos (teddypath.depositLookat.transform.position));
        yield return new WaitForSeconds (1f);
        StartCoroutine (agentMecanim.RotateTowardPos (teddypath.depositLookat.transform.position));

        ScreenTextManager.PostToScreen ("VA_Hub1_Teddy_10", false, 0f, PostToScreenType.Subtitle);
        yield return StartCoroutine (SetPath (teddypath.depositFront));
        // The position is snapped to depositFront after the walk, so the look-in-pipe animation
        // starts from that exact point and not wherever the agent stopped.
        teddyRB.transform.position = teddypath.depositFront.transform.position;
        ScreenTextManager.PostToScreen ("VA_Hub1_Teddy_11", false, 0f, PostToScreenType.Subtitle);

        yield return StartCoroutine (agentMecanim.RotateTowardPos (teddypath.depositLookat.transform.position));
        audio.audioTeddyClimb.PlayAll();
        audio.audioTeddyStrain.NewRandomizedClipAndPlay();
        agentMecanim.animator.Play("Teddy_LookInPipe");
        // The 14 s wait covers the climb and look-in-pipe animation before the teddy walks on.
        yield return new WaitForSeconds(14f);

        ScreenTextManager.PostToScreen ("VA_Hub1_Teddy_12", false, 0f, PostToScreenType.Subtitle);
        yield return StartCoroutine (SetPath (teddypath.depositItemPos));
		// Adds the key object a second time, besides the add scheduled in Start.
		Inventory.AddItem(hubLoad.CurrentKeyObjectInventoryItem);

        yield return StartCoroutine (agentMecanim.RotateTowardPos (AssetManager.Player.transform.position));

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_13", false, 0f, PostToScreenType.Subtitle);

        // After this, nothing in this coroutine moves the story on; the input machine's events
        // take over.
        inputMachine.EnableInputMachine ();

        agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.TalkGenericEager, "Teddy_GenericTalkEager");

        ScreenTextManager.PostToScreen ("ActivateInventoryItem", false, 0f, PostToScreenType.Hint);

        yield return new WaitForSeconds(2f);

        yield return StartCoroutine(agentMecanim.RotateTowardPos(teddypath.depositItemCenter.transform.position));

    }

    /// <summary>
    /// The kid's voice plays at once, and the key-insertion sound follows 1.9 s later.
    /// </summary>
    void StartPuttingItemIntoMachine()
    {
        audio.audioKidSpeak.NewRandomizedClipAndPlay();
        DelayedExecution.AddDelayedCallback (1.9f, delegate {
            audio.audioInsertKey.PlayAll();
        });
    }
    void ItemPutIntoMachine()
    {

    }
    void MachineDoorClosed()
    {
        audio.audioDoorClosed.PlayAll();
    }
    void ExitActivation()
    {


    }
    /// <summary>
    /// The door sequence starts while the earlier mother audio fades to zero over one second and
    /// the next mother audio starts.
    /// </summary>
    void ItemStored()
    {
        StartCoroutine(MoveToDoor());
        audio.audioMomPre.FadeDownAll(1f, 0f);
		AudioManager.CheckAndPlay (audio.audioMom);
    }

    /// <summary>
    /// Two seconds in, the teddy turns toward the player and can be picked up again; EndingTalk
    /// starts this without awaiting it.
    /// </summary>
    IEnumerator Exit()
    {
        yield return new WaitForSeconds(2f);
        StartCoroutine (agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        teddyfollow.canPickUpDownTeddy = true;
        yield return new WaitForSeconds(0f);

    }

    /// <summary>
    /// Each of the three lines waits for its subtitle to finish, and the teddy turns toward the
    /// player again before each one to track a player who has moved.
    /// </summary>
    IEnumerator EndingTalk ()
    {

        agentMecanim.animator.CrossFade ("Teddy_GenericTalkEagerLooping", 0.3f);


        StartCoroutine(Exit());

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_20", false, 0f, PostToScreenType.Subtitle);
    

        StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        yield return ScreenTextManager.WaitForScreenTextToFinish("VA_Hub1_Teddy_20", PostToScreenType.Subtitle);

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_21", false, 0f, PostToScreenType.Subtitle);
        StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        yield return ScreenTextManager.WaitForScreenTextToFinish("VA_Hub1_Teddy_21", PostToScreenType.Subtitle);

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_22", false, 0f, PostToScreenType.Subtitle);
        StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        yield return ScreenTextManager.WaitForScreenTextToFinish("VA_Hub1_Teddy_22", PostToScreenType.Subtitle);

        StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        agentMecanim.animator.CrossFade ("Teddy_V_MemoriesOpenDoor", 0.5f);

        // The last line is posted only if the player has not picked up the teddy by this point.
        if ( !teddyfollow.hasPickedUpTeddy )
        {
            ScreenTextManager.PostToScreen("VA_Hub1_Teddy_26", false, 0f, PostToScreenType.Subtitle);
        }
    }

    void ExitActivated ()
    {
        StartCoroutine (EndingTalk ());

    }

	/// <summary>
	/// Continue comes before SetPath so a stopped agent walks the new waypoints. The loop then
	/// checks AgentDone once per frame, so every caller waits for the whole path.
	/// </summary>
	private IEnumerator SetPath(params GameObject[] path)
	{
		agentLocomotion.Continue ();
		agentLocomotion.SetPath (path);
		while( ! agentLocomotion.AgentDone() )
		{
			yield return null;
		}
	}

	private IEnumerator MoveToDoor()
	{
        // Looked up from the teddy's rigidbody object; within this coroutine it takes the place of
        // the field of the same name.
        AgentLocomotion agentLocomotion = teddyRB.GetComponent<AgentLocomotion>();
        yield return new WaitForSeconds(2f);
        headLookTeddy.target = teddypath.teddyLookAtPipe.transform;
        headLookTeddy.FadeHeadWeightTo(1);
        yield return new WaitForSeconds(3f);
        headLookTeddy.FadeHeadWeightTo(0f);
        agentLocomotion.stoppingDistance = 0.1f;

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_14", false, 0f, PostToScreenType.Subtitle);
        StartCoroutine(agentMecanim.RotateTowardPos(teddypath.hexadoorFront.transform.position));

        yield return new WaitForSeconds(1f);

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_Extra_06", false, 0f, PostToScreenType.Subtitle);
        yield return StartCoroutine(SetPath(teddypath.inFrontOfTeddyButton));

        // The agent is turned off, moved to the exact button spot and turned back on, so the
        // button animation lines up with the button.
        NavMeshAgent agent = agentLocomotion.GetComponent<NavMeshAgent>();
        agent.enabled = false;
        agent.transform.position = teddypath.inFrontOfTeddyButton.transform.position;
        agent.enabled = true;

		yield return StartCoroutine(agentMecanim.RotateTowardPos(teddypath.teddyButton.transform.position));
        
        // Runs in parallel and sets _playerPressed, which the loop below waits on.
        StartCoroutine(WaitForPlayerPress());

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_Extra_12", false, 0f, PostToScreenType.Subtitle);
        agentMecanim.animator.CrossFade("Teddy_HubButtonPressHeavy", 0.05f);
        // The teddy's first press happens 1.4 s into the heavy-press crossfade.
        DelayedExecution.AddDelayedCallback(1.4f, delegate {
            buttons.PressTeddyButton(false);
        });

        yield return new WaitForSeconds(4f);
        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_15", false, 0.5f, PostToScreenType.Subtitle);

        
        yield return StartCoroutine(agentMecanim.RotateTowardPos(player.transform.position));
        agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.TalkGenericEager, "Teddy_GenericTalkEager");
        yield return StartCoroutine(agentMecanim.RotateTowardPos(teddypath.playerButton.transform.position));
        Debug.Log("PLAYER PRESSED: " + _playerPressed);

        // Ends on a real press or once WaitForPlayerPress times out, at most about 16 s after it
        // was started above.
        while (!_playerPressed)
        {
            yield return null;
        }



        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(agentMecanim.RotateTowardPos(player.transform.position));
        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_Extra_09", false, 0f, PostToScreenType.Subtitle);
        yield return StartCoroutine(agentMecanim.RotateTowardPos(teddypath.teddyButton.transform.position));

        float waitStart = Time.time;
        float waitTime = 15f;
        int timesReminded = 0;
        buttons.AllowFinalActivation = true;
        buttons.playerButton.StayPressed = true;
        buttons.teddyButton.StayPressed = true;
        yield return new WaitForSeconds(2f);
        agentMecanim.animator.CrossFade("Teddy_HubButtonHoldPress", 0.05f);
        DelayedExecution.AddDelayedCallback(1.33f, delegate {
            buttons.PressTeddyButton(true);
            audio.audioTeddyButton.PlayAll();
        });

        // The reminder subtitle plays once, after 15 s without a press; for example, a press at 20
        // s sees the reminder at 15 s and no second one, since timesReminded stops the check.
        while ( ! buttons.playerButton.Pressed )
        {
            if ( Time.time - waitStart > waitTime && timesReminded == 0)
            {
                waitStart = Time.time;
                ScreenTextManager.PostToScreen("VA_Hub1_Teddy_Extra_10", false, 0f, PostToScreenType.Subtitle);
                timesReminded++;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);

        while ( ! buttons.BothButtonsActivated && ! buttons.AllowFinalActivation )
        {
            yield return null;
        }

		//vfx support
		audio.audioDoorUnstuck.PlayAll ();
		audio.audioLevelChange.PlayAll ();
		doorTeddyEffects.SetActive (true);

        inputMachine.ActivateExitVoid();
        audio.audioDoorUnstuck.FadeDownAll(6f, 0f);
        audio.audioLevelChange.FadeDownAll(16f, 0f);

        agentMecanim.animator.SetTrigger("Continue");
        yield return new WaitForSeconds(0.5f);

        // A tight stopping distance makes the walk to hexadoorFront end close to the waypoint.
        agentLocomotion.stoppingDistance = 0.1f;


        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_19", false, 0f, PostToScreenType.Subtitle);
        StartCoroutine(agentMecanim.PlayAnimation("Teddy_V_ThatsIt", 0.02f));
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine (SetPath (teddypath.hexadoorFront));
        yield return StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
    }

    /// <summary>
    /// Polls the player button each frame for up to 16 s. Either way it ends with _playerPressed
    /// set to true, so MoveToDoor's wait cannot hang: with no press, the flag becomes true at 16 s.
    /// </summary>
    IEnumerator WaitForPlayerPress()
    {
        _playerPressed = false;
        float waitStart = Time.time;
        float waitTime = 16f;
        while (Time.time - waitStart < waitTime)
        {
            if (buttons.playerButton.Pressed)
            {
                _playerPressed = true;
                break;
            }
            yield return null;
        }

        _playerPressed = true;
    }
    /// <summary>
    /// Writes a formatted speaker line to the Unity console only; nothing is shown on screen.
    /// </summary>
    private void DebugSay(string who, string what)
	{
		Debug.Log(string.Format(sayStringFormat, who, what));
	}

	/// <summary>
	/// Search routine: walks between search, chest and table points, with timed waits for the
	/// looping search animation and an awaited second search animation.
	/// </summary>
	private IEnumerator SearchForDoor()
	{
        yield return StartCoroutine (SetPath (teddypath.hexadoorSearchPos));
		agentMecanim.animator.CrossFade ("Teddy_SearchDoor", 0.3f);
		yield return new WaitForSeconds (10f);
        yield return StartCoroutine (SetPath(teddypath.hexadoorChestPos));
		yield return StartCoroutine (agentMecanim.RotateTowardPos (teddypath.hexadoorChestLookat.transform.position));
		yield return new WaitForSeconds (2f);
		yield return new WaitForSeconds (10f);

		yield return StartCoroutine(SetPath(teddypath.hexadoorSearchTablePos));
        yield return StartCoroutine (agentMecanim.PlayAnimation ("Teddy_SearchDoor2", 0.02f));

        yield return StartCoroutine (SetPath (teddypath.hexadoorSearchPos));
        agentMecanim.animator.CrossFade ("Teddy_SearchDoor", 0.3f);

        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// The locomotion and NavMeshAgent are off for the whole of Climb and come back on only after
    /// it finishes at hexadoorClimbEnd, so navigation cannot act on the teddy during the climb.
    /// </summary>
    private IEnumerator ClimbDoor()
    {
        yield return new WaitForSeconds (0.3f);
		yield return StartCoroutine (agentMecanim.RotateTowardPos (teddypath.mainPipePos.transform.position));
        Debug.Log("Has Rotated");
		NavMeshAgent navAgent = teddyRB.gameObject.GetComponent<NavMeshAgent>();
		teddyRB.GetComponent<AgentLocomotion> ().enabled = false;
		navAgent.enabled = false;
		agentMecanim.SetCustomState (AgentMecanimTeddy.CustomState.Climb, "Teddy_Climbing");
		yield return StartCoroutine (agentMecanim.Climb (AgentMecanimTeddy.CustomState.Climb, "Teddy_Climbing", teddypath.hexadoorClimbEnd.transform));
		teddyRB.GetComponent<AgentLocomotion> ().enabled = true;
		navAgent.enabled = true;

        yield return new WaitForSeconds(0.1f);
    }

}
