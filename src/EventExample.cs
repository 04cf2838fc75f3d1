using UnityEngine;
using System.Collections;

/// <summary>
/// Walks the agent to one target, then waits for the mecanim state to be entered and exited,
/// logging each stage.
/// </summary>
public class EventExample : MonoBehaviour {
	[SerializeField]
	private AgentMecanimHyda mecanim;

	[SerializeField]
	private AgentLocomotion agent;
	//Position that he is going to
	[SerializeField]
	private GameObject position;
	//transition time from one path following to path following
	[SerializeField]
	private float transitionTime;
	//State machine used in mecanim
	[SerializeField]
	private string stateMachineName = "EngagePlayer";
	//The state we wait for the state machine to finish before setting a new path
	[SerializeField]
	private string stateName = "KillPlayer";

	void Start () {
		//Just checking if you do not give it a negative transition time
		if (transitionTime < 0)
			transitionTime = 0;
		
		
		StartCoroutine (CoroutineUpdate ());
	}
	
	/// <summary>
	/// Yielding a started coroutine pauses this one until that coroutine finishes, so the stages
	/// run strictly in order.
	/// </summary>
	IEnumerator CoroutineUpdate () {
		//Set path will initiate a new path that reaches all the Transforms in the array
		agent.SetPath (new GameObject[] { position });
		
		//wait untill agent has travelled through the wholepath ( he will be still moving though
		while (!agent.AgentDone ()) {
			// Polls once per frame.
			yield return null;
		}
		Debug.Log ("is done "+agent.AgentDone ());
	
		//wait until the state machine reaches the state KillPlayer
		yield return StartCoroutine (mecanim.WaitForStateToEnter (stateMachineName, stateName));
	
		Debug.Log ("Transition start.");
	
		//wait for there to be an exit state from KillPlayer state in the machine and then wait for the transition time
		yield return StartCoroutine (mecanim.WaitForStateToExit (stateMachineName, stateName));
	
		Debug.Log ("Wait over!");
	}
}
