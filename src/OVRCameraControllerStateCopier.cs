/*
 * Turns a serialized directional light on just before the camera on this object renders and off
 * right after, so that light only shows in this camera's view; inspector references are checked on
 * enable.
 */
using UnityEngine;

public class OVRCameraControllerStateCopier : MonoBehaviour
{
    [SerializeField]
    [DoNotVerify]
    private Light inventoryDirectionalLight;

	public OVRCameraControllerStateCopier ()
	{
	}

	void OnEnable()
	{
        ReferenceVerifier.VerifyAllReferences<OVRCameraControllerStateCopier>(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}

    void Update()
    {
    }
    
    void OnPreRender() {
        if (inventoryDirectionalLight != null) inventoryDirectionalLight.enabled = true;
    }
    
    void OnPostRender() {
        if (inventoryDirectionalLight != null) inventoryDirectionalLight.enabled = false;
    }
}
