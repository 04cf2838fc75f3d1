/*
 * Marker component whose presence on a Rigidbody lets AttachmentPoint attach it.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class AttachableRigidBody : MonoBehaviour {
}
