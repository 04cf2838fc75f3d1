/*
 * Breaks an object into its child pieces once it has taken enough impact damage, or at once
 * through Explode. Each collision subtracts a speed-based amount from durability and keeps the
 * contact point and that amount as the explosion centre and power. Update checks durability each
 * frame; below zero, it frees the children as physics bodies, removes the parent's own colliders
 * and Rigidbody, and pushes nearby bodies outward. The destroyed flag keeps either path from
 * running twice.
 */
using UnityEngine;

public class MakeBreakable : MonoBehaviour {
	/// <summary>
	/// Damage budget: the break triggers only once it drops below zero, so a value of exactly 0
	/// still holds together.
	/// </summary>
	public float durability = 100;
	public float debris = 1;
	private bool destroyed = false;
	public bool deactivateWhenSleep = false;
	public float explosionRadius = 0.3f;
	private Vector3 explosionPos;
	private float power;
	Collider[] childColliders;
	Rigidbody[] childRigidBodies;
	Collider myCollider;
	Rigidbody myRigidBody;
	
	void Start() {
		// Cached for Explode. GetComponentsInChildren also returns this object's own components.
		childColliders = GetComponentsInChildren<Collider>();
		childRigidBodies = GetComponentsInChildren<Rigidbody>();
		myCollider = GetComponent<Collider>();
		myRigidBody = GetComponent<Rigidbody>();
	}
	
	
	void Update() {

		if (!destroyed) {
			if (durability < 0f) {
				// Includes this object's own transform, so the loop also runs on the parent before
				// its colliders and Rigidbody are removed below.
				Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
				foreach(Transform children in childs) {
					children.gameObject.GetComponent<Rigidbody>().isKinematic = false;
					children.gameObject.GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity;
					if (children.GetComponent<CapsuleCollider>()) {
						children.GetComponent<CapsuleCollider>().enabled = true;
					}
					if (children.GetComponent<SphereCollider>()) {
						children.GetComponent<SphereCollider>().enabled = true;
					}
					if (children.GetComponent<BoxCollider>()) {
						children.GetComponent<BoxCollider>().enabled = true;
					}
					if (children.GetComponent<MeshCollider>()) {
						children.GetComponent<MeshCollider>().enabled = true;
					}
					// Each freed piece gets DeactivateOnSleep. So does the parent, and since its
					// Rigidbody is destroyed below, it goes straight to dissolving.
					children.gameObject.AddComponent<DeactivateOnSleep>();
				}
				if (GetComponent<CapsuleCollider>()) {
					// DestroyImmediate removes the colliders within this frame, before the
					// OverlapSphere query below runs.
					DestroyImmediate(GetComponent<CapsuleCollider>());
				}
				if (GetComponent<SphereCollider>()) {
					DestroyImmediate(GetComponent<SphereCollider>());
				}
				if (GetComponent<BoxCollider>()) {
					DestroyImmediate(GetComponent<BoxCollider>());
				}
				if (GetComponent<MeshCollider>()) {
					DestroyImmediate(GetComponent<MeshCollider>());
				}
				
				DestroyImmediate(GetComponent<Rigidbody>());
				
				Debug.Log("position: " + explosionPos + ", power: " + power);
				
				Collider[] colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
				foreach(Collider hit in colliders) {
					if (hit.GetComponent<Rigidbody>()) {
						hit.GetComponent<Rigidbody>().AddExplosionForce(power*3.0f, explosionPos, explosionRadius); ;
					}
				}
				
				destroyed = true;
			}
		}
		
	}

	void OnCollisionEnter(Collision col) {
		if (!destroyed) {
			float v = 0.0f;
			if (col.rigidbody) {
				// Damage example: another body at speed 3 adds 9 × 2 = 18, and this body at speed
				// 2 adds 4 × 10 = 40, so durability drops by 58. Because speeds are squared, fast
				// impacts dominate.
				v = col.rigidbody.velocity.sqrMagnitude * 2f;
			}
			v += GetComponent<Rigidbody>().velocity.sqrMagnitude * 10f;
			durability -= v;
			// Keeps only the first contact point, and each collision overwrites the previous
			// centre and power.
			explosionPos = col.contacts[0].point;
			power = v;
		}
	}
	
	/// <summary>
	/// Uses the children cached at Start and moves them to layer 0, the default layer. The parent's
	/// collider and Rigidbody are removed only when a collider was cached.
	/// </summary>
	public void Explode(Vector3 pos, float force, float radius) {
		if (!destroyed) {
			explosionPos = pos;
			power = force;
			explosionRadius = radius;
			
			foreach(Collider child in childColliders) {
				child.GetComponent<Rigidbody>().isKinematic = false;
				child.enabled = true;
				child.gameObject.layer = 0;
			}
			foreach(Rigidbody child in childRigidBodies) {
				child.isKinematic = false;
			}
			
			if (myCollider) {
				DestroyImmediate(myCollider);
				DestroyImmediate(myRigidBody);
			}
			
			
			Collider[] colliders = Physics.OverlapSphere(explosionPos, explosionRadius);
			foreach(Collider hit in colliders) {
				Rigidbody rb = hit.GetComponent<Rigidbody>();
				
				if (rb != null) {
					rb.AddExplosionForce(power*3.0f, explosionPos, explosionRadius);
				}
			}
			System.Threading.Thread.Sleep(10);
			destroyed = true;
		}
	}
}
