/*
 * Every frame, the player's raycaster is asked to click each key part. A successful click adds a
 * fragment to the inventory and removes that entry's key part and imagination field. It also swaps
 * the bridge material and hides the bridge, disables the shared objects, turns off camera
 * desaturation and switches the audio and reverbs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level02EventKeyObjects : EventBase
{
	/// <summary>
	/// Serializable so each entry can be filled in the inspector; each entry groups one key part
	/// with its field and bridge.
	/// </summary>
	[System.Serializable]
	public class ImaginationEventObject
	{
		public Rigidbody keyPart;
		public GameObject imaginationField;
		public GameObject bridge;
		public Material postPickupMaterialBridge;
	}

	[SerializeField] private List<ImaginationEventObject> imaginationEventObjects = new List<ImaginationEventObject>();

	[SerializeField] private PlayerAudioSource audioPickup;
	[SerializeField] private AmbiencePlayer audioChoirStop;
	[SerializeField] private GameObject reverbAbyss;
	[SerializeField] private GameObject reverbAbyssMaze;
	[SerializeField] private PlayerAudioSource audioMother;

	[SerializeField] private GameObject[] objectsToDisable;

    [SerializeField] private InventoryItem fragmentInventoryItem;

	private PlayerRaycaster raycaster;

	void Start()
	{
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
	}

	void Update()
	{
		foreach (ImaginationEventObject obj in imaginationEventObjects)
		{
			if (raycaster.TryClickObject(obj.keyPart))
			{
				OnPickedUpKeyObject(obj);
			}
		}
	}

	void OnPickedUpKeyObject(ImaginationEventObject obj)
	{
        Inventory.AddItem(fragmentInventoryItem);
        // ExitedVolume is called while the field is still active; the field is deactivated just
        // after.
        obj.imaginationField.GetComponent<TriggerImaginationVolumeSphere>().ExitedVolume();
        obj.keyPart.gameObject.SetActive(false);
		obj.imaginationField.SetActive(false);
		// The material is swapped first and the bridge is then hidden.
		obj.bridge.GetComponent<Renderer>().material = obj.postPickupMaterialBridge;
		obj.bridge.SetActive(false);
		// These objects are shared by all entries, so the first pickup disables them all.
		foreach (GameObject gameObjectToDisable in objectsToDisable)
		{
			gameObjectToDisable.SetActive(false);
		}
		AssetManager.MainCamera.transform.GetComponent<Desaturate>().enabled = false;
		AudioManager.CheckAndPlay(audioPickup);
		reverbAbyss.SetActive(true);
		reverbAbyssMaze.SetActive(true);
		AudioManager.CheckAndPlay(audioMother);
		audioChoirStop.Deactivate();
	}
}
