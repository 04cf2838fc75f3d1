/*
 * Deactivates its own GameObject in Start, so the object stays in the scene but inactive.
 */
using UnityEngine;

public class DisableOnStart : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive( false );
    }
}
