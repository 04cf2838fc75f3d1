/*
 * Each frame derives a far clip distance from the main camera's Fog component and applies it to
 * every camera from AssetManager.AllCameras, capped at maxFarClip. The camera list and fog are
 * re-fetched on enable and on rig changes.
 */
using UnityEngine;

public class FogFarClipSetter : MonoBehaviour
{
    private Fog fog;
    
    [SerializeField]
    private float maxFarClip = 116.0f;
    private static readonly float exp = Mathf.Log(526.31578947368421052631578947368f);//1/0.0019f
    private static readonly float exp2 = Mathf.Sqrt(Mathf.Log(526.31578947368421052631578947368f));//Mathf.Sqrt(1/0.0019f)
    private Camera[] cameras;
		
    void  OnEnable ()
    {
        cameras = AssetManager.AllCameras;
        fog = AssetManager.MainCamera.GetComponent<Fog>();
    }
	
    void Awake()
    {
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }
	
    void RigChanged(CameraRigReferences.RigState state)
    {
        cameras = AssetManager.AllCameras;
        fog = AssetManager.MainCamera.GetComponent<Fog>();
    }

    void Update ()
    {
        float farclippingPlane = maxFarClip;
        if(fog.fogMode == Fog.FogMode.Linear)
        {
            farclippingPlane = fog.fogEnd;
        }
        else if(fog.fogMode == Fog.FogMode.Exponential && fog.fogDensity != 0f)
        {
            // exp is about 6.27 as a natural log, so density 0.1 gives 62.7; exp2 is about 2.50,
            // giving 25 at the same density. Zero density or any other mode keeps maxFarClip.
            farclippingPlane = exp / fog.fogDensity;
        }
        else if(fog.fogMode == Fog.FogMode.ExponentialSquared && fog.fogDensity != 0f)
        {
            farclippingPlane = exp2 / fog.fogDensity;
        }

        farclippingPlane = Mathf.Clamp(farclippingPlane, 0.0f, maxFarClip);
			
        foreach(Camera camera in cameras)
            camera.farClipPlane = farclippingPlane;
    }
}
