/*
 * Each owl's pickup event sets its flag and checks all three. The last of the three triggers the
 * scare: the ambient master volume is faded down now and faded back up nine seconds later. Three
 * objects are activated and one is deactivated. objectToActivate is forced inactive in Start so it
 * shows only then.
 */
using UnityEngine;

public class Level02Event_LastScare : MonoBehaviour
{
	[SerializeField] private GameObject objectToActivate;
	[SerializeField] private GameObject objectToActivate2;
	[SerializeField] private GameObject objectToActivate3;
	[SerializeField] private GameObject objectToDeactivate;

    [SerializeField] private ClickableInventoryItem carouselOwl;
    [SerializeField] private ClickableInventoryItem chestOwl;
    [SerializeField] private ClickableInventoryItem mazeOwl;

	private bool owlCarouselCollected = false;
	private bool owlChestCollected = false;
	private bool owlMazeCollected = false;

	private PlayerRaycaster raycaster;

	void Start()
	{
		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
		objectToActivate.SetActive(false);

        carouselOwl.OnItemPickup += (item) =>
        {
            CollectedCarouselOwl();
        };
        chestOwl.OnItemPickup += (item) =>
        {
            CollectedChestOwl();
        };
        mazeOwl.OnItemPickup += (item) =>
        {
            CollectedMazeOwl();
        };
	}

	void CollectedCarouselOwl()
	{
		owlCarouselCollected = true;
		CheckForAllOwlsCollected();
	}

	void CollectedChestOwl()
	{
		owlChestCollected = true;
		CheckForAllOwlsCollected();
	}

	void CollectedMazeOwl()
	{
		owlMazeCollected = true;
		CheckForAllOwlsCollected();
	}

	void CheckForAllOwlsCollected()
	{
		// Pickup order does not matter. The flags are never cleared, so any pickup event after all
		// three runs the sequence again.
		if (!owlCarouselCollected || !owlChestCollected || !owlMazeCollected)
		{
			return;
		}

		StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeDown, 4f, 0.2f));
		// The fade-up is started from a delayed callback nine seconds after the fade-down begins.
		DelayedExecution.AddDelayedCallback(9f, () =>
		{
			StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeUp, 6f, 0.9f));
		} );

		objectToActivate.SetActive(true);
		objectToActivate2.SetActive(true); 
		objectToActivate3.SetActive(true);
		objectToDeactivate.SetActive(false);
		
	}
}
