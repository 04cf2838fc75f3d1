/*
 * When triggerObject itself enters, activates every object in enableColliders, replaces
 * killTagOnEnter's tags with Climbable alone and calls OnMouseReleaseed on the player's Pushing
 * component; any other collider is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerLevel03ComfortRoomBoxDrop : MonoBehaviour
{
	[SerializeField]
	private GameObject triggerObject;

	[SerializeField]
	private MultiTag killTagOnEnter;

	[SerializeField]
	private List<GameObject> enableColliders;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject != triggerObject)
			return;

		for (int i = 0; i < enableColliders.Count; i++)
		{
			enableColliders[i].SetActive(true);
		}

		//Only have the player be able to interact with the box
		killTagOnEnter.tags = Tag.Climbable;
		AssetManager.Player.GetComponent<Pushing>().OnMouseReleaseed();
	}
}
