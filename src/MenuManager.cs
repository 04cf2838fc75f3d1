/*
 * Switches between menu screens by mapping each MenuStateID to a MenuObject that lists objects to
 * show and hide. Awake builds the dictionary from the serialized entry list, because Unity does
 * not serialize dictionaries. SetMenuState then undoes the current screen's changes with Leave
 * before applying the new screen's with Enter.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuManager : MonoBehaviour
{ 
	[SerializeField]
	public MenuStateID menuStateID;
	[SerializeField]
	public Dictionary<MenuStateID, MenuObject> menuObjects = new Dictionary<MenuStateID, MenuObject>();

	[System.Serializable]
	private class MenuObjectEntry
	{
		public MenuStateID stateID;
		public MenuObject menuObject;
	}

	[SerializeField]
	private List<MenuObjectEntry> menuObjectEntries = new List<MenuObjectEntry>();

	void Awake()
	{
		foreach (MenuObjectEntry entry in menuObjectEntries)
		{
			// A repeated stateID overwrites the earlier entry.
			menuObjects[entry.stateID] = entry.menuObject;
		}
	}

	void Start()
	{
	}

	public void SetMenuState(MenuStateID newStateID)
	{
		// Selecting the current state again does nothing, so Enter is not run twice.
		if (menuStateID == newStateID) 
			return;
		
		// Both the current and the new state need entries, or the dictionary indexer throws
		// KeyNotFoundException.
		menuObjects[menuStateID].Leave();
		menuStateID = newStateID;
		menuObjects[menuStateID].Enter();
	}

	[System.Serializable]
	public enum MenuStateID
	{
		MainMenu,
		IngameMenu,
		OptionsMenu,
		VideoOptionsMenu,
		AudioOptionsMenu,
		GameOptionsMenu,
		ControlsOptionsMenu,

	}

	[System.Serializable]
	public class MenuObject
	{
		[SerializeField]
		public List<Transform> gameObjectsToEnableOnEnter = new List<Transform>();
		[SerializeField]
		public List<Transform> gameObjectsToDisableOnEnter = new List<Transform>();

		public bool Initialized { get; private set;}

		public MenuObject()
		{
			Initialized = false;
		}

		public void Enter() 
		{
			foreach (Transform t in gameObjectsToEnableOnEnter)
			{
				t.gameObject.SetActive(true);
			}

			foreach (Transform t in gameObjectsToDisableOnEnter)
			{
				t.gameObject.SetActive(false);
			}

			Initialized = true; 
		}

		/// <summary>
		/// Reverses Enter: the enabled objects are switched off, the disabled ones back on, and
		/// Initialized is cleared.
		/// </summary>
		public void Leave()
		{
			foreach (Transform t in gameObjectsToEnableOnEnter)
			{
				t.gameObject.SetActive(false);
			}
			
			foreach (Transform t in gameObjectsToDisableOnEnter)
			{
				t.gameObject.SetActive(true);
			}
			
			Initialized = false;
		}
	}
}
