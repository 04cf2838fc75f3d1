/*
 * The first time the player enters, every chandelier rigidbody is released to physics. A
 * floor-tearing sequence follows: a snap sound, and 0.8 seconds later a crash. Then the floor and
 * vitrine pieces turn dynamic and are pushed from explosionPoint.
 */
using UnityEngine;
using System.Collections;

public class Level03Event55_ChandelierSmash : EventBase 
{
	[SerializeField] private GameObject chandelier;
	
	[SerializeField] private GameObject vitrine;
	
	[SerializeField] private GameObject floor;
	
	[SerializeField] private GameObject explosionPoint;
	
	[SerializeField] private PlayerAudioSource audioCrash;
	[SerializeField] private PlayerAudioSource audioSnap;
	
	protected override void PlayerEnteredTriggerOnce ()
	{
		Debug.Log ("start shit");
		
		 Rigidbody[] rigids = chandelier.GetComponentsInChildren<Rigidbody>();
		
		foreach(Rigidbody rigid in rigids) 
		{
			Debug.Log ("Rigids");
			
			rigid.isKinematic = false;
			rigid.WakeUp();
			
			// Started inside the loop, so TearFloor runs once per chandelier rigidbody. Three
			// pieces mean three snaps, three crashes and triple the force.
			StartCoroutine (TearFloor());
		}
	}
	
	IEnumerator TearFloor()
	{
		audioSnap.PlayAll(false);
		
		yield return new WaitForSeconds(0.8f);
		
		audioCrash.PlayAll(false);
		
		Rigidbody[] rigidbodies = floor.GetComponentsInChildren<Rigidbody>();
		
		foreach(Rigidbody rigid in rigidbodies) 
		{
			rigid.isKinematic = false;
			
			// Force of (50, 50, 50) in ForceMode.Force, the default, applied at the explosion
			// point. The vitrine pieces get (100, 100, 100).
			rigid.AddForceAtPosition(Vector3.one * 50.0f, explosionPoint.transform.position);
		}
		
		Rigidbody[] vitrineRigid = vitrine.GetComponentsInChildren<Rigidbody>();
		
		foreach(Rigidbody rigid in vitrineRigid) 
		{
			rigid.isKinematic = false;
			
			rigid.WakeUp();
			
			rigid.AddForceAtPosition(Vector3.one * 100.0f, explosionPoint.transform.position);
		}
	}
}
