/*
 * Plays a scripted ending once the player's rigidbody enters the trigger. After triggerDelay,
 * MainEvent disables the elevator colliders and starts MoveTeddy. MoveTeddy alternates between
 * sliding the crib to the next cribPaths point and walking the hellge agent along single-point
 * paths, with crossfaded clips and subtitles in between. It finally fades the camera to black and
 * loads the end screen. The coroutine and Update share only cribPath and moveCrib: the coroutine
 * sets both and waits, and Update moves the crib and clears moveCrib on arrival. Retriggering is
 * gated by triggerActive, which Triggertimer reopens after 5 seconds, and by triggerCount against
 * timesToTrigger.
 */
using UnityEngine;
using System.Collections;

public class Level06Event_ConveyorBelt : MonoBehaviour 
{
	public int triggerCount;
	
	/// <summary>
	/// A value of 0 means the trigger fires without limit, because OnTriggerEnter accepts the
	/// timesToTrigger == 0 case.
	/// </summary>
	public int timesToTrigger = 1;
	public float triggerDelay;
	
	public GameObject crib;
	public GameObject hellgeShadow;
	public GameObject hellge;
	public Collider[] elevatorColliders;
	public GameObject cribFloor;
	public GameObject hellgePath1;
	public GameObject hellgePath2;
	public GameObject hellgePath3;
	public GameObject hellgePath4;
	
	public GameObject [] cribPaths;
	private GameObject cribPath;
	/// <summary>
	/// MoveTeddy reads cribPaths at indices 0, 1, 2 and 3 in turn, so the array needs at least four
	/// entries.
	/// </summary>
	private int cribpathNumber = 0;  

	/// <summary>
	/// Handshake flag: true while Update is still moving the crib toward cribPath, and cleared by
	/// Update on arrival.
	/// </summary>
	private bool moveCrib = false;

	private AgentLocomotion hellgeLoco;
	private AgentCoreBehaviour hellgeCore;
	private AgentAnimations hellgeAnim;

	private AnimationClip HellgeActiveAnim;

	private bool triggerActive = true;  
	
	public float cameraShakeTime;
	public float cameraShakeDelay;
	public Vector3 cameraShakeAumont = new Vector3 (0 , 0 , 0);  
	
	void Start()
	{
		hellgeLoco = hellge.GetComponent<AgentLocomotion>();
		hellgeCore = hellge.GetComponent<AgentCoreBehaviour>();
		hellgeAnim = hellge.GetComponent<AgentAnimations>();
	}
	
	void OnTriggerEnter(Collider col)
	{
		if(triggerActive) 
		{
			if(col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
			{
				if(timesToTrigger > triggerCount || timesToTrigger == 0)
				{
					// Closing the gate right away stops further entries of the same body from
					// starting a second sequence during the 5 second cooldown.
					triggerActive = false; 
					triggerCount ++;
					
					Debug.Log(col.name + col.tag, col.gameObject);
					
					StartCoroutine(Triggertimer());
					StartCoroutine(MainEvent());
				}
			}
		}
	}
	
	void ResetEvent()
	{
		triggerCount = 0;
	}
	
	IEnumerator Triggertimer()
	{
		yield return new WaitForSeconds( 5f);
		triggerActive = true;
	}

	IEnumerator MainEvent()
	{
		yield return new WaitForSeconds(triggerDelay);

		// Disabled before the sequence starts so the elevator's colliders don't take part while it
		// plays.
		foreach (Collider cl in elevatorColliders)
		{
			cl.enabled = false;
		}

		StartCoroutine("MoveTeddy");
	}
	
	IEnumerator MoveTeddy()
	{
		
		yield return null;
		
		cribPath = cribPaths[cribpathNumber];
		moveCrib = true;

		while(moveCrib == true)
		{
			yield return null;
		}

		Debug.Log("dont go down here until crib has moved to path1");

		// Turning the override off lets the agent's own animation drive walking. The scripted
		// clips are only played after setting it back on and pausing the agent.
		hellgeAnim.overrideAnimations = false;
		hellgeLoco.SetPath (new GameObject[] { hellgePath1 });
		hellgeCore.Continue();
		while(hellgeLoco.IsFinished() == false)
		{
			yield return null;
		}

		hellgeAnim.overrideAnimations = true;
		hellgeCore.Pause();
		// Putting the clip on layer 5 before CrossFade gives it priority over clips on lower
		// animation layers.
		hellge.GetComponent<Animation>()["Hellge_TurningHandle"].layer = 5;
		hellge.GetComponent<Animation>().CrossFade("Hellge_TurningHandle");

		cribpathNumber++;

		cribPath = cribPaths[cribpathNumber];
		moveCrib = true;
		while(moveCrib == true)
		{
			yield return null;
		}

		hellgeAnim.overrideAnimations = false;
		hellgeLoco.SetPath (new GameObject[] { hellgePath2 });
		hellgeCore.Continue();
		
		while(hellgeLoco.IsFinished() == false)
		{
			yield return null;
		}

		hellgeAnim.overrideAnimations = true;
		hellgeCore.Pause();

		hellge.GetComponent<Animation>()["Hellge_TurningHandle"].layer = 5;
		hellge.GetComponent<Animation>().CrossFade("Hellge_TurningHandle");
		
		ScreenTextManager.PostToScreen("TeddyTurningHandle", true, 0.0f, PostToScreenType.Subtitle, false);

		cribpathNumber++;

		cribPath = cribPaths[cribpathNumber];
		moveCrib = true;

		while(moveCrib == true)
		{
			yield return null;
		}

		hellgeAnim.overrideAnimations = true;
		hellgeCore.Pause();

		// Copying hellge's own height into the player position keeps LookAt to a turn about the
		// vertical axis, with no tilt.
		Vector3 toPosition = AssetManager.Player.transform.position;
		toPosition.y = hellge.transform.position.y;
		hellge.transform.LookAt(toPosition);

		hellge.GetComponent<Animation>()["Hellge_Sniffing1"].layer = 5;
		hellge.GetComponent<Animation>().CrossFade("Hellge_Sniffing1");

		ScreenTextManager.PostToScreen("TeddySniff", true, 0.0f, PostToScreenType.Subtitle, false);

		yield return new WaitForSeconds(3f);

		hellge.GetComponent<Animation>()["Hellge_HellgeBurst"].layer = 5;
		hellge.GetComponent<Animation>().CrossFade("Hellge_HellgeBurst");

		// The shadow appears 2 seconds into the burst clip through a separate timer, while the
		// coroutine waits out the clip's full length.
		DelayedExecution.AddDelayedCallback(2.0f, () => { hellgeShadow.SetActive(true); } );

		yield return new WaitForSeconds(hellge.GetComponent<Animation>()["Hellge_HellgeBurst"].length);

		hellge.GetComponent<Animation>()["Hellge_Idle2"].layer = 5;
		hellge.GetComponent<Animation>().CrossFade("Hellge_Idle2");
		ScreenTextManager.PostToScreen("HellgeBurst", true, 0.0f, PostToScreenType.Subtitle, false);

		yield return new WaitForSeconds(4f);

		hellgeAnim.overrideAnimations = false;  
		hellgeLoco.SetPath (new GameObject[] { hellgePath3 });
		hellgeCore.Continue();

		while(hellgeLoco.IsFinished() == false)
		{
			yield return null;
		}

		ScreenTextManager.PostToScreen("HellgeCooking", true, 0.0f, PostToScreenType.Subtitle, false);

		hellgeAnim.overrideAnimations = true;
		hellgeCore.Pause();

		hellge.transform.eulerAngles = new Vector3(0, 90,0);
		hellge.GetComponent<Animation>()["Hellge_Ending"].layer = 5;
		hellge.GetComponent<Animation>().CrossFade("Hellge_Ending");

		// Waits the clip length minus 3 seconds, so the subtitle appears 3 seconds before the
		// ending clip finishes (for example at 7 seconds into a 10 second clip).
		yield return new WaitForSeconds(hellge.GetComponent<Animation>()["Hellge_Ending"].length - 3);

		ScreenTextManager.PostToScreen("HellgeEnding", true, 0.0f, PostToScreenType.Subtitle, false);

		cribpathNumber++;
		cribPath = cribPaths[cribpathNumber];
		moveCrib = true;
		
		while(moveCrib == true)
		{
			yield return null;
		}

		crib.SetActive(false);

		yield return new WaitForSeconds(2f);

		AssetManager.CameraBehaviour.FadeCameraTo(Color.black, 1f, 0f, 1f, iTween.EaseType.easeInOutQuad);

		yield return new WaitForSeconds(1f);

		Application.LoadLevel("_EndScreen");	 
	}

	void Update()
	{
		
		if(moveCrib == true)
		{
			// The crib moves at 1.1 units per second through its rigidbody, so a point 2.2 units
			// away takes about 2 seconds.
			crib.GetComponent<Rigidbody>().MovePosition(Vector3.MoveTowards(crib.transform.position, cribPath.transform.position, 1.1f * Time.deltaTime));
			
			// Arrival is accepted within 0.1 units, because MoveTowards steps may not land exactly
			// on the target.
			if(Vector3.Distance(crib.transform.position, cribPath.transform.position) < 0.1f)
			{
				Debug.Log("crib has reached destination");
				Debug.Log(Vector3.Distance(crib.transform.position, cribPath.transform.position)); 
				
				moveCrib = false;
			}
			
		}
		
		
	}  
}
