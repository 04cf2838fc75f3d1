/*
 * Sends triggerAction to masterEvent when the player stands in the trigger and presses Action or
 * Fire1. pushedIn latches after a press. It clears after delayBetweenEachPush only if
 * canBePushedMultipleTimes is set; otherwise it clears only through ResetEvent or
 * ResetEventBedroom.
 */
using UnityEngine;
using System.Collections;

public class EventTriggerAction : MonoBehaviour {
		public GameObject masterEvent;
		public bool canBePushedMultipleTimes;
		
		private bool insideTrigger;
		private bool pushedIn;

		public float delayBetweenEachPush=1.0f;

		void Start () {

		}
	
		void OnTriggerEnter(Collider col) 
		{	
			if(col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody> ())
			{
				insideTrigger =true;
			}
		}
		void OnTriggerExit(Collider col)
		{
			if(col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody> ())
			{
				insideTrigger =false;
			}
		}
		void Update () {
		// GetButton reads a held button, so keeping it held fires again after every delay, for
		// example at 0, 1 and 2 s.
		if(Input.GetButton("Action")||Input.GetButton("Fire1"))
		{		
			if(!pushedIn && insideTrigger)
			{
				pushedIn=true;
				Debug.Log("Pushind da right buttons");
				masterEvent.SendMessage("triggerAction");
				if(canBePushedMultipleTimes)
				{
				StartCoroutine("DelayRoutine");
				}

			}
			
				}

		}	
		
		public void ResetEvent()
		{
		pushedIn =false;
		}
		
		public void ResetEventBedroom()
		{
		pushedIn =false;
		}

		IEnumerator DelayRoutine()
		{
				yield return  new WaitForSeconds (delayBetweenEachPush);
				
				pushedIn =false;
				
		}

}
