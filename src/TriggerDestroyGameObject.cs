using UnityEngine;

/// <summary>
/// Destroys game objects with a rigidbody that enter the trigger
/// </summary>
[AddComponentMenu("Obvaria/Triggers/TriggerDestroyGameobject")]
public class TriggerDestroyGameObject : EventBase
{
    protected override void OtherEnteredTrigger(Collider collider)
    {
        // Only the collider's own GameObject is destroyed, which may be a child rather than the
        // rigidbody's object.
        if (collider.attachedRigidbody)
        {
            GameObject.Destroy(collider.gameObject);
        }
    }
}
