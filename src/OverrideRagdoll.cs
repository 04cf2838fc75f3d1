/*
 * Blends six arm bones, the upper arm, forearm and palm on each side, toward the rotations of
 * matching target bones while bBlend is on. Pressing 1 toggles bBlend. Each target rotation is
 * combined with the inverse of an Euler offset, then slerped with the animated rotation by blend.
 * The blend runs in LateUpdate so it acts on the pose this frame's animation produced.
 */
using UnityEngine;

public class OverrideRagdoll : MonoBehaviour {
    public GameObject rArm;
    public GameObject rArmTarget;
    public GameObject rForearm;
    public GameObject rForearmTarget;
    public GameObject rPalm;
    public GameObject rPalmTarget;

    public GameObject lArm;
    public GameObject lArmTarget;
    public GameObject lForearm;
    public GameObject lForearmTarget;
    public GameObject lPalm;
    public GameObject lPalmTarget;

    /// <summary>
    /// Update rebuilds this offset each frame from the three extra fields, which start at 0, so the
    /// offset actually applied starts as identity.
    /// </summary>
    Quaternion rotOffset = Quaternion.Inverse(Quaternion.Euler(new Vector3(180f, 0f, 90f)));
    [Range(0.0f, 1.0f)]
    public float blend;
    public bool bBlend;
    // Use this for initialization
    void Start () {

        
    }

    float xExtra4 = 0f;
    float yExtra4 = 0f;
    float zExtra4 = 0f;

	// Update is called once per frame
	void Update () {
        // Rebuilt every frame, so changes to the extra fields take effect on the next frame.
        rotOffset = Quaternion.Inverse(Quaternion.Euler(new Vector3(xExtra4, yExtra4, zExtra4)));

        if (Input.GetKeyDown(KeyCode.Alpha1)){
            bBlend = !bBlend;
        }
    }

    void RotateBone (Transform animBone, float blend, Transform ragdollBone) {
        var newRragdoll = ragdollBone.rotation * rotOffset;
        // blend 0 keeps the animated rotation and 1 copies the adjusted target rotation; 0.5 lands
        // halfway along the arc.
        animBone.rotation = Quaternion.Slerp(animBone.rotation, newRragdoll, blend);
    }

    void LateUpdate() {
        if(bBlend) {            
            // All six bone and target fields must be assigned while blending.
            RotateBone(rArm.transform, blend, rArmTarget.transform);
            RotateBone(rForearm.transform, blend, rForearmTarget.transform);
            RotateBone(rPalm.transform, blend, rPalmTarget.transform);

            RotateBone(lArm.transform, blend, lArmTarget.transform);
            RotateBone(lForearm.transform, blend, lForearmTarget.transform);
            RotateBone(lPalm.transform, blend, lPalmTarget.transform);
        }
    }
}
