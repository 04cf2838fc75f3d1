/*
 * Sends functionName to masterEvent when a listed Rigidbody's collider enters this trigger,
 * optionally passing the entering GameObject as the argument. triggerActive is cleared on the
 * first match and nothing here sets it back, so it fires at most once.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventTriggerSendMessage : MonoBehaviour
{
	public GameObject masterEvent;

	public List<Rigidbody> rigidbodiesToTriggerOn;

    public bool sendWithGameObject;

	public string functionName = "TriggerAction";

	private bool triggerActive = true;
    
    private void Reset()
    {
        if (rigidbodiesToTriggerOn == null)
        {
            rigidbodiesToTriggerOn = new List<Rigidbody> { AssetManager.Player.GetComponent<Rigidbody>() };
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (triggerActive && rigidbodiesToTriggerOn.Contains(col.attachedRigidbody))
        {
            triggerActive = false;

            if (sendWithGameObject)
            {
                    masterEvent.SendMessage(functionName, col.gameObject);
            }
            else
            {
                masterEvent.SendMessage(functionName);
            }
        }
    }
}
