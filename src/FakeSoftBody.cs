/*
 * Builds a grid soft body from existing children. Each of the xCount by yCount children, in row
 * order, gets a sphere or box collider and a Rigidbody. Each is then tied to its up to four grid
 * neighbours with ConfigurableJoints. Every joint has a short spring-backed linear limit plus a
 * position drive on all three axes, so neighbours stay near their starting spacing while the grid
 * can flex. The bodies' objects are exposed through generatedObjects.
 */
using UnityEngine;
using System.Collections.Generic;

public class FakeSoftBody : MonoBehaviour {
	[HideInInspector]
	public GameObject[] generatedObjects;
	[SerializeField] int xCount = 5;
	[SerializeField] int yCount = 5;
	[SerializeField] float linearLimitSpring = 250;
	[SerializeField] float positionSpring = 250;
	[SerializeField] float objectScale = 1;
	[SerializeField] float massPerObject = 1;
	public enum ColliderType { Sphere, Box }
	[SerializeField] ColliderType colliderType;
	[SerializeField] float linearLimitDamper;

	List<List<Rigidbody>> rigidBodies;

	void Awake () {
		rigidBodies = new List<List<Rigidbody>>(xCount);
		generatedObjects = new GameObject[xCount * yCount];

		var ind = 0;
		for (var i = 0; i < xCount; i++){
			rigidBodies.Add(new List<Rigidbody>(yCount));
			rigidBodies[i].Capacity = yCount;
			for (var j = 0; j < yCount; j++){
				// Child index is i * yCount + j, so the hierarchy needs at least xCount * yCount
				// children in that order; with yCount 5, cell (2,3) reads child 13.
				GameObject go = transform.GetChild(i * yCount + j).gameObject;
				if (colliderType == ColliderType.Sphere) {
					SphereCollider sc = go.AddComponent<SphereCollider>();
					sc.radius = objectScale;
				} else {
					// A box twice objectScale wide matches the sphere's diameter.
					float size = objectScale * 2;
					Vector3 vecsize = new Vector3(size, size, size);
					BoxCollider bc = go.AddComponent<BoxCollider>();
					bc.size = vecsize;
				}
				var rb = go.AddComponent<Rigidbody>();
				rb.mass = massPerObject;
				rigidBodies[i].Add(rb);
				generatedObjects[ind++] = rb.gameObject;
			}
		}
		for (var i = 0; i < xCount; i++)
			for (var j = 0; j < yCount; j++){
				var mainRb = rigidBodies[i][j];
				var go = mainRb.gameObject;

				// Every neighbouring pair is joined twice, once from each side, because both
				// bodies add a joint to the other.
				var neighbours = GetNeighbours(i, j);

				for (int k = 0; k < neighbours.Count; k++){
					var joint = go.AddComponent<ConfigurableJoint>();
					joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Limited; 
					var lLimit = joint.linearLimit;
					var lLimitSpring = joint.linearLimitSpring;
					lLimitSpring.spring = linearLimitSpring;
					lLimitSpring.damper = linearLimitDamper;
					joint.linearLimitSpring = lLimitSpring;
					// Example: objectScale 1 allows 0.1 units of travel before the limit spring
					// engages.
					lLimit.limit = 0.1f * objectScale;
					joint.linearLimit = lLimit;
					var drive = joint.xDrive;
					drive.mode = JointDriveMode.Position;
					drive.positionSpring = positionSpring;
					joint.xDrive = joint.yDrive = joint.zDrive = drive;

					joint.connectedBody = neighbours[k];
				}
			}
	}

	List<Rigidbody> GetNeighbours(int i, int j){
		var output = new List<Rigidbody>(4);
		
		// An out-of-range index makes List throw ArgumentOutOfRangeException, and catching it
		// skips missing neighbours at the edges. Corner cells get two neighbours and edge cells
		// get three.
		try { output.Add(rigidBodies[i+1][j]); } catch (System.ArgumentOutOfRangeException) { }
		try { output.Add(rigidBodies[i-1][j]); } catch (System.ArgumentOutOfRangeException) { }
		try { output.Add(rigidBodies[i][j+1]); } catch (System.ArgumentOutOfRangeException) { }
		try { output.Add(rigidBodies[i][j-1]); } catch (System.ArgumentOutOfRangeException) { }

		return output;
	}
}
