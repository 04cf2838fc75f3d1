using UnityEngine;

/// <summary>
/// Add a torque (rotation force) to an object. Currently only the door behaviour script works.
/// </summary>
public class TriggerAddTorqueToDoor : EventBase
{
    [SerializeField]
    private Vector3 torque;

    [SerializeField]
    private ForceMode forceMode;

    protected override void OtherEnteredTrigger(Collider collider)
    {
        base.OtherEnteredTrigger(collider);

        if(!collider.attachedRigidbody)
        {
            return;
        }

        // The door component is looked up on the rigidbody's object, so child colliders of a door
        // also trigger it.
        DoorBehaviour door = collider.attachedRigidbody.GetComponent<DoorBehaviour>();

        if(door)
        {
            // Relative torque is in the door's local space, so the torque vector follows the
            // door's orientation.
            door.GetComponent<Rigidbody>().AddRelativeTorque(torque, forceMode);
        }
    }
}
