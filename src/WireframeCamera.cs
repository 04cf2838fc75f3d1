/*
 * F10 toggles wireframe rendering for this camera: GL.wireframe goes on just before it renders and
 * off after, and the Fog component is disabled while wireframe is on.
 */
using UnityEngine;

public class WireframeCamera : MonoBehaviour {

	bool useWireframe;

	// Use this for initialization
	void Start () {
        // Start disables this component, so the key check and the render hooks run only after
        // something re-enables it.
        enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown(KeyCode.F10) )
        {
            useWireframe = !useWireframe;
            GetComponent<Fog>().enabled = !useWireframe;
            
        }
	}

    private void OnPreRender()
    {
        if( useWireframe == true )
        {
            GL.wireframe = true;
        }
    }

    private void OnPostRender()
    {
        if( useWireframe == true )
        {
            GL.wireframe = false;
        }
    }
}
