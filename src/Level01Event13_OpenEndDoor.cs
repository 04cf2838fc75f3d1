/*
 * Opens the end door once, when the player's rigidbody enters this trigger: the door is made
 * non-kinematic, unlocked and spun at -5 rad/s about the vertical axis. Entries by other bodies do
 * not use up the single opening.
 */
using UnityEngine;

public class Level01Event13_OpenEndDoor : MonoBehaviour
{
  [SerializeField] private DoorBehaviour endDoor;

  private Rigidbody player;

  private bool openedOnce;

  private void OnEnable()
  {
    player = AssetManager.Player.GetComponent<Rigidbody>();
  }
  
  private void OnTriggerEnter(Collider col)
  {
    if (openedOnce) return;

    bool isPlayer = player == col.attachedRigidbody;

    if (isPlayer && endDoor != null)
    {
      openedOnce = true;

      endDoor.gameObject.GetComponent<Rigidbody>().isKinematic = false;
      endDoor.IsLocked = false;
      endDoor.gameObject.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, -5, 0);
    }
  }
}
