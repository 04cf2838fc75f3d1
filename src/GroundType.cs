/*
 * Tags a game object with a ground material kind and keeps every instance whose Start has run in a
 * shared static list until it is destroyed. A temporary type can be set and later reverted,
 * because the first temporary call saves the type held before it. Three helpers walk the object's
 * descendants, skipping the object itself. They either add copies of this type, remove existing
 * components, or overwrite the type on components that are already there.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Obvaria/Audio/GroundType")]
public class GroundType : MonoBehaviour
{
    /// <summary>
    /// Added to in Start and removed from in OnDestroy, so a component whose Start has not run yet
    /// is not listed.
    /// </summary>
    public static List<GroundType> list = new List<GroundType>();

    public GroundTypeEnum type = GroundTypeEnum.Carpet;
    private GroundTypeEnum originalType;
    private bool typeSet = false;
    private bool hasBeenAdded = false;

    private void Start()
    {
        if (!hasBeenAdded)
        {
            hasBeenAdded = true;
            list.Add(this);
            return;
        }
        Debug.LogWarning("I was already loaded", this);
    }

    /// <summary>
    /// Only the first call after a reset records originalType, so a chain of temporary types still
    /// reverts to the type held before the first one.
    /// </summary>
    public void SetTempGroundType(GroundTypeEnum type)
    {
        if (!typeSet)
        {
            typeSet = true;
            originalType = this.type;
        }
        this.type = type;
    }

    /// <summary>
    /// Without an earlier SetTempGroundType call, originalType still holds the enum's default
    /// value, and type is set to that.
    /// </summary>
    public void ResetType()
    {
        typeSet = false;
        type = originalType;
    }

    /// <summary>
    /// Only components that were added in Start are removed; one destroyed before its Start ran
    /// takes the warning branch.
    /// </summary>
    private void OnDestroy()
    {
        if (hasBeenAdded)
        {
            list.Remove(this);
            return;
        }
        Debug.LogWarning("I dont Exist", this);
    }

    public void AttachToAllChildren()
    {
        // GetComponentsInChildren includes this object's own transform and skips inactive
        // children, hence the self check below.
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < childs.Length; i++){
            if (childs[i].gameObject != gameObject)
            {
                GroundType child = childs[i].gameObject.GetComponent<GroundType>();
                if(!child)
                {
                    // Children that already have a GroundType keep their own type; only newly
                    // added components copy this one.
                    GroundType gT = childs[i].gameObject.AddComponent<GroundType>();
                    gT.type = type;
                }
            }
        }
    }

    public void RemoveFromAllChildren()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < childs.Length; i++)
        {
            if (childs[i].gameObject != gameObject)
            {
                GroundType child = childs[i].gameObject.GetComponent<GroundType>();
                if (child)
                {
                    DestroyImmediate(child);
                }
            }
        }
    }

    public void SetThisMaterialInAllChildren()
    {
        Transform[] childs = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < childs.Length; i++)
        {
            if (childs[i].gameObject != gameObject)
            {
                GroundType child = childs[i].gameObject.GetComponent<GroundType>();
                if (child)
                {
                    // Unlike AttachToAllChildren, this only touches children that already carry
                    // the component.
                    child.type = type;
                }
            }
        }
    }
}
