/*
 * Records a snapshot of scene objects and puts them back on request. Subclasses call the Add
 * methods to fill three lists: general objects with their transform and active flag, drawers, and
 * door components. Later they call ResetAll, or one of the per-list reset methods, to restore
 * them. The lists only grow, so each Add call appends and keeps the values read at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseObjectReset : BaseEventReset
{
    /// <summary>
    /// Snapshot of one object's world position, rotation and active flag, taken when the object is
    /// added.
    /// </summary>
    [Serializable]
    protected class OriginalGameObject
    {
        public GameObject gameObject;

        public Vector3 position;

        public Quaternion rotation;

        /// <summary>
        /// Filled from activeSelf, not activeInHierarchy, so it holds the object's own flag
        /// whatever its parents' state.
        /// </summary>
        public bool activeInHierarchy;
    }

    /// <summary>
    /// Adding the same array twice stores two entries for each object, and each of them is then
    /// restored on every reset.
    /// </summary>
    protected List<OriginalGameObject> originalObjects = new List<OriginalGameObject>();

    protected List<Drawer> originalDrawerObjects = new List<Drawer>();

    protected List<DoorBehaviour> originalDoorObjects = new List<DoorBehaviour>();

    protected void AddGeneralArray(GameObject[] array)
    {
        // Null entries are dropped before snapshotting, but the array itself must be non-null or
        // the LINQ query throws.
        array = (from obj in array
                 where obj != null
                 select obj).ToArray();

        foreach (GameObject gameObject in array)
        {
            OriginalGameObject item = new OriginalGameObject
            {
                gameObject = gameObject,
                position = gameObject.transform.position,
                rotation = gameObject.transform.rotation,
                activeInHierarchy = gameObject.activeSelf
            };
            this.originalObjects.Add(item);
        }
    }

    protected void AddDrawerArray(Drawer[] array)
    {
        array = (from obj in array
                 where obj != null
                 select obj).ToArray();

        foreach (Drawer item in array)
        {
            this.originalDrawerObjects.Add(item);
        }
    }

    protected void AddDoorArray(GameObject[] array)
    {
        array = (from obj in array
                 where obj != null
                 select obj).ToArray();

        foreach (GameObject gameObject in array)
        {
            // Searches the object and its children, so the array may hold a parent of the door; an
            // object with no DoorBehaviour is logged and skipped.
            DoorBehaviour item = TransformUtils.FindComponentInChildrenAndSelf<DoorBehaviour>(gameObject.transform, 10);
            if (item == null)
            {
                Debug.LogWarning(string.Format("Could not find any DoorBehaviour on {0}", gameObject.name));
            }
            else
            {
                this.originalDoorObjects.Add(item);
            }
        }
    }

    protected void ResetAll()
    {
        this.ResetGeneralObjects();
        this.ResetDrawerObjects();
        this.ResetDoorObjects();
    }

    protected void ResetGeneralObjects()
    {
        foreach (OriginalGameObject current in this.originalObjects)
        {
            // World-space values are restored, matching how they were captured in AddGeneralArray.
            current.gameObject.transform.position = current.position;
            current.gameObject.transform.rotation = current.rotation;
            current.gameObject.SetActive(current.activeInHierarchy);
            // Velocities are cleared and the body is put to sleep so a restored object does not
            // keep the momentum it had before the reset.
            if (!(current.gameObject.GetComponent<Rigidbody>() == null))
            {
                current.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                current.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                current.gameObject.GetComponent<Rigidbody>().Sleep();
            }
        }
    }

    protected void ResetDrawerObjects()
    {
        foreach (Drawer current in this.originalDrawerObjects)
        {
            current.Revert();
        }
    }

    protected void ResetDoorObjects()
    {
        foreach (DoorBehaviour current in this.originalDoorObjects)
        {
            // Doors restore their own state through Revert and then get their rigidbody stopped
            // like general objects.
            current.Revert();
            if (!(current.gameObject.GetComponent<Rigidbody>() == null))
            {
                current.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                current.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                current.gameObject.GetComponent<Rigidbody>().Sleep();
            }
        }
    }
}
