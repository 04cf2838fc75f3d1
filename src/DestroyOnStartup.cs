/*
 * Destroys the whole host GameObject, along with all its components, during Start.
 */
using UnityEngine;

public class DestroyOnStartup : MonoBehaviour
{
    void Start()
    {
        Destroy( gameObject );
    }
}
