/*
 * Reacts to the knife being pulled from the tree trunk, which is reported through a joint-break
 * callback. At that moment the four paintings swap places and a splash and a mumbling voice play
 * after 3 seconds. Once the knife is out, the first entry into the trigger plays the same two
 * sounds again. Reverting clears the knife flag, stops both sounds and restores each painting's
 * saved position and rotation.
 */
using UnityEngine;
using System.Collections;

public class Level03Event03_PaintingRoomWaterSplash : EventBase 
{
	private const int numberOfPaintings = 4;
	
	[SerializeField] private JointBreakReporter knifeInTreeTrunk;
	
	[SerializeField] private AudioSource splashingWater;
	
	[SerializeField] private AudioSource mumblingWomanVoice;
	
	[SerializeField] private Transform[] paintings;
	
	private bool knifeRemovedFromTreeTrunk = false;
	
	/// <summary>
	/// Set on the first qualifying entry. RevertEvent does not clear it, so the entry sounds play
	/// at most once per session.
	/// </summary>
	bool eventTriggered = false;
	
	/// <summary>
	/// Both arrays are sized by the constant, so paintings must have at least four entries or the
	/// Start loop indexes past its end.
	/// </summary>
	private Vector3[] originalPositions = new Vector3[numberOfPaintings];
	private Quaternion[] originalRotation = new Quaternion[numberOfPaintings];
	
	void Start()
	{
		// Fires when the knife's joint breaks. The break force is ignored.
		knifeInTreeTrunk.OnJointBreakCallback = delegate(float breakForce) 
		{
			knifeRemovedFromTreeTrunk = true;
			ShufflePaintings();
			
			StartCoroutine(PlaySplashAfterDelay());
		};
		
		// save position and rotation
		for(int i = 0; i < numberOfPaintings; i++) 
		{
			originalPositions[i] = paintings[i].position;
			originalRotation[i] = paintings[i].rotation;
		}
	}

	protected override void PlayerEnteredTrigger()
	{
		if(knifeRemovedFromTreeTrunk && eventTriggered == false) 
		{
			eventTriggered = true;
			
			splashingWater.Play();
			mumblingWomanVoice.Play();
		}
	}
	
	IEnumerator PlaySplashAfterDelay()
	{
		yield return new WaitForSeconds(3.0f);
		
		splashingWater.Play();
		mumblingWomanVoice.Play();
	}
	
	/// <summary>
	/// Three swaps give a fixed permutation. With starting slots A, B, C, D for paintings 0 to 3,
	/// painting 0 ends at C, painting 1 at A, painting 2 at D and painting 3 at B.
	/// </summary>
	void ShufflePaintings()
	{
		SwapPositionAndRotation(paintings[0], paintings[2]);
		
		SwapPositionAndRotation(paintings[1], paintings[3]);
		
		SwapPositionAndRotation(paintings[1], paintings[2]);
	}
	
	static void SwapPositionAndRotation(Transform lhs, Transform rhs)
	{
		Vector3 tempPosition = lhs.position;
		lhs.position = rhs.position;
		rhs.position = tempPosition;
		
		Quaternion tempRotation = lhs.rotation;
		lhs.rotation = rhs.rotation;
		rhs.rotation = tempRotation;
	}
	
	protected override void RevertEvent ()
	{
		knifeRemovedFromTreeTrunk = false;
		
		splashingWater.Stop();
		mumblingWomanVoice.Stop();
		
		// put paintings back in place
		for(int i = 0; i < numberOfPaintings; i++) 
		{
			paintings[i].position = originalPositions[i];
			paintings[i].rotation = originalRotation[i];
		}
	}
}
