/*
 * Sets a list of objects active or inactive one at a time when the player triggers the event,
 * either on the first entry only or on every entry, depending on triggerOnce. objectNumber holds
 * the progress and is not rewound, so once every object is handled, later triggers do nothing.
 */
using UnityEngine;
using System.Collections;

public class EventEnableObjects : EventBase
{
		public GameObject[] objectsToEffect;
		public bool Activate;
		public bool playSoundAfterEnable;

		public bool triggerOnce=true;
		public float delayBetweenEachObject=1.0f;

		private int objectNumber;

		protected override void PlayerEnteredTriggerOnce()
		{
			if(triggerOnce)
			{
				StartCoroutine(TurnOff());
			}
		}
	
		protected override void PlayerEnteredTrigger()
		{

			if(!triggerOnce)
			{
				StartCoroutine(TurnOff());
			}
		}
		
		protected override void RevertEvent()
		{
			base.RevertEvent();
		}
	
		IEnumerator TurnOff()
		{
				if(objectsToEffect.Length > objectNumber)
				{
					objectsToEffect[objectNumber].SetActive(Activate);

					if(objectsToEffect[objectNumber].GetComponent<AudioSource>()!=null&&playSoundAfterEnable)
					{
					objectsToEffect[objectNumber].GetComponent<AudioSource>().Play();
							
					}	
					
					objectNumber++;
				}

				if(objectsToEffect.Length > objectNumber)
				{
				
				 // Example: with three objects and a 1 s delay, the objects are handled at 0 s, 1
				 // s and 2 s.
				 yield return  new WaitForSeconds (delayBetweenEachObject);
				 StartCoroutine("TurnOff");
				
				}


			}

}
