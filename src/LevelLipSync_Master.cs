/*
 * Test harness driven by number keys. Key 0 parents the main camera to the mom rig's
 * MomRigCameraParent child. Key 1 cross-fades the first clip and plays the first sound. Key 2
 * moves the mom to pathStartBed, attaches the camera the same way as key 0, then plays the second
 * clip and sound.
 */
using UnityEngine;

public class LevelLipSync_Master: MonoBehaviour {


    public GameObject mom;
    public AnimationClip animClip1;
    public AudioSource sound1;
    public AnimationClip animClip2;
    public AudioSource sound2;
    public GameObject pathStartBed;


    void Start( ) {

    }

    void Update( ) {

    }

    void OnGUI( ) {
        if (Input.GetKeyDown(KeyCode.Alpha0)) {
            MoveCameraToParent();
        }
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            Debug.Log("LOL");
            Anim1();
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            Debug.Log("LOL");
            Anim2();
        }
    }

    private void MoveCameraToParent( ) {
        // Transform.Find looks for the named child by name or path below the mom object; if it is
        // missing, reading .gameObject throws.
        GameObject cameraPRef = mom.transform.Find("MomRigCameraParent").gameObject;
        AssetManager.MainCamera.transform.parent = cameraPRef.transform;
        // A zero local position puts the camera exactly on the rig point. The fixed local angles
        // are relative to that parent, so the view follows the rig as it animates.
        AssetManager.MainCamera.transform.localPosition = Vector3.zero;
        AssetManager.MainCamera.transform.localEulerAngles = new Vector3(90, 275, 0);
    }

    private void Anim1( ) {
        // CrossFade looks the clip up by name, so the clip must already be on the mom's Animation
        // component; the blend takes 0.1 seconds.
        mom.GetComponent<Animation>().CrossFade(animClip1.name, 0.1f);
        sound1.Play();
    }

    private void Anim2( ) {

        mom.transform.position = pathStartBed.transform.position;

        GameObject cameraPRef = mom.transform.Find("MomRigCameraParent").gameObject;
        AssetManager.MainCamera.transform.parent = cameraPRef.transform;
        AssetManager.MainCamera.transform.localPosition = Vector3.zero;
        AssetManager.MainCamera.transform.localEulerAngles = new Vector3(90, 275, 0);

        mom.GetComponent<Animation>().CrossFade(animClip2.name, 0.1f);
        sound2.Play();
    }


}
