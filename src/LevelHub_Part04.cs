/*
 * Runs this hub part with the teddy's arm instead of a walking teddy. Start enables the input
 * machine, and OnEnable puts the arm in the kid's hand and flags the teddy button as needing it.
 * Storing an item starts PlayerActivateDoor, which waits for both door buttons and the
 * final-activation flag. The teddy button sets that flag on its third press. Once the door opens,
 * Update lets the player click the arm out of the hole to take it back.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

//Blood impossible
public class LevelHub_Part04 : EventBase
{
    #region property
    [SerializeField]
    private LevelHub_Load hubLoad;
    [SerializeField]
    private LevelHub_InputMachine inputMachine;
    [SerializeField]
    private GameObject teddyarm;
    [SerializeField]
    private GameObject kidHand;

    
    [SerializeField]
    private GameObject hexadoorTriggerpoint;
    [SerializeField]
    private PlayerAudioSource audioMom;
    [SerializeField]
    private PlayerAudioSource audioTeddy;
    [SerializeField]
    private PlayerAudioSource audioTeddyArmPlace;
    [SerializeField]
    private PlayerAudioSource audioDoorOpen;
    [SerializeField]
    private GameObject doorTeddyEffects;

    [SerializeField]
    private GameObject teddysArmStuckInHole;
    [SerializeField]
    private PlayerAudioSource audioPickup;

    private PlayerRaycaster raycaster;

    private GameObject key;
    private LevelHub_DoorButtons buttons;

    /// <summary>
    /// hasPickedUpArm starts true, so Update ignores the stuck arm until PlayerActivateDoor sets it
    /// false.
    /// </summary>
    private bool waitForButtonClickWithTeddyArm;
    private int teddyButtonPresses;
    #endregion

    private bool hasPickedUpArm = true;

    private void Start()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        StartCoroutine(PutInObject());
    }


    #region Enable Disable
    protected override void OnEnable()
	{
		base.OnEnable ();

        inputMachine.ItemStored += ItemStored;
        inputMachine.ExitActivation += ExitActivation;
        inputMachine.ExitActivated += ExitActivated;
        if(buttons == null)
        {
            buttons = FindObjectOfType<LevelHub_DoorButtons>();
        }
        // OnPressed is attached here but not detached in OnDisable.
        buttons.teddyButton.RequireTeddyArm = true;
        buttons.teddyButton.OnPressed += OnTeddyButtonPressed;

        // The arm is parented to the kid's hand and snapped to its position, so it moves with the
        // hand.
        teddyarm.transform.parent = kidHand.transform;
        teddyarm.transform.position = kidHand.transform.position;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        inputMachine.ItemStored -= ItemStored;
        inputMachine.ExitActivation -= ExitActivation;
        inputMachine.ExitActivated -= ExitActivated;
    }
    #endregion

    private IEnumerator PutInObject()
    {    

        inputMachine.EnableInputMachine();
		
        yield return null;
    }

    private void ItemStored()
    {
        Debug.Log("Stored");
        audioTeddy.PlayAll();
        StartCoroutine(PlayerActivateDoor());
    }


    private void ExitActivation()
    {
    }


    private void ExitActivated()
    {
			
	}

    private void Update()
    {
        // Each frame while the arm is not yet collected, this asks the player's raycaster whether
        // the stuck arm's Rigidbody was clicked.
        if (!hasPickedUpArm)
        {
            bool clicked = raycaster.TryClickObject(teddysArmStuckInHole.GetComponent<Rigidbody>());

            if (clicked)
            {
                hasPickedUpArm = true;
                teddysArmStuckInHole.SetActive(false);
                audioPickup.PlayAll();
                Inventory.AddItem(InventoryItem.Level4TeddyArm);
                // After the arm is added, the whole Inventory.Items order is reversed.
                Inventory.Items.Reverse();
            }

        }
    }

    private IEnumerator PlayerActivateDoor()
    {
        hexadoorTriggerpoint.SetActive(true);

        buttons.teddyButton.WaitingForPress = true;
		buttons.playerButton.WaitingForPress = true;

        // Polls every frame until both buttons are active and OnTeddyButtonPressed has set
        // AllowFinalActivation.
        while (!buttons.BothButtonsActivated || !buttons.AllowFinalActivation)
            yield return null;


        doorTeddyEffects.SetActive(true);

        audioTeddyArmPlace.PlayAll();
        audioDoorOpen.PlayAll();

        inputMachine.ActivateExitVoid();

        hexadoorTriggerpoint.SetActive(false);
        audioMom.PlayAll();
        yield return new WaitForSeconds(5f);
        // Five seconds after the door opens, Update starts checking for a click on the arm.
        hasPickedUpArm = false;
    }

    private void OnTeddyButtonPressed()
    {
        
        // Presses one and two only increment the counter. From the third press on, the count stays
        // at 2, so every later press repeats the branch below.
        if(teddyButtonPresses < 2)
        { 
        teddyButtonPresses++;
            return;      
                
        }
        teddysArmStuckInHole.SetActive(true);
        Inventory.RemoveItem(InventoryItem.Level4TeddyArm);
        buttons.playerButton.StayPressed = true;
        buttons.AllowFinalActivation = true;
            
        
        //now the player has to hit the button!;
    }

    [System.Serializable]
    private class RealizationField
    {
        public GameObject openingBlocker;
        public GameObject expandingSphere;

    }
    
}
