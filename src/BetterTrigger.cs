/*
 * Tracks rigidbodies whose colliders enter this object's trigger, after a selectable filter, and
 * raises Entered and Exited events. A body is added once per entering collider, so a body with
 * several colliders has several entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class BetterTrigger : MonoBehaviour {

    public delegate bool ColliderFilter(Rigidbody rb);

    public enum Filter
    {
        None, IsNamed, HasComponentType, Custom
    }

    public Filter filter;

    public ColliderFilter FilterEvent;

    public string filterInfo = string.Empty;

    public List<Rigidbody> overlappingObjects = new List<Rigidbody>();

    public delegate void TriggerEvent(Collider collider);

    public event TriggerEvent Entered;
    public event TriggerEvent Exited;

    /// <summary>
    /// HasComponentType looks the component up by the type name in filterInfo; Custom calls
    /// FilterEvent, which must be assigned.
    /// </summary>
    bool FilterPredicate(Rigidbody rb)
    {
        switch (filter)
        {
            case Filter.None: return true;
            case Filter.IsNamed: return rb.name == filterInfo;
            case Filter.HasComponentType: return rb.GetComponent(filterInfo) != null;
            case Filter.Custom: return FilterEvent(rb);
            default: return false;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        Rigidbody body = collider.attachedRigidbody;
        if (body == null)
            return;
        if (FilterPredicate(body))
        {
            if (Entered != null)
                Entered(collider);
            overlappingObjects.Add(body);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        Rigidbody body = collider.attachedRigidbody;
        if (body == null)
            return;
        if (FilterPredicate(body))
        {
            if (Exited != null)
                Exited(collider);
            // Removes one entry for the body, so it stays listed while other colliders still overlap.
            overlappingObjects.Remove(body);
        }
    }

    void FixedUpdate()
    {
        // Drops entries whose body was destroyed or whose object is no longer active in the
        // hierarchy, checked every physics step.
        overlappingObjects.RemoveAll(rb => rb == null || !rb.gameObject.activeInHierarchy);
    }
}
