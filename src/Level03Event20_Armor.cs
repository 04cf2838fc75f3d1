/*
 * Counts the mass of rigidbodies inside the trigger and advances through stages as the running
 * total reaches each threshold in massForStage. Each stage plays animation "Book" + stage number
 * and the matching book sound. After the last stage the event completes, the ambience stops, the
 * veins hide and a crash plays 0.6 seconds later.
 */
using UnityEngine;

public class Level03Event20_Armor : EventBase 
{
	[SerializeField] private Animation armorAnimation;
	[SerializeField] private GameObject veins;
	[SerializeField] private PlayerAudioSource[] audioBook;
	[SerializeField] private PlayerAudioSource audioCrash;
	[SerializeField] private PlayerAudioSource audioAmbcease;
	
	/// <summary>
	/// Cumulative thresholds. With {2, 5}, a 2 kg book passes stage one, and adding a 3 kg book
	/// reaches 5 for stage two.
	/// </summary>
	[SerializeField] private float[] massForStage;
	
	private int nextStage = 0;
	
	private float currentMass = 0.0f;

	protected override void OtherEnteredTrigger (Collider collider)
	{
		if(EventCompleted) 
			return;
		
		if(collider.attachedRigidbody)
		{
			currentMass += collider.attachedRigidbody.mass;
			
			// Only one stage can advance per entering body, even when the total passes several
			// thresholds.
			if(currentMass >= massForStage[nextStage]) 
			{
				BookHit (collider);
			}	
		}
	}
	
	protected override void OtherExitedTrigger (Collider collider)
	{
		// Checked before subtracting, so a total that goes negative is reported on the next exit.
		if(currentMass < 0)
		{
			Debug.Log("Something has gone wrong. More rigidbodies out than in!");
			return;
		}
		
		if(collider.attachedRigidbody)
			currentMass -= collider.attachedRigidbody.mass;
	}
	
	//Called when a book off some size or mass enters the trigger.
	private void BookHit(Collider collider)
	{	
		nextStage++;
		armorAnimation.Play("Book" + nextStage);
		// audioBook needs at least as many entries as massForStage.
		audioBook[nextStage-1].PlayAll(false);
		
		// Reached once nextStage equals the number of thresholds.
		if(nextStage > massForStage.Length-1)
		{
			EventCompleted = true;
			audioAmbcease.StopAll(false);
			veins.SetActive(false);
			DelayedExecution.AddDelayedCallback(0.6f, () =>
			{
				audioCrash.PlayAll(false);
			});
		}
	}
}
