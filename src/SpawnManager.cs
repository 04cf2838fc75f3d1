/*
 * Runs the player's death and respawn as a scene singleton. KillPlayer, unless god mode absorbs
 * the hit, fades the camera, blocks input, hides the inventory and sets spawnTime; Update then
 * starts GoToWaitingRoom once that time passes, which parks the player at the instantiated death
 * cube and waits for a click on the Continue text before calling SpawnPlayer. SpawnPlayer and
 * SpawnInstant move the player back to the active checkpoint, or to saved DLC state, and restore
 * physics, input and the teddy light. The flags isDead, isSpawning and spawnTime, shared across
 * these methods, keep each death to one waiting-room trip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first SetInstance call or by the lazy lookup in getInstance.
    /// </summary>
    private static SpawnManager instance = null;

    /// <summary>
    /// Lazily resolves the singleton: it first searches the scene for an existing SpawnManager, and
    /// only if none is found creates a new GameObject carrying one and logs a warning. Later calls
    /// return the cached instance.
    /// </summary>
    public static SpawnManager getInstance
    {
        get
        {
            if (!instance)
            {
                instance = (SpawnManager)FindObjectOfType(typeof (SpawnManager));

                if (!instance)
                {
                    var container = new GameObject();
                    instance = container.AddComponent<SpawnManager>();
					container.name = "AssetManagerSingleton";
                    Debug.LogWarning("Instantiated the \"SpawnManager\" on an empty stage object.");
                }
            }

            return instance;
        }
    }

    public static bool exist
    {
        get { return instance != null; }
    }

    /// <summary>
    /// Only the first caller becomes the instance; any later SpawnManager leaves the existing one
    /// in place.
    /// </summary>
    public void SetInstance ()
    {
        if (!exist)
        {
            instance = this;
        }
    }

	/// <summary>
	/// isSpawning blocks Update and GoToWaitingRoom from starting a second trip, isDead is set by
	/// KillPlayer and cleared by either spawn path, and isCheatingDeath records whether the last
	/// KillPlayer call was absorbed by god mode.
	/// </summary>
	private bool isSpawning = false;
	private bool isDead = false;
	private bool isCheatingDeath = false;

	/// <summary>
	/// Goes through getInstance, so reading it can create a manager when none exists.
	/// </summary>
	public static bool IsDead
	{
		get { return getInstance.isDead; }
	}

	public static bool IsCheatingDeath
	{
		get { return getInstance.isCheatingDeath; }
	}

	[SerializeField]
	private bool godmode = false;

    /// <summary>
    /// CheatingDeath fires when god mode absorbs a kill; Respawned fires on both spawn paths after
    /// the player has been moved.
    /// </summary>
    public event Action CheatingDeath;
    public event Action Respawned;

	/// <summary>
	/// Unlike IsDead, these static accessors read instance directly, so an instance must already be
	/// assigned.
	/// </summary>
	public static bool GodMode
	{
		get { return instance.godmode; }
		set { instance.godmode = value; }
	}

	public static float FadeInDeathScreen
	{
		get { return instance.fadeInDeathScreen; }
		set { instance.fadeInDeathScreen = value; }
	}

	public static float WaitToRespawn
	{
		get { return instance.waitToRespawn; }
		set { instance.waitToRespawn = value; }
	}

    /// <summary>
    /// A kill schedules the waiting room at fadeInDeathScreen + waitToRespawn seconds; with the
    /// defaults 5 and 1 that is 6 seconds after death. fadeOutDeathScreen times the fades and waits
    /// that lead back into play.
    /// </summary>
    public Color fadeColor = Color.black;
	public float fadeInDeathScreen = 5f;
	public float waitToRespawn = 1.0f;
	public float fadeOutDeathScreen = 2.0f;

	[SerializeField]
	private GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1.0f, 0.0f);

    
	/// <summary>
	/// Index of respawnAnimation within anims; stays -1 until a name is found in the list.
	/// </summary>
	[HideInInspector]
	public int selectedID = -1;
	private string defaultRespawnAnimation = "Kid_WakeUp";
	[HideInInspector]
	public string respawnAnimation;
	[HideInInspector]
	public string[] anims;

	/// <summary>
	/// -1 means no waiting-room trip is pending; Update only acts when it is above -1 and has been
	/// reached.
	/// </summary>
	private float spawnTime = -1.0f;

    /// <summary>
    /// Replaced in Start by the instantiated copy, whose position and rotation the waiting room
    /// uses.
    /// </summary>
    public GameObject deathCubePrefab;

    private GameObject continueText;
    private string actionString;
    /// <summary>
    /// True only during the death fade, so repeated KillPlayer calls in that window are ignored.
    /// </summary>
    private bool isKillPlayerActive = false;
    private bool isSpawnPlayerActive = false;

    private CharacterCameraFX playerAction;
    private KidController kidController;
    /// <summary>
    /// Limits the missing-checkpoint error in KillPlayer to a single log.
    /// </summary>
    private bool playedOnce = false;

    private CameraBehaviour cam;
    private InventoryVisualization inventoryVisualization;

    private PlayerAudioSource deathAmb;

	private Rigidbody continueTextRigidbody;
    private TextMesh continueTextMesh;

	/// <summary>
	/// Set only when KillPlayer switched the teddy off, so respawning re-enables it only in that
	/// case.
	/// </summary>
	private bool wasTeddyDisabled;
	private TeddyLight3 teddy;

	/// <summary>
	/// Runs SetInstance and builds the animation list before other scripts' Start methods can call
	/// SetSpawnAnimation.
	/// </summary>
	public void Awake()
	{
		SetInstance();
		UpdateAnimationList();
	}

    /// <summary>
    /// Without a player it returns early, leaving playerAction null, so Update then does nothing.
    /// </summary>
    public void Start()
    {
        if (AssetManager.Player == null)
        {
            return;
        }

        cam = AssetManager.CameraBehaviour;
        playerAction = AssetManager.Player.GetComponent<CharacterCameraFX>();
        kidController = AssetManager.Player.GetComponent<KidController>();
        inventoryVisualization = AssetManager.Player.GetComponent<InventoryVisualization>();
        // Instantiates the cube 100 units above the origin and overwrites the prefab reference
        // with that copy; the lookups below search this copy.
        deathCubePrefab = Instantiate(deathCubePrefab, Vector3.up * 100f, deathCubePrefab.transform.rotation);
        continueText = deathCubePrefab.transform.Find("Continue").gameObject;
        FindClickableTextAndRigidbody();

        deathAmb = deathCubePrefab.transform.Find("amb_Death").GetComponent<PlayerAudioSource>();


		teddy = AssetManager.Player.GetComponent<TeddyLight3>();
        
    }

    /// <summary>
    /// Looks under continueText first and falls back to scene-wide name searches for whichever of
    /// the two was not found.
    /// </summary>
    private void FindClickableTextAndRigidbody()
    {
        continueTextMesh = continueText.GetComponentInChildren<TextMesh>();
        continueTextRigidbody = continueText.GetComponentInChildren<Rigidbody>();
        if (continueTextMesh == null)
            continueTextMesh = GameObject.Find("Continue Text").GetComponent<TextMesh>();
        if (continueTextRigidbody == null)
            continueTextRigidbody = GameObject.Find("Continue Text Rigidbody").GetComponent<Rigidbody>();
    }

    /// <summary>
    /// GoToWaitingRoom sets isSpawning before its first yield, so from the next frame on this
    /// method returns early and a single death starts only one coroutine.
    /// </summary>
    public void Update()
    {

        if (playerAction == null)
        {
            return;
        }

        if (isSpawning)
        {
            return;
        }

        if (!isDead)
        {
            return;
        }
        
        if (spawnTime <= Time.time && spawnTime > -1f)
        {
            StartCoroutine(GoToWaitingRoom());
        }
    }

	/// <summary>
	/// In god mode the kill only heals the player and raises CheatingDeath; none of the death state
	/// below is touched. Otherwise a kill needs an active checkpoint and is ignored while a
	/// previous kill is fading or the player is already dead.
	/// </summary>
	public void KillPlayer()
	{
		if (godmode)
		{
			Debug.Log("Killing while in godmode");
			isCheatingDeath = true;
            if (CheatingDeath != null)
                CheatingDeath();
            if (playerAction != null)
                playerAction.ResetHealth(); // Heal player instantly
            return;
		}
		isCheatingDeath = false;
        if (Checkpoint.activeCheckpoint == null)
        {
            if (!playedOnce)
            {
                playedOnce = true;
                Debug.LogError("Can not kill player because no checkpoints have been activated.");
            }
            return;
        }

        if (isKillPlayerActive)
        {
            return;
        }
        
        if (isDead)    
        {
            return;
        }

        // Send standard event
        GameAnalyticsEvent.SendWithPlayerPosition("Event:Death");
        
        isKillPlayerActive = true;
        isDead = true;
        // Example: a death at Time.time 10 with the default 5 s fade and 1 s wait gives spawnTime
        // 16.
        spawnTime = Time.time + fadeInDeathScreen + waitToRespawn;

        if (inventoryVisualization != null)
        {
            inventoryVisualization.HideInventory();
        }

        // Do something as collectibles gets deactivated
        if (Checkpoint.activeCheckpoint.resetComponent != null)
        {
            Checkpoint.activeCheckpoint.resetComponent.RunAtDeath();
        }
        else
        {
            Debug.Log("resetComponent does not exist / is not set on " + Checkpoint.activeCheckpoint.gameObject.name, Checkpoint.activeCheckpoint.gameObject);
        }

        InputHandler.acceptMovementInput = false;
        InputHandler.acceptRotationInput = false;


        // The teddy reference is taken from the player in Start.
        if (teddy.canBeUsed)
        {
            teddy.canBeUsed = false;
            StartCoroutine(teddy.DisableLightNoBlock(false));
            wasTeddyDisabled = true;
        }



		cam.FadeCameraTo(fadeColor, fadeInDeathScreen, 0.0f, 0.5f, iTween.EaseType.easeInOutQuad);

		GamepadVibration.SetVibration(vibrationSettings);

        // Only isKillPlayerActive is cleared when the fade ends; isDead keeps blocking new kills
        // until a spawn path resets it.
        StartCoroutine(CoroutineKillPlayer(fadeInDeathScreen));
    }

    private IEnumerator CoroutineKillPlayer(float fadeTime)
	{
		yield return new WaitForSeconds(fadeTime);

		isKillPlayerActive = false;
    }

    /// <summary>
    /// Rebuilds the list if it is empty, ignores a null or empty name, and keeps the previous
    /// respawnAnimation when the requested name is not among the player's animations.
    /// </summary>
    public void SetSpawnAnimation(string animation)
    {
        if ((anims == null) || (anims.Length <= 0))
        {
            UpdateAnimationList();
        }

        if (string.IsNullOrEmpty(animation))
        {
            return;
        }

        if ((anims != null) && (anims.Length > 0))
        {
            if (anims.Contains(animation))
            {
                selectedID = System.Array.IndexOf(anims, animation);
                respawnAnimation = anims[selectedID];
            }
            else
            {
                Debug.LogWarning("Player does not contain the desired spawn animation: \"" + animation + "\"");
            }
        }
        else
        {
            Debug.LogWarning("SpawnManager could not find any animations in player.");
        }
    }

	/// <summary>
	/// Static entry point; it reads instance directly, so an instance must already be assigned.
	/// </summary>
	public static void SpawnInstant()
	{
		instance._SpawnInstant();
	}
	/// <summary>
	/// Respawns at the checkpoint position without the waiting room, fade or click, then clears
	/// isSpawning, isDead and spawnTime so Update will not start a trip for the earlier death.
	/// </summary>
	private void _SpawnInstant()
	{
        Debug.Log("Try Spawning.");
        if (Checkpoint.activeCheckpoint == null)
        {

            Debug.LogError("Can not respawn player because no checkpoints have been activated.");
            return;
        }

        if (isSpawnPlayerActive)
        {
            return;
        }

        isSpawning = true;
        Debug.Log("Is spawning.");
        GameObject player = AssetManager.Player;

        if (playerAction != null)
            playerAction.ResetHealth(); // Heal player instantly

        player.GetComponent<Rigidbody>().velocity = Vector3.zero; // Reset Velocity
        player.transform.position = Checkpoint.activeCheckpoint.transform.position; // Move to spawnpoint
        AssetManager.CameraBehaviour.SetRotationY(20.0f);

        // Do something as collectibles gets back
        if (Checkpoint.activeCheckpoint.resetComponent != null)
        {
            Checkpoint.activeCheckpoint.resetComponent.RunAtRespawn();
        }
        else
        {
            Debug.Log("resetComponent does not exist / is not set on " + Checkpoint.activeCheckpoint.gameObject.name, Checkpoint.activeCheckpoint.gameObject);
        }

        

        if (Respawned != null)
            Respawned();
        
        // The animation coroutine and the spawn-flag coroutine both wait 0.2 s here, rather than
        // the full fade time that SpawnPlayer passes.
        StartCoroutine(CoroutineSpawnPlayerAnimation(0.2f));
        StartCoroutine(CoroutineSpawnPlayer(0.2f));

        isSpawning = false;
        isDead = false;
        spawnTime = -1.0f;
    }

	/// <summary>
	/// Runs once per death from Update, across several frames: it parks the player at the death
	/// cube, fades, then loops until WaitForPlayerClick records a click on the Continue text, and
	/// finally fades to white and calls SpawnPlayer.
	/// </summary>
	public IEnumerator GoToWaitingRoom()
	{
        if (isSpawning)
		{
			yield break;
		}

        SetLocalizedTextAndFont(); // Needs to be ran like this in case of a persistent re-spawn that is not using scene re-load e.i. DLC
		isSpawning = true;
        
        // Hack for compact as führer, should be fixed in DLC1
        kidController.Crawling.AllowEnteringCrawlMode = false;
        if (CrawlingController.IsCrawling)
            kidController.Crawling.TryStopCrawling();

        if (continueTextMesh != null || continueTextRigidbody != null)
        {
            FindClickableTextAndRigidbody();
        }

		// Enabled for the waiting room and disabled again just before SpawnPlayer.
		continueText.GetComponent<lookatcamera>().enabled = true;

        // The Kid model stays hidden for the whole waiting room and is shown again only after the
        // click.
        AssetManager.Player.transform.Find("Kid").GetComponent<Renderer>().enabled = false;

        GameObject player = AssetManager.Player;
        CustomAnimation.DisablePlayerMovement();

        deathAmb.LoopAll(false);
        deathAmb.PlayAll();

        // Zeroing the velocity and making the body kinematic keeps physics from moving the player
        // away from the cube.
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        player.transform.rotation = deathCubePrefab.transform.rotation;
        player.transform.position = deathCubePrefab.transform.position;
        cam.SetRotationY(0.0f);
		cam.DisableScaryFx( 0.0f );
        CustomAnimation.LimitCameraMovement(-40.0f, 40.0f, -60.0f, 60.0f);
        player.GetComponent<Rigidbody>().isKinematic = true;

        // Reset areas to prepare game for when player spawns by forcing deactivations
        Checkpoint.activeCheckpoint.PrepareAreas();

        // After 1.5 s, starts the next fade and gives input back so the player can look around and
        // aim at the text.
        yield return new WaitForSeconds(1.5f);

        cam.FadeCameraTo(Color.black, fadeOutDeathScreen, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad);

        InputHandler.acceptMovementInput = true;
        InputHandler.acceptRotationInput = true;

        PlayerRaycaster raycaster = player.GetComponent<PlayerRaycaster>();
        raycaster.enabled = false;

        // Wait a little while the screen fades before the continue text can be clicked
        yield return new WaitForSeconds(1.5f);


        if (CrawlingController.IsCrawling)
            kidController.Crawling.TryStopCrawling();
        // Crawling is stopped a second time because the player may have started crawling during
        // the fade.
        AnimationStateMachine.TryEnterMovementState(AnimationStateMachine.MovementState.Idle);

        raycaster.enabled = true;
        // Stored so the highlight scaling below can always return to the original size.
        Vector3 continueTextOriginalScale = continueTextMesh.transform.localScale;

        // WaitForPlayerClick runs alongside this loop and ends it by setting actionString. Each
        // frame the player is forced kinematic again and the text is scaled by 1.2 while closely
        // aimed at, so a scale of (1, 1, 1) becomes (1.2, 1.2, 1.2).
        StartCoroutine(WaitForPlayerClick(raycaster, continueTextRigidbody));

        while (actionString == null)
        {
            player.GetComponent<Rigidbody>().isKinematic = true;

            if (raycaster.HasCloseHitOn(continueTextRigidbody))
            {
                // Highlight the text during the raycaster.HasCloseHitOn (while aiming at it)
                continueTextMesh.transform.localScale = continueTextOriginalScale * 1.20f;
            }
            else
            {
                // Remove highlight if aim is moved away from the text
                continueTextMesh.transform.localScale = continueTextOriginalScale;
            }

            yield return null;
        }
        // Make sure the Continue Text becomes deHighlighted when text is pressed (can happen when using E to press the text)
        continueTextMesh.transform.localScale = continueTextOriginalScale;
		cam.DisableScaryFx( 0.0f );

        // actionString holds the name of the clicked object, compared here with the text
        // rigidbody's name.
        if (actionString == continueTextRigidbody.name)
        {
            Debug.Log("Continuing...");

            // The text is frozen and input is blocked again so nothing moves during the white
            // fade; SpawnPlayer runs only after that fade's full duration.
            continueTextRigidbody.isKinematic = true;

            InputHandler.acceptMovementInput = false;
            InputHandler.acceptRotationInput = false;

            cam.FadeCameraTo(Color.white, fadeOutDeathScreen, 0.0f, 1f, iTween.EaseType.easeInOutQuad);

            yield return new WaitForSeconds(fadeOutDeathScreen);

            AssetManager.Player.transform.Find("Kid").GetComponent<Renderer>().enabled = true;
            continueText.GetComponent<lookatcamera>().enabled = false;

            SpawnPlayer();
        }

        // Cleared so the next death's loop waits for a new click.
        actionString = null;
    }

	/// <summary>
	/// Does nothing when no instance has been assigned.
	/// </summary>
	public static void UpdateLocalization()
	{
		if (instance)
		{
			instance.SetLocalizedTextAndFont();
		}
		
	}

	/// <summary>
	/// Sets the localized Continue string, font and font material, then resizes the collider width
	/// to fit the new text.
	/// </summary>
	private void SetLocalizedTextAndFont()
	{
		TextMesh textMesh = continueText.GetComponentInChildren<TextMesh>();
		BoxCollider boxCollider = continueText.GetComponentInChildren<BoxCollider>();
		MeshRenderer renderer = textMesh.gameObject.GetComponent<MeshRenderer>();

		textMesh.text = LocalizationManager.GetMenuString("ContinueStory");
		textMesh.font = LocalizationManager.ActiveLanguageFont;
		renderer.material = LocalizationManager.ActiveLanguageFont.material;

		// renderer.bounds is a world-space box, so it is converted into the renderer's local space
		// to give a width in the collider's units; the collider's height and depth are kept.
		Vector3 localSize = renderer.transform.InverseTransformVector(renderer.bounds.size);

		// Update the boxcollider size to match the new text after localization
		boxCollider.size = new Vector3(localSize.x, boxCollider.size.y, boxCollider.size.z);
	}

    /// <summary>
    /// Polls once per frame until the raycaster reports a click on rb or actionString has been set
    /// elsewhere; it writes rb's name only if nothing was recorded first.
    /// </summary>
    public IEnumerator WaitForPlayerClick(PlayerRaycaster rc, Rigidbody rb)
    {
        while (!rc.TryClickObject(rb) && actionString == null)
        {
            yield return null;
        }

        if (actionString == null)
        {
            actionString = rb.name;
            Debug.Log(actionString);
        }
    }

    /// <summary>
    /// With no active checkpoint it proceeds only in the DLC level, taking position and rotation
    /// from the saved level state; with a checkpoint, even in the DLC, the checkpoint is used.
    /// </summary>
    public void SpawnPlayer()
    {
        bool isInDLC = false;
        if (Checkpoint.activeCheckpoint == null)
        {
            if (GameProgress.currentProgress.currentLevel == GameLevel.LevelDlc)
            {
                isInDLC = true;
            }
            else
            {
                Debug.LogError("Can not respawn player because no checkpoints have been activated.");
                return;
            }
        }

        if (isSpawnPlayerActive)
        {
            return;
        }
        cam.DisableScaryFx( 0.0f );
        deathAmb.FadeDownAll( 1.0f, 0.0f );

        GameObject player = AssetManager.Player;

        if (playerAction != null)
            playerAction.ResetHealth(); // Heal player instantly

        // Undoes the kinematic state set in the waiting room.
        player.GetComponent<Rigidbody>().isKinematic = false; // Enable physics movements again
        player.GetComponent<Rigidbody>().velocity = Vector3.zero; // Reset Velocity
        if (!isInDLC)
        {
            player.transform.rotation = Checkpoint.activeCheckpoint.transform.rotation; // Rotate to checkpoint rotation
            player.transform.position = Checkpoint.activeCheckpoint.transform.position; // Move to spawnpoint
        }
        else
        {
            // Missing saved values fall back to identity rotation and the fixed position below.
            LevelDLCSerialization.LevelState state = FindObjectOfType<LevelDLCSerialization>().CurrentLevelState;
            Vector3? rotation = state.lastPlayerRotation;
            Vector3? pos = state.lastSolvedPuzzlePos;
            string areaTrigger = state.activeAreaTrigger;

            if (rotation.HasValue)
            {
                player.transform.localEulerAngles = rotation.Value;
            }
            else
            {
                player.transform.rotation = Quaternion.identity;
            }

            if (pos.HasValue)
            {
                player.transform.position = pos.Value;
            }
            else
            {
                player.transform.position = new Vector3(24f, 0.1f, -7f);
            }

            // FirstOrDefault gives null when no trigger has that name, so the check below skips it.
            TriggerSetActiveAreas trigger = FindObjectsOfType<TriggerSetActiveAreas>().FirstOrDefault(t => t.name == areaTrigger);
            if (trigger != null)
            {
                trigger.InvokeArea();
            }

            // Runs after the saved trigger has been invoked, then invokes the last activated area
            // trigger with activate set to false.
            if (GameObject.Find(Singleton<AreaObjectsManager>.Instance.LastActivatedAreaTriggerName))
            {
                GameObject.Find(Singleton<AreaObjectsManager>.Instance.LastActivatedAreaTriggerName).GetComponent<TriggerSetActiveAreas>().InvokeArea(activate: false); 
            }
        }
        cam.SetRotationY(20.0f);

        // Do something as collectibles gets back
        if (Checkpoint.activeCheckpoint != null && Checkpoint.activeCheckpoint.resetComponent != null)
        {
            Checkpoint.activeCheckpoint.resetComponent.RunAtRespawn();
        }
        else if (Checkpoint.activeCheckpoint != null)
        {
            Debug.Log("resetComponent does not exist / is not set on " + Checkpoint.activeCheckpoint.gameObject.name, Checkpoint.activeCheckpoint.gameObject);
        }

        if (Respawned != null)
            Respawned();

        // Send standard event
        GameAnalyticsEvent.SendWithPlayerPosition("Event:Respawn");

        cam.FadeCameraTo(Color.white, fadeOutDeathScreen, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad);

        // The animation starts after 0.2 s, while the spawn flag waits for the full fade.
        StartCoroutine(CoroutineSpawnPlayerAnimation(0.2f));
        StartCoroutine(CoroutineSpawnPlayer(fadeOutDeathScreen));

        // Set the continue text link to be back in it's place and enable it's physics again after it was moved during drown
        this.continueTextRigidbody.transform.parent = continueText.transform; // move it back to the original position under it's parent...
        this.continueTextRigidbody.isKinematic = false;

        // Clearing isDead and resetting spawnTime to -1 stops Update from starting another
        // waiting-room trip.
        isSpawning = false;
        
        // Needed because a seperate "Await Move" gets activated at the start because starting the DLC is extra fucky
        kidController.Crawling.AllowEnteringCrawlMode = true;
        isDead = false;
        spawnTime = -1.0f;
    }

	/// <summary>
	/// Waits fadeTime, then the rest of the respawn clip, before clearing isSpawnPlayerActive.
	/// Example: a 3 s clip with a 2 s fade waits 2 s and then 1 s more.
	/// </summary>
	private IEnumerator CoroutineSpawnPlayer(float fadeTime)
	{
        GameObject player = AssetManager.Player;

        yield return new WaitForSeconds(fadeTime);
        if (player.GetComponent<Animation>().GetClip(respawnAnimation))
        {
            yield return new WaitForSeconds(AssetManager.Player.GetComponent<Animation>()[respawnAnimation].length - fadeTime);
        }

        isSpawnPlayerActive = false;
    }

    /// <summary>
    /// Everything before the first yield runs at once when started: input and the teddy come back,
    /// movement is locked, the camera is limited and the respawn action state is entered. After
    /// fadeTime the clip is crossfaded on layer 5, and a delayed callback unlocks movement and the
    /// camera once the clip's remaining time has passed.
    /// </summary>
    private IEnumerator CoroutineSpawnPlayerAnimation(float fadeTime)
	{
        InputHandler.acceptMovementInput = true;
        InputHandler.acceptRotationInput = true;
        
		if (wasTeddyDisabled)
		{
			teddy.canBeUsed = true;
			wasTeddyDisabled = false;
		}

		CustomAnimation.DisablePlayerMovement();
		CustomAnimation.LimitCameraMovement(0.0f, 0.01f, -85.0f, 80.0f);
        AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.RespawnAnimation);

        GameObject player = AssetManager.Player;

        yield return new WaitForSeconds(fadeTime);

        if (!player.GetComponent<Animation>().GetClip(respawnAnimation))
        {
            yield break;
        }

        player.GetComponent<Animation>()[respawnAnimation].layer = 5;
        player.GetComponent<Animation>().CrossFade(respawnAnimation);

        // Remaining time is clip length minus the current time; just after the crossfade a 4 s
        // clip at time 0 gives 4 s.
        float remainingAnimationTime = player.GetComponent<Animation>()[respawnAnimation].length - player.GetComponent<Animation>()[respawnAnimation].time;

        DelayedExecution.AddDelayedCallback(remainingAnimationTime, () =>
        {
            CustomAnimation.EnablePlayerMovement();
            CustomAnimation.UnlimitCameraMovement();
            // Leaves the action state only if nothing else has replaced it in the meantime.
            if (AnimationStateMachine.CurrentActionState == AnimationStateMachine.ActionState.RespawnAnimation)
            {
                AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.RespawnAnimation);
            }
        });
	}

	/// <summary>
	/// Rebuilds anims from every state on the player's Animation, and picks the default respawn
	/// clip only when respawnAnimation is still empty. With no player it returns and leaves anims
	/// unchanged.
	/// </summary>
	public void UpdateAnimationList()
	{
		if (AssetManager.Player == null)
		{
			return;
		}

        List<string> animationList = new List<string>();
		Animation playerAnimation = AssetManager.Player.gameObject.GetComponent<Animation>();

        foreach (AnimationState anim in playerAnimation)
        {
            animationList.Add(anim.name);
        }

        anims = animationList.ToArray();

        // Only load once, then use the editor or other scripts to change it...
		if (!string.IsNullOrEmpty(respawnAnimation))
		{
			return;
		}

        if ((anims != null) && (anims.Length > 0))
        {
			if (anims.Contains(defaultRespawnAnimation))
            {
				selectedID = System.Array.IndexOf(anims, defaultRespawnAnimation);
                respawnAnimation = anims[selectedID];

            }
            else
            {
				Debug.LogWarning("Player does not contain the default spawn animation: \"" + defaultRespawnAnimation + "\"");
            }
        }
        else
        {
            Debug.LogWarning("SpawnManager could not find any animations in player.");
        }
    }

}
