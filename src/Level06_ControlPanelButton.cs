/*
 * Lets the player start the machinery by clicking a button, but only while the lamp and the broken
 * wire are both in the fear spill. The button turns from red to green, plays every piston
 * animation and enables the elevator. After that, Update returns immediately, so this happens only
 * once.
 */
using UnityEngine;

public class Level06_ControlPanelButton : MonoBehaviour
{
    private PlayerRaycaster raycaster;

    [SerializeField]
    private Collider buttonCollider;
    [SerializeField]
    private AttachmentPoint[] attachments;
    private bool hasMachineryBeenStarted;

    [SerializeField]
    private Level06_FearSpill spill;
    [SerializeField]
    private Animation[] pistonsToStart;
    [SerializeField]
    private Level06Event08_ElevatorActivationButton elevator;

    void OnEnable()
    {
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        // Red marks the button as not yet used; StartMachinery turns it green.
        GetComponent<Renderer>().material.color = Color.red;

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    void Update()
    {
        if (hasMachineryBeenStarted)
        {
            return;
        }

        // The click is still tested every frame; a click made while the condition fails has no
        // effect and is not remembered.
        bool isEventCompleted = IsEventCompleted;

        if (raycaster.TryClickObject(buttonCollider) && isEventCompleted)
        {
            StartMachinery();
        }
    }

    void StartMachinery()
    {
        // Setting this flag first makes Update skip all later frames, so the pistons and elevator
        // are started only once.
        hasMachineryBeenStarted = true;
        GetComponent<Renderer>().material.color = Color.green;

        foreach (var piston in pistonsToStart)
        {
            piston.Play();
        }

        elevator.EnableElevator();
    }

    /// <summary>
    /// Both bodies must be in the spill at the same time; each property reads the spill's current
    /// contents.
    /// </summary>
    private bool IsEventCompleted { get { return spill.IsBrokenWireCurrentlyInSpill && spill.IsLampCurrentlyInSpill; } }
}
