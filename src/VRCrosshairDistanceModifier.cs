/*
 * Copies this component's crosshair distance and vertical deadzone into the ColoredCrosshair's
 * vrSetup at Start, and again each time the CameraRigReferences on this object reports a rig
 * change.
 */
using UnityEngine;

public class VRCrosshairDistanceModifier : MonoBehaviour
{
    ColoredCrosshair coloredCrosshair;
    public float crosshairDistanceModifier = 42.4f;
    public float verticalDeadzone = 75f;
    
    void Awake()
    {
        // Subscribing in Awake catches changes raised before Start, though those do nothing until
        // coloredCrosshair is found.
        GetComponent<CameraRigReferences>().OnRigChanged += RigChanged;
    }
    
    void Start()
    {
        if (AssetManager.CameraBehaviour != null) coloredCrosshair = AssetManager.CameraBehaviour.GetComponent<ColoredCrosshair>();
        if (coloredCrosshair != null)
        {
            coloredCrosshair.vrSetup.crosshairDistanceModifier = crosshairDistanceModifier;
            coloredCrosshair.vrSetup.verticalDeadzone = verticalDeadzone;
        }
    }
    
    void RigChanged(CameraRigReferences.RigState state)
    {
        if (coloredCrosshair != null)
        {
            coloredCrosshair.vrSetup.crosshairDistanceModifier = crosshairDistanceModifier;
            coloredCrosshair.vrSetup.verticalDeadzone = verticalDeadzone;
        }
    }
    
    void Update ()
    {
	}
}
