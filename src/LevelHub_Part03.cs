/*
 * Runs this hub part's teddy sequence: the same EnteredLevel, SetPath and MoveToDoor flow as the
 * previous part, with different dialogue and timing. OnEnable subscribes to the input machine and
 * starts EnteredLevel, which spawns the teddy at the pipe after 4 seconds. StartEvent places the
 * teddy next to the player and runs ExplainToKid, which gives the key item and enables the
 * machine. The machine's ItemStored event starts SayThingsBeforePressingButton, which runs
 * MoveToDoor alongside the subtitles. Start must fill agentLocomotion and teddyRB before any
 * coroutine reaches SetPath.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

//Blood
public class LevelHub_Part03 : HubEventBase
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

    [SerializeField]
    private PlayerAudioSource audioMom;
    [SerializeField]
    private PlayerAudioSource audioDoorUnstuck;
    [SerializeField]
    private PlayerAudioSource audioLevelChange;
    [SerializeField]
    private PlayerAudioSource audioTeddyButton;
    [SerializeField]
    private PlayerAudioSource audioTeddyStrain;
    [SerializeField]
    private PlayerAudioSource audioDoorClose;
    [SerializeField]
    private PlayerAudioSource audioInsertKey;

    private LevelHub_DoorButtons buttons;

	private Rigidbody teddyRB;
	private GameObject key;

	/// <summary>
	/// Subtitle keys for ScreenTextManager. SayThingsBeforePressingButton posts four of them.
	/// </summary>
	private const string Imsosorryallthisishappening = "VA_Hub3_Teddy_Extra_03";

	private const string ShessickIdontknowwhatwecanshoulddoabouther = "VA_Hub3_Teddy_Extra_04";

	private const string Solittleonewhatdoyousaywegetoutofheretogether = "VA_Hub3_Teddy_Extra_05";

	private const string ImsorryIwasntthereforyou = "VA_Hub3_Teddy_Extra_06";

	private const string Thiscantgoonanylonger = "VA_Hub3_Teddy_Extra_07";

	private const string Goodanotheronedown = "VA_Hub3_Teddy_07";

	private const string Listen = "VA_Hub3_Teddy_08";

	private const string WearegettingveryclosetoherIcanfeelit = "VA_Hub3_Teddy_09";

	private const string Ohshemustbesoworriedaboutyou = "VA_Hub3_Teddy_10";

	private const string AreyouokayImhereifyouneedahugyouknow = "VA_Hub3_Teddy_11";

	private const string Iguesswehavenootherchoice = "VA_Hub3_Teddy_13";

	private const string Shouldweseewhereittakesusnext = "VA_Hub3_Teddy_14";

	private const string Imreadywhenyouare = "VA_Hub3_Teddy_15";


    #region Enable Disable
	/// <summary>
	/// Handlers attached here are removed in OnDisable. EnteredLevel begins before Start but waits
	/// 4 seconds before touching the agent.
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
		// If agentMecanim is unset, agentLocomotion keeps its serialized value, and teddyRB is
		// read from it regardless.
		if(agentMecanim != null)
		{
            agentLocomotion = agentMecanim.gameObject.GetComponent<AgentLocomotion>();	
		}

		teddyRB = agentLocomotion.GetComponent<Rigidbody>();

		AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = false;
		// The key item is added one second after Start through DelayedExecution.
		DelayedExecution.AddDelayedCallback(1, ()=>
		{
			Inventory.AddItem(hubLoad.CurrentKeyObjectInventoryItem);
		});	
	}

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


	private IEnumerator CoroutineEventActions()
	{
        hubLoad.DisableTeddyFromKid ();

        // Spawns the teddy 0.4 units along the player's right-plus-forward diagonal. With right
        // (1,0,0) and forward (0,0,1), the normalized sum is about (0.707,0,0.707), giving an
        // offset of about (0.283,0,0.283). The player field is inherited.
        agentMecanim.gameObject.transform.position = player.transform.position + (player.transform.right + player.transform.forward).normalized * 0.4f;
        agentMecanim.gameObject.SetActive (true);

		yield return StartCoroutine (ExplainToKid());
	}


	private IEnumerator ExplainToKid()
	{
		// Following stops and pickup is disabled before the agent is re-enabled for the scripted
		// walk.
		teddyfollow.StopFollowPlayer ();
		teddyfollow.canPickUpDownTeddy = false;
		var navAgent = agentLocomotion.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
				
			navAgent.enabled = true;
			
			agentLocomotion.enabled = true;

		ScreenTextManager.PostToScreen("VA_HUB3_teddy_05", false, 0, PostToScreenType.Subtitle);
		yield return StartCoroutine (SetPath (teddypath.middleOfRoomPos));

        // The key item is given and the machine enabled as soon as the teddy reaches the middle of
        // the room, before it walks on to the deposit point.
        Inventory.AddItem(hubLoad.CurrentKeyObjectInventoryItem);

        inputMachine.EnableInputMachine();

        yield return new WaitForSeconds (2);

		yield return StartCoroutine (SetPath (teddypath.depositItemPos));


		// The teddy faces the deposit center, plays the eager-talk state for 2 seconds, then turns
		// back to the player.
		yield return StartCoroutine(agentMecanim.RotateTowardPos (teddypath.depositItemCenter.transform.position));

		agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.TalkGenericEager, "Teddy_GenericTalkEager");
		
		yield return new WaitForSeconds (2);

		
        yield return StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));

    }

    private IEnumerator FollowtoDoor()
    {
        // Navigation is off while the teddy is moved to the pipe spawn and back on afterwards,
        // because an enabled NavMeshAgent keeps control of the transform.
        UnityEngine.AI.NavMeshAgent teddyAgent = agentLocomotion.gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
        teddyBackMesh.enabled = false;

        teddyfollow.canPickUpDownTeddy = true;
        teddyAgent.enabled = false;
        agentLocomotion.enabled = false;

		teddyRB.transform.position = teddypath.spawnAtPipe.transform.position;
		teddyRB.gameObject.SetActive(true);
		
		teddyAgent.enabled = true;
		agentLocomotion.enabled = true;


		yield return new WaitForSeconds (0.1f);
		yield return StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
		// After facing the player, the stand-up animation cross-fades in over 0.1 seconds and
		// following starts at once, with no scripted walk first.
		agentMecanim.animator.CrossFade("Teddy_StandUp", 0.1f);
		teddyfollow.StartFollowPlayer();
		
        yield return null;
    }

    private IEnumerator MoveToDoor()
	{
		yield return StartCoroutine (SetPath (teddypath.inFrontOfTeddyButton));
		// Logs how far the teddy still is from the button waypoint after SetPath returns.
		Debug.Log ("Am I going mad?" + Vector3.Distance (teddypath.inFrontOfTeddyButton.transform.position, teddyRB.transform.position));

		// Runs as a nested coroutine, so the door sounds, effects and exit activation wait for the
		// inherited button routine.
		yield return TeddyPressButtonWaitForPlayer(agentMecanim, teddypath, buttons);


        audioDoorUnstuck.PlayAll();
        audioLevelChange.PlayAll();
        doorTeddyEffects.SetActive(true);
        


        // Fades begin right after playback, with 6 for the door sound and 16 for the level-change
        // sound.
        audioDoorUnstuck.FadeDownAll(6);
        audioLevelChange.FadeDownAll(16);

        inputMachine.ActivateExitVoid ();


        yield return StartCoroutine (SetPath (teddypath.hexadoorFront));
    }

	/// <summary>
	/// Resumes the agent, sets the waypoints and polls AgentDone once per frame. The caller stays
	/// suspended until the agent reports done.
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

	private void StartPuttingItemIntoMachine()
	{
        // Plays the eager-talk state when the player starts inserting the item. MachineDoorClosed
        // plays the same state again.
        agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.TalkGenericEager, "Teddy_GenericTalkEager");
    }

	private void ItemPutIntoMachine()
	{

        audioInsertKey.PlayAll();
    }

	private void MachineDoorClosed()
	{
        agentMecanim.SetCustomState(AgentMecanimTeddy.CustomState.TalkGenericEager, "Teddy_GenericTalkEager");
        audioDoorClose.PlayAll();
    }



	private void ExitActivation()
	{
    }

    /// <summary>
    /// Waits for the first subtitle to finish before MoveToDoor starts. MoveToDoor is not awaited,
    /// so the teddy walks while the remaining lines are posted 3 seconds later.
    /// </summary>
    private IEnumerator SayThingsBeforePressingButton()
    {
        yield return ScreenTextManager.PostToScreenAndWait(Goodanotheronedown, false, 0.2f, PostToScreenType.Subtitle);

		StartCoroutine (MoveToDoor ());

		yield return new WaitForSeconds (3);

        yield return ScreenTextManager.PostToScreenAndWait(Listen, false);
		ScreenTextManager.PostToScreen (WearegettingveryclosetoherIcanfeelit, false, 0, PostToScreenType.Subtitle);
		ScreenTextManager.PostToScreen (Ohshemustbesoworriedaboutyou, false, 0, PostToScreenType.Subtitle);
    }

    /// <summary>
    /// The mom audio plays 2 seconds after the item is stored, while the dialogue coroutine starts
    /// in the same frame.
    /// </summary>
    private void ItemStored()
    {
        DelayedExecution.AddDelayedCallback(2, () =>
        {
            audioMom.PlayAll();
        });
       
		StartCoroutine (SayThingsBeforePressingButton ());

    }

    private void ExitActivated()
    {
        // The turn toward the player is not awaited, so pickup is re-enabled immediately.
        StartCoroutine(agentMecanim.RotateTowardPos(AssetManager.Player.transform.position));
        teddyfollow.canPickUpDownTeddy = true;
    }
    #region classes

	[System.Serializable]
	private class Audio
	{
        public AmbiencePlayer ambCauldron;
        public AmbiencePlayer ambPipe;
        public AmbiencePlayer ambInit;

        public PlayerAudioSource audioKeyObject;
		public PlayerAudioSource audioSplash;
		public PlayerAudioSource audiodrip;
    }
    #endregion
}
