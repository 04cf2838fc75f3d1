/*
 * Turns a physics object into a clickable button. Each frame it reads the player's raycaster,
 * flags objectToPush as interactable when it is the closest hit, and on a left click at close
 * range sends functionName to masterEvent through SendMessage. The pushedIn flag latches after a
 * push so the message fires once. When canBePushedMultipleTimes is set, a coroutine clears the
 * flag after delayBetweenEachPush seconds; otherwise the button stays spent.
 */
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public class EventButtonPush : MonoBehaviour
{
	public GameObject masterEvent;

    [SerializeField]
    private Rigidbody objectToPush;

    public string functionName = "TriggerAction";
    public float delayBetweenEachPush = 1f;

    public bool canBePushedMultipleTimes;
    
    PlayerRaycaster raycaster;
    bool pushedIn = false;
    
    [Conditional("UNITY_EDITOR")]
	private void ErrorCheck()
	{
        bool foundScript = false;

        foreach (MonoBehaviour script in masterEvent.GetComponents<MonoBehaviour>())
        {
            MethodInfo methodInfo = script.GetType().GetMethod(functionName,
                BindingFlags.Public | BindingFlags.Instance);

            if (methodInfo != null && methodInfo.Name == functionName)
            {
                foundScript = true;
                break;
            }
        }

        if (!foundScript)
        {
            UnityEngine.Debug.LogError(string.Format("No scripts on the game object '{0}' contain a function named '{1}'", masterEvent.name, functionName), gameObject);
        }
    }

    void Start()
    {
        // Update dereferences raycaster every frame, so the player object must carry a
        // PlayerRaycaster by the time Start runs.
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();

        ReferenceVerifier.VerifyAllReferences<EventButtonPush>(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    void Reset()
    {
        // Runs when the component is added or reset in the editor, defaulting to this object's own
        // Rigidbody without replacing one already assigned.
        if (objectToPush == null)
        {
            objectToPush = GetComponent<Rigidbody>();
        }
    }

    void Update()
    {
        if (!raycaster.HasHit || pushedIn)
            return;
        
        RaycastHit hit = raycaster.ClosestHit;
        Rigidbody colliderRigidbody = hit.collider.attachedRigidbody;

        if (colliderRigidbody == objectToPush)
        {
            raycaster.FoundInteractableObject();
            
            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse) && raycaster.HasCloseHit)
            {
                pushedIn = true;

                masterEvent.SendMessage(functionName);

                if (canBePushedMultipleTimes)
                {
                    // The coroutine is started by its name, so renaming DelayRoutine means
                    // changing this string too.
                    StartCoroutine("DelayRoutine");
                }
            }
        }
    }

    IEnumerator DelayRoutine()
    {
        yield return new WaitForSeconds(delayBetweenEachPush);
        pushedIn = false;
    }

}
