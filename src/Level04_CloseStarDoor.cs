/*
 * Whenever it is enabled, shuts the star door automatically, makes it unopenable and locks it.
 */
using UnityEngine;

public class Level04_CloseStarDoor : MonoBehaviour
{
	[SerializeField]
	private DoorBehaviour starDoor;

	private void OnEnable()
	{
		starDoor.CloseDoorAuto();
		starDoor.Openable = false;
		starDoor.IsLocked = true;
	}
}
