/*
 * Runs a locked-door sequence: the door stays locked until the player, carrying the teddy on their
 * back, clicks the hole in it. Update watches the player's raycast. A first click on the door or
 * hole without the teddy plays the locked line once, and after that only the hole reacts. Clicking
 * the hole with the teddy starts a coroutine that moves the player to a throw spot and plays a
 * throw animation while input is locked. It then places the teddy behind the door, unlocks the
 * door and swings it open. haveBeenActivated blocks new clicks while a coroutine runs and stays
 * set after the door event.
 */
using System;
using UnityEngine;
using System.Collections;

public class LevelHub_DoorEvent : MonoBehaviour 
{
    [SerializeField] private LevelHub_Load hubLoad;

    [SerializeField] private Rigidbody door;
    [SerializeField] private Rigidbody doorHole;
    [SerializeField] private AnimationClip throwClip;
    [SerializeField] private MeshRenderer doorHoleMesh;
    [SerializeField] private Material doorHoleRimMaterial;

    [SerializeField] private PlayerAudioSource audioLocked;
    [SerializeField] private PlayerAudioSource audioTeddyGroan;
    [SerializeField] private PlayerAudioSource audioTeddyShort;
    [SerializeField] private PlayerAudioSource audioTeddyLong;
    [SerializeField] private PlayerAudioSource audioDoorUnlock;
    [SerializeField] private PlayerAudioSource audioTeddyMess;

    [SerializeField] private SkinnedMeshRenderer teddyBackMesh;
    [SerializeField] private GameObject teddy;
    [SerializeField] private GameObject spawnBehindDoorPos;
    [SerializeField] private LevelHub_TeddyFollow teddyfollow;

    [SerializeField] private PlayerPositions playerPositions = new PlayerPositions();

    [Serializable]
    private class PlayerPositions
    {
        public Transform playerLookAtPosition;
        public Transform playerThrowPosition;
    }

    private GameObject player;
    private PlayerRaycaster raycaster;

    private DoorBehaviour doorBehaviour;

    private bool haveBeenActivated;
	private bool enteredOnce;

	void Start () 
    {
        player = AssetManager.Player;
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        
        doorBehaviour = door.gameObject.GetComponent<DoorBehaviour>();

        // Without a DoorBehaviour the door is left as is, and the unlock step later skips it as
        // well.
        if (doorBehaviour == null)
        {
            return;
        }
        else
        {
            // Set door to locked.
            doorBehaviour.IsLocked = true;
            doorBehaviour.Openable = false;
        }
	}

	void Update () 
    {
        if (haveBeenActivated == false && raycaster.HasHit)
        {
            RaycastHit hit = raycaster.ClosestHit;
            Rigidbody hitRigidbody = hit.collider.attachedRigidbody;

            // Accept the door until it has been checked once, otherwise only the hole.
            if (hitRigidbody != door || enteredOnce)
			{
				if (hitRigidbody != doorHole)
				{
					return;
				}
			}


            // Reached only for an accepted target, so the raycaster is told an interactable is
            // under the cursor.
            raycaster.FoundInteractableObject();

            // If we click the door
            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse) && raycaster.HasCloseHit)
            {
                haveBeenActivated = true;
                // The rim material is applied on any accepted click; the door event swaps it
                // again.
                doorHoleMesh.material = doorHoleRimMaterial;
                // If we have picked up teddy, activate door event.

                if (teddyBackMesh.enabled && hitRigidbody == doorHole)
                {
                    StartCoroutine(CoroutineDoorEvent());
                }
                else if(enteredOnce == false)
                {
                    // Without the teddy, the first click plays the locked feedback.
                    StartCoroutine(CoroutineCheckDoor());
                }
            	else
				{
					// Later clicks without the teddy just clear the flag so input is handled
					// again.
					haveBeenActivated = false;	
				}
            }
        }       
	}

    IEnumerator CoroutineCheckDoor()
    {
        enteredOnce = true;

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_05", true, 1.0f, PostToScreenType.Subtitle, false, false);

        AudioManager.CheckAndPlay(audioLocked);

        yield return null;

        // Cleared one frame later, after which clicks are handled again; enteredOnce stays set, so
        // this runs only once.
        haveBeenActivated = false;
    }
    
    IEnumerator CoroutineDoorEvent()
    {
        doorHoleMesh.material = door.GetComponent<Renderer>().material;
        
        // The throw clip is added to the player's Animation on first use. If it is still missing,
        // the move and throw block is skipped, but the teddy hand-off below still runs.
        if (player.GetComponent<Animation>().GetClip(throwClip.name) == null)
        {
            player.GetComponent<Animation>().AddClip(throwClip, throwClip.name);
        }

        if (player.GetComponent<Animation>().GetClip(throwClip.name) != null)
        {
            // Freeze player.
            CharacterMotor motor = player.GetComponent<CharacterMotor>();
            // Locks player control for the move and throw; the flag is removed again after the
            // clip finishes.
            motor.canControl.AddFlag(Flag_CanControl_PlayerMotor.ANIMATIONS_LOCKED);

            // Make camera look at specific thing.
            CameraBehaviour cameraBehaviour = AssetManager.Player.GetComponentInChildren<CameraBehaviour>();
            Transform lookAtPos = playerPositions.playerLookAtPosition;

            // Move player to correct position in front of door.
            Transform throwPosition = playerPositions.playerThrowPosition;

            if (throwPosition != null)
            {
                float moveTime = 1.6f;
                // Keeps the player's own height so only the horizontal position changes.
                Vector3 throwPos = new Vector3(throwPosition.position.x, player.transform.position.y, throwPosition.position.z);
                float distanceSquared = player.transform.position.DistanceSquared(throwPos);
                // Move time scales with squared distance over the interaction range, floored at
                // 0.1 s. Example: 1.5 units away with a range of 3 gives 1.6 * 2.25 / 3 = 1.2 s.
                moveTime *= distanceSquared / raycaster.maxDistanceForInteraction;
                if (moveTime < 0.1f)
                {
                    moveTime = 0.1f;
                }
                iTween.MoveTo(player, throwPos, moveTime);

                if (lookAtPos != null)
                {
                    // During the move the camera looks at this object, not at lookAtPos, which is
                    // used later for the throw.
                    cameraBehaviour.LookAtTarget(gameObject.transform, moveTime, 0.1f);
                }
                else
                {
                    Debug.LogWarning("No \"PlayerLookAtPosition\" was found in children.", gameObject);
                }

                yield return new WaitForSeconds(moveTime);
            }
            else
            {
                Debug.LogWarning("No \"PlayerThrowPosition\" was found in children.", gameObject);
            }

            // Animate player and make camera look at door.
            float timeBeforeReleaseControl = player.GetComponent<Animation>()[throwClip.name].length + 0.3f;

            if (lookAtPos != null)
            {
                cameraBehaviour.LookAtTarget(lookAtPos.transform, timeBeforeReleaseControl, 0.1f);

            }

            // Layer 5 gives the throw priority over lower-layer player animations during the
            // cross-fade.
            player.GetComponent<Animation>()[throwClip.name].layer = 5;

            if (audioTeddyLong != null)
            {
                audioTeddyLong.PlayAll(false);
                // The long teddy line plays for 2 s, then fades out over 2 s.
                DelayedExecution.AddDelayedCallback(2.0f, () =>
                {
                    audioTeddyLong.FadeDownAll(2.0f, 0f, true, false);
                }, false, DelayedExecution.Mode.Normal);
            }
            
            player.GetComponent<Animation>().CrossFade(throwClip.name);

            yield return new WaitForSeconds(timeBeforeReleaseControl);
    
            // Release player.
            motor.canControl.RemoveFlag(Flag_CanControl_PlayerMotor.ANIMATIONS_LOCKED);
        }

        // From here on the teddy is taken from the player and placed behind the door after 4 s.
        teddyfollow.canPickUpDownTeddy = false;
        hubLoad.DisableTeddyFromKid();
        AudioManager.CheckAndPlay(audioTeddyShort);
        AudioManager.CheckAndPlay(audioTeddyMess);
        audioTeddyGroan.PlayAll(false);
        yield return new WaitForSeconds(4.0f);
        teddy.transform.position = spawnBehindDoorPos.transform.position;
        teddy.SetActive(true);

        // Unlock door.
        AudioManager.CheckAndPlay(audioDoorUnlock);
        // Made non-kinematic so the torque below can swing it open.
        door.isKinematic = false;

        if (doorBehaviour != null)
        {
            doorBehaviour.IsLocked = false;
            doorBehaviour.Openable = true;
        }

        ScreenTextManager.PostToScreen("VA_Hub1_Teddy_07", false, 1.5f, PostToScreenType.Subtitle, false, false);

        door.AddTorque(-100.0f, -100.0f, 0, ForceMode.Acceleration);
    }
}
