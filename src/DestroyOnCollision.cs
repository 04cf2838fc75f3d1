/*
 * Destroys this game object as soon as it collides with a body listed in affectors; other
 * collisions are ignored.
 */
using System.Linq;
using UnityEngine;

public class DestroyOnCollision : MonoBehaviour
{
    [SerializeField]
    private Rigidbody[] affectors;

    private void OnEnable()
    {
        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (this.affectors.Contains(collision.rigidbody))
        {
            Destroy(this.gameObject);
        }
    }
}
