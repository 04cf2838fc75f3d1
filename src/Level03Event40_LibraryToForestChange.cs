/*
 * The first time the player enters, a timed transition from library to forest begins. The
 * painting's _SliceAmount is tweened to 1, then every floor piece to finalFadeValue, each over
 * paintingLerpDuration. After that the listed objects hide, the tree parent rises and the book
 * puzzle on the same GameObject starts. With the default 3 seconds, the floor begins at 3 seconds
 * and the trees and books at 6 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level03Event40_LibraryToForestChange : EventBase 
{
	[SerializeField] private GameObject painting;
	
	[SerializeField] private GameObject[] objectsToHideAfterPaintingChange;
	
	[SerializeField] private GameObject rockToEnable;
	
	[SerializeField] private List<GameObject> floor = new List<GameObject>();
	
	[SerializeField] private float finalFadeValue = 1.0f;
	
	[SerializeField] private float paintingLerpDuration = 3.0f;
	
	[SerializeField] private GameObject treesAndThingsToSpawn;
	
	[SerializeField] private float treeParentMovement = 10.0f;
	
	[SerializeField] private PlayerAudioSource audioSolved;
	[SerializeField] private PlayerAudioSource audioSwitch;
	
	protected override void OnEnable () 
	{
		base.OnEnable();
	}
	
	protected override void PlayerEnteredTriggerOnce ()
	{
		StartCoroutine(Transition());	
	}
	
	IEnumerator Transition()
	{
		audioSolved.PlayAll(false);
		
		painting.AddComponent<LerpShader>();
		
		 // iTween sends each interpolated value to UpdateLerp on the painting, starting from the
		 // material's current _SliceAmount.
		 iTween.ValueTo (painting, iTween.Hash (
                    "from", painting.GetComponent<Renderer>().material.GetFloat ("_SliceAmount"),
			        "to", 1.0f,
			        "time", paintingLerpDuration,
			        "onupdatetarget", painting.gameObject,
			        "onupdate", "UpdateLerp"));
	

		yield return new WaitForSeconds(paintingLerpDuration);
		
		audioSwitch.PlayAll(false);
		
		rockToEnable.SetActive(true);
		
		foreach(GameObject p in floor) 
		{
			p.AddComponent<LerpShader>();
			
			iTween.ValueTo(p, iTween.Hash(
				"from", p.GetComponent<Renderer>().material.GetFloat ("_SliceAmount"),
				"to", finalFadeValue,
				"time", paintingLerpDuration,
				"onupdatetarget", p.gameObject,
				"onupdate", "UpdateLerp"));
		}
		
		yield return new WaitForSeconds(paintingLerpDuration);
		
		foreach (GameObject objToHide in objectsToHideAfterPaintingChange)
		{
			objToHide.SetActive(false);
		}
		
		Vector3 targetPosition = treesAndThingsToSpawn.transform.position;
		// The tree parent rises by treeParentMovement units on Y over 5 seconds.
		targetPosition.y+= treeParentMovement;
		
		float duration = 5.0f;
		
		iTween.MoveTo(treesAndThingsToSpawn, targetPosition, duration);
		
		// Requires Level03Event40_LibraryPainting on this same GameObject. This call is what
		// starts the book puzzle.
		GetComponent<Level03Event40_LibraryPainting>().SpawnBooks();
		
		// Fades the switch audio to zero over 8 seconds.
		audioSwitch.FadeDownAll(8.0f,0.0f,true);
	}
}
