/*
 * Walks a creature along a series of waypoints with iTween when the player enters the trigger,
 * then destroys it after the last one. Path starts one tween per waypoint. The tween's completion
 * calls PathComplete, which may play an action clip and then starts Path again, so pathNumber is
 * the shared cursor through creaturePaths. LateUpdate can keep snapping the creature onto the
 * ground below it.
 */
using UnityEngine;
using System.Collections;

public class EventMoveTarget : MonoBehaviour {


		/// <summary>
		/// Zero lets the trigger fire any number of times; otherwise it fires only while
		/// triggerCount is below this value.
		/// </summary>
		public int timesToTrigger;
		public int triggerCount;

		public GameObject creature;
		public Transform[] creaturePaths;

		public AnimationClip idleClip;
		public AnimationClip walkClip;
		public AnimationClip actionClip1;
		public AnimationClip actionClip2;

		public float triggerDelay=2.0f;
	
		public iTween.EaseType ease;
		public float speed = 1.0f;
		public float animationspeed = 1.0f;
		
		public bool alignToGround;
	
		public bool playAnimAfterPath1;
		public bool playAnimAfterPath2;
		public bool playAnimAfterPath3;
		
		int pathNumber;
	
		public float cameraShakeTime;
		public float cameraShakeDelay;
		public Vector3 cameraShakeAumont = new Vector3 (0,0,0);

		bool triggerActive = true;

		void OnTriggerEnter (Collider col) 
		{
			if (triggerActive && col.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
			{
				if (this.timesToTrigger > this.triggerCount || this.timesToTrigger == 0)
				{
					// Blocks re-entry until Triggertimer reopens the trigger five seconds later,
					// so one walk-through counts only once.
					this.triggerActive = false;
					this.triggerCount++;
					 Debug.Log ( col + col.tag, col.gameObject);
					if (!this.creature.activeInHierarchy)
					{
						this.creature.SetActive (true);
					}
		
					this.StartCoroutine(this.Triggertimer());

					this.StartCoroutine(this.Path());
				}
			}	
		}
	
		void ResetEvent () 
		{
			this.triggerCount = 0;	
		}
	
		IEnumerator Triggertimer()
		{
		
			yield return new WaitForSeconds (5f);
			this.triggerActive = true;
		}
	
		IEnumerator Path () 
		{
			// This wait runs before every leg, not only the first, because PathComplete restarts
			// this coroutine for each waypoint.
			yield return new WaitForSeconds (this.triggerDelay);

			if (this.creature != null)
			{
				if (!this.creature.activeInHierarchy)
				{
					this.creature.SetActive (true);
				}

				if ( this.creaturePaths.Length > this.pathNumber )
				{
					// The tween moves at a fixed speed rather than over a fixed duration and turns
					// only around y to face its route. It sends PathComplete to this object when
					// it arrives.
					iTween.MoveTo(this.creature,iTween.Hash("position", this.creaturePaths[pathNumber], "speed", this.speed, "orienttopath", true, "axis","y" ,"easetype", this.ease , "oncompletetarget",gameObject,"oncomplete","PathComplete"));

					if (this.walkClip != null)
					{	
						this.creature.GetComponent<Animation>()[this.walkClip.name].speed = this.animationspeed;
						this.creature.GetComponent<Animation>().CrossFade(this.walkClip.name);
					}
					
					if (this.creature.GetComponent<AudioSource>() != null)
					{
						this.creature.GetComponent<AudioSource>().Play();
					}
					
					pathNumber++;
				}
				else
				{
					Destroy(this.creature);			
				}
			}
		}
	
		IEnumerator PathComplete () 
		{
			yield return null;

			// pathNumber was already advanced in Path, so a value of 1 here means the first leg
			// has just finished.
			if ( this.pathNumber == 1 && this.playAnimAfterPath1 )
			{
				this.creature.GetComponent<Animation>().CrossFade(this.actionClip1.name);
				yield return new WaitForSeconds ( this.creature.GetComponent<Animation>()[this.actionClip1.name].length );
			}
			if ( this.pathNumber == 2 && this.playAnimAfterPath2 )
			{
				this.creature.GetComponent<Animation>().CrossFade(this.actionClip1.name);
				yield return new WaitForSeconds ( this.creature.GetComponent<Animation>()[this.actionClip1.name].length );
			}
			if ( this.pathNumber == 3 && this.playAnimAfterPath3 )
			{
				this.creature.GetComponent<Animation>().CrossFade(this.actionClip1.name);
				yield return new WaitForSeconds ( this.creature.GetComponent<Animation>()[this.actionClip1.name].length );
			}
			
			Debug.Log ( pathNumber );
				// When pathNumber reaches the waypoint count, for example 3 of 3, the creature is
				// destroyed instead of starting another leg.
				if ( this.creaturePaths.Length > this.pathNumber )
				{
				
				 StartCoroutine("Path");
				
				
				}
				else
				{
						 Destroy(this.creature);
				}
		}
	
		void LateUpdate () 
		{
			if ( this.creature != null && this.alignToGround )
			{
				RaycastHit hit;
		
				// Casts from one unit above the creature down 100 units and places it on the hit
				// point every frame.
				if ( Physics.Raycast(this.creature.transform.position + Vector3.up, Vector3.down, out hit, 100 ) ) 
				{   
					this.creature.transform.position = hit.point;
					
					if ( hit.distance != 0 )
					{
					}
						
				}
			}
		}
}
