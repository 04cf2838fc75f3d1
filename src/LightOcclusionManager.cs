using UnityEngine;

/// <summary>
/// Runs once at scene start, so only lights that exist then get an occluder; point lights get a
/// mesh, spot lights a box, other types none.
/// </summary>
public class LightOcclusionManager : MonoBehaviour {
	
	public GameObject LightOcclusionMeshPrefab;
	public GameObject LightOcclusionBoxPrefab;

	void Start () {
		int lightsAdded = 0;
		Light[] allLights = FindObjectsOfType<Light>();

		foreach (var l in allLights) {
			if(l.type == LightType.Point) {
				// add mesh based occluder for non level objects
				GameObject occlusionMesh = Instantiate(LightOcclusionMeshPrefab) as GameObject;
				occlusionMesh.name = "Light occluder mesh";
				// Scale is the light's diameter, e.g. range 5 gives a 10x10x10 mesh, assuming the
				// prefab mesh is one unit across.
				occlusionMesh.transform.localScale = new Vector3(l.range * 2, l.range * 2, l.range * 2);
				// Parented so the occluder follows the light; the zero local position below
				// centres it on the light.
				occlusionMesh.transform.parent = l.transform;

				occlusionMesh.transform.localPosition = Vector3.zero;
				occlusionMesh.GetComponent<LightOcclusion>().Target = l;

				lightsAdded++;
			} else if(l.type == LightType.Spot) {

				GameObject occlusionBox = Instantiate(LightOcclusionBoxPrefab) as GameObject;
				PositionBox(occlusionBox, l);
				occlusionBox.GetComponent<LightOcclusion>().Target = l;

				lightsAdded++;
			} 
		}
		Debug.Log("Added " + lightsAdded + " Light occluders to lights");
			
	}

	/// <summary>
	/// Box depth equals range and width is range * sin(spotAngle), e.g. range 10 and angle 30 give
	/// 5 x 5 x 10.
	/// </summary>
	void PositionBox(GameObject box, Light l) {
		Vector3 lightPos = l.transform.position;
		Vector3 boxPos = lightPos;
		float boxLength = l.range; // use the range of the light to determine the length of box
		float angle = l.spotAngle; // use the spot angle to determine the width of the box

		// the width of the box is determined by the range of the light and the angle

		float angleSine =  Mathf.Sin( angle * Mathf.PI / 180);
		float boxWidth = boxLength * angleSine;
		// set scale
		box.transform.localScale = new Vector3(boxWidth, boxWidth, boxLength);

		// parent
		box.transform.parent = l.transform;
		// Identity local rotation lines the box's z axis up with the light's forward axis.
		box.transform.localRotation = Quaternion.identity;
		box.transform.position = boxPos;
	}
}
