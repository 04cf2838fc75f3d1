/*
 * Base component that adds an overridable Revert hook, empty by default.
 */
using UnityEngine;

public class MonoBehaviourBase : MonoBehaviour
{
    public virtual void Revert()
    {
    }
}
