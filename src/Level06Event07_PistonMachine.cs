/*
 * Drives a row of piston animations from three inputs: whether all ovens are active, whether the
 * plug's joint broke free of its first socket, and a lever the player clicks once the plug sits in
 * the socket. When the ovens first become active, the pistons stomp fast, or idle if the plug was
 * already pulled. Pulling the plug afterwards also sets them idle. The lever then toggles them
 * between stomp and idle, recolouring and rotating itself each time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Level06Event07_PistonMachine : MonoBehaviour 
{
	[SerializeField] private Level06_Socket socket;
	[SerializeField] private JointBreakReporter plug;
	[SerializeField] private Rigidbody lever;
	[SerializeField] private Level06_OvenMaster ovenMaster;

	private bool leverEnabled = false;
	private bool plugInSocket = false;
	private bool machineHasBeenPoweredUp = false;

	private PlayerRaycaster raycaster;

	[SerializeField] private List<Animation> pistons = new List<Animation>();

	private bool enteredOvenInitOnce = false;

	private bool removedSocketItem = false;

	[SerializeField] private float pistonStartDelay = 0.5f;

	void OnEnable()
	{
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();

		// These assignments replace whatever handler the socket and plug held before.
		socket.OnTargetMovedIntoSocket = PlugEnteredSocket;
		plug.OnJointBreakCallback = PlugRemovedFromFirstSocket;

		lever.GetComponent<Renderer>().material.color = Color.red * 0.4f;

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}

	void PlugEnteredSocket()
	{
		plugInSocket = true;
	}

	void PlugRemovedFromFirstSocket(float breakForce)
	{
		removedSocketItem = true;

		if (ovenMaster.AllOvensActivated)
		{
			StartCoroutine(AnimatePistons("PistonIdle", pistonStartDelay));
		}
	}

	void Update () 
	{
		// enteredOvenInitOnce makes this branch run only on the first frame the ovens report
		// active.
		if (enteredOvenInitOnce == false && ovenMaster.AllOvensActivated)
		{
			enteredOvenInitOnce = true;

			if (removedSocketItem == false)
			{
				StartCoroutine(AnimatePistons("PistonStomp Fast", pistonStartDelay));
			}
			else
			{
				StartCoroutine(AnimatePistons("PistonIdle", pistonStartDelay));
			}
		}
	
      	// Lever clicks need a raycast hit, the plug seated and all ovens active. The oven check
      	// above still runs on frames that return here.
      	if (raycaster.HasHit == false) 		{ return; }
		if (plugInSocket == false) 			{ return; }
		if (ovenMaster.AllOvensActivated == false) { return; }
		
		RaycastHit hit  = raycaster.ClosestHit;
		Rigidbody hitRb = hit.collider.attachedRigidbody;
		
		if (hitRb == lever)
		{
			raycaster.FoundInteractableObject();
			
			if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse) && raycaster.HasCloseHit)
			{
				// Each click flips the state. On sets green, -120° and stomp; off sets a lighter
				// red, -60° and idle.
				leverEnabled = !leverEnabled;
				
				if (leverEnabled)
				{
					lever.GetComponent<Renderer>().material.color = Color.green * 0.4f;
					lever.rotation = Quaternion.Euler(new Vector3(-120,0,0));
					StartCoroutine(AnimatePistons("PistonStomp", pistonStartDelay));
				}
				else
				{
					lever.GetComponent<Renderer>().material.color = Color.red * 0.6f;
					lever.rotation = Quaternion.Euler(new Vector3(-60,0,0));
					StartCoroutine(AnimatePistons("PistonIdle", pistonStartDelay));
				}
			}
		}

		if ( machineHasBeenPoweredUp == false && plugInSocket && leverEnabled )
		{
			machineHasBeenPoweredUp = true;
		}
	}

	/// <summary>
	/// Crossfades the pistons one after another, delay seconds apart. Each call runs independently
	/// and does not stop an earlier call still working through the list.
	/// </summary>
	IEnumerator AnimatePistons(string anim, float delay)
	{
		foreach (Animation piston in pistons)
		{
			// PlayMode.StopAll ends any other clip on that piston while the fade lasts one second.
			piston.CrossFade(anim, 1f, PlayMode.StopAll);
			yield return new WaitForSeconds(delay);
		}

		yield return null;
	}
}
