/*
 * Runs a book puzzle that SpawnBooks starts. Books, key and creature stay hidden until then. Each
 * click on a book collects it, and the book named "Book 3" also frees the shelf and sends the
 * creature along this object's AIPath. Clicking the painting recolors it to match the number of
 * books collected, and three books reveal a key. Clicking the key destroys it together with the
 * listed imagination objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level03Event40_LibraryPainting : EventBase 
{
	[SerializeField] private List<Rigidbody> books = new List<Rigidbody>();
	
	[SerializeField] private MeshRenderer painting;
	
	private Rigidbody paintingRB;
	
	[SerializeField] private Rigidbody shelf;
	
	[SerializeField] private AgentLocomotion hyda;
	
	[SerializeField] private Rigidbody keyToSpawn;
	
	private bool keySpawned = false;
	
	/// <summary>
	/// Read from the same GameObject, so an AIPath component must sit beside this one.
	/// </summary>
	private AIPath path;
	
	//Set in inspector to delete roof/wall/floor after painting event
	[SerializeField] private GameObject[] imaginationObjectsToDespawn;
	
	/// <summary>
	/// numCollectedBooks counts books clicked. currentPaintingPhase is the count last shown on the
	/// painting.
	/// </summary>
	private int numCollectedBooks = 0;
	private int currentPaintingPhase = 0;
	
	private PlayerRaycaster raycaster;
	
	/// <summary>
	/// Keeps Update idle until SpawnBooks runs.
	/// </summary>
	private bool eventStarted = false;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		raycaster = player.GetComponent<PlayerRaycaster>();
		
		keyToSpawn.gameObject.SetActive(false);
		
		paintingRB = painting.GetComponent<Rigidbody>();
		
		foreach(Rigidbody book in books) 
		{
			book.gameObject.SetActive(false);
		}
		
		path = GetComponent<AIPath>();
		
		hyda.gameObject.SetActive(false);
	}
	
	public void SpawnBooks() 
	{
		foreach(Rigidbody book in books) 
		{
			book.gameObject.SetActive(true);
		}
		
		// Lets the shelf move under physics once the books appear.
		shelf.isKinematic = false;
		
		eventStarted = true;
	}
	
	void Update () 
	{	
		if(!eventStarted)
			return;
		
		if(raycaster.HasHit)
        {
			Rigidbody hitBody = raycaster.ClosestHit.collider.attachedRigidbody;
			
			// Read once and shared by all three branches below.
			bool clickInput = InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse);

			if (books.Contains(hitBody))
			{
				raycaster.FoundInteractableObject();
				
				if (raycaster.HasCloseHit && clickInput)
				{
					// Matched by GameObject name, so renaming that book would stop the shelf and
					// creature from triggering.
					if(hitBody.gameObject.name == "Book 3") 
					{
						shelf.WakeUp();
						
						StartCoroutine(HydaSpawn());
					}
					
					numCollectedBooks++;
					// The destroyed book's entry stays in the list.
					Destroy(hitBody.gameObject);
				}
			}
			else if(keySpawned && hitBody == keyToSpawn) 
			{
				raycaster.FoundInteractableObject();
				
				if (raycaster.HasCloseHit && clickInput)
				{
					Destroy(keyToSpawn.gameObject);
					keySpawned = false;

					// Removes the roof, wall and floor objects that belong to the imagination
					// scene.
					foreach(GameObject g in imaginationObjectsToDespawn) 
					{
						Destroy(g);
					}
				}
			}
			else if (hitBody == paintingRB)
			{
				raycaster.FoundInteractableObject();
				
				if (raycaster.HasCloseHit && clickInput)
				{
					DeliverBooksToPainting();
				}
			}
		}
	}
	
	IEnumerator HydaSpawn()
	{
		hyda.gameObject.SetActive(true);
		
		// Sends the creature one node at a time. It waits each frame until it arrives, then pauses
		// 2 seconds before the next node.
		foreach(GameObject pathNode in path.path) 
		{
			hyda.SetPath(new GameObject[] { pathNode });
			
			while(hyda.IsFinished() == false) 
			{
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForSeconds(2.0f);
		}
	}
	
	private void DeliverBooksToPainting()
	{
		// Clicking again with the same count does nothing.
		if(numCollectedBooks == currentPaintingPhase)
			return;
		
		// The painting jumps straight to the current count. Collecting two books before the first
		// click goes directly to yellow. Counts above three match no branch.
		if(numCollectedBooks == 1)
        {
			painting.material.color = Color.red;
			
			currentPaintingPhase = numCollectedBooks;
        }
		else if(numCollectedBooks == 2)
        {
			painting.material.color = Color.yellow;
			currentPaintingPhase = numCollectedBooks;
        }
		else if(numCollectedBooks == 3)
        {
			painting.material.color = Color.green;
			currentPaintingPhase = numCollectedBooks;
			keyToSpawn.gameObject.SetActive(true);
			keySpawned = true;
        }
	}
}
