/*
 * When the player's rigidbody enters or leaves this trigger, the script crossfades the Animation
 * on objectToFade to an enter or exit clip and can send a message to another object. Enter and
 * exit share one triggerCount, so a nonzero timesToTrigger limits both directions together. Each
 * direction has its own arm flag. The flag is cleared when that direction fires and set again five
 * seconds later by a timer coroutine. The crossfade and message run one frame after the physics
 * callback.
 */
using UnityEngine;
using System.Collections;

public class FadeAnimationAway : MonoBehaviour
{
  public float triggerDelay;
  /// <summary>
  /// Zero means no limit. Otherwise this caps enter and exit firings combined: with 2, one enter
  /// and one exit use it up.
  /// </summary>
  public int   timesToTrigger;
	public int   triggerCount;

  public GameObject objectToFade;
  public AnimationClip clipToFadeToEnter;
	public AnimationClip clipToFadeToExit;

	public bool   messageOnEnter;  
  public GameObject objectToMessageOnEnter;
	public string messageToSendEnter;
	
	public bool   messageOnExit;  
  public GameObject objectToMessageOnExit;
	public string messageToSendExit;

	bool         triggerActiveEnter = true;	
	bool         triggerActiveExit = true;	
	public bool   onTriggerEnter = true;
	public bool   onTriggerExit = true;

	public float  fadeTime = 0.5f;

	void OnTriggerEnter(Collider col)
	{
		// A collider only counts when its attached rigidbody is the player's own rigidbody.
		if(triggerActiveEnter && onTriggerEnter && col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
		{			
			if(timesToTrigger > triggerCount || timesToTrigger == 0)
			{
				// The flag is cleared before the coroutines start, so further entries are ignored
				// until TriggertimerEnter re-arms it five seconds later.
				triggerActiveEnter = false;
				triggerCount++;
				Debug.Log(col.name + col.tag,col.gameObject);

      	StartCoroutine(TriggertimerEnter());
      	StartCoroutine(EnterEvent());
			}
		}
	}
	
	void OnTriggerExit(Collider col)
  { 
    if(triggerActiveExit && onTriggerExit && col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
    {
			if(timesToTrigger > triggerCount || timesToTrigger == 0)
			{
				triggerActiveExit = false;
				triggerCount++;
				Debug.Log(col.name + col.tag, col.gameObject);
				
				StartCoroutine(TriggertimerExit());
				StartCoroutine(ExitEvent());
			} 
    }		
  }
	
	/// <summary>
	/// Setting the count back to zero restores a limited trigger's full allowance; the arm flags
	/// are left as they are.
	/// </summary>
	void ResetEvent()
	{
		triggerCount = 0;
	}
		
	IEnumerator TriggertimerEnter()
	{
		yield return new WaitForSeconds(5);
		triggerActiveEnter = true;
	}	
	
	IEnumerator TriggertimerExit()
	{
		yield return new WaitForSeconds(5);
		triggerActiveExit = true;
	}
	
	IEnumerator EnterEvent()
	{
		Debug.Log("enter sphere");
		yield return null;
		objectToFade.GetComponent<Animation>().CrossFade(clipToFadeToEnter.name, fadeTime);
		// Sending needs both the enable flag and a non-null message name.
		if(messageOnEnter && messageToSendEnter != null)
		{
			objectToMessageOnEnter.SendMessage(messageToSendEnter);
		}
		
	}
	
	IEnumerator ExitEvent()
	{
		Debug.Log("exit sphere");
		yield return null;
		objectToFade.GetComponent<Animation>().CrossFade(clipToFadeToExit.name, fadeTime);
		if(messageOnExit && messageToSendExit != null)
		{
			objectToMessageOnExit.SendMessage(messageToSendExit);
		}
		
	}
}
