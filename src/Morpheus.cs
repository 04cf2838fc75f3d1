/*
 * Serves head-tracking pose, field-of-view tangents, interpupillary distance and per-eye
 * distortion materials to any script through static calls, backed by one Morpheus component in the
 * scene. Every public static call first goes through _GetInstance, which finds and caches that
 * component, disables any extra copies and runs _initializeMorpheus once. Initialization copies
 * the field-of-view tangents from PrxHmdGetFieldOfView into the instance fields and marks the
 * static _initializationState as done, so later calls skip it. The Prx functions return fixed
 * values: a zero status, an identity pose, unit distortion scale with zero offset, and fixed
 * angles. When no component exists, each call returns neutral values and, where it returns a bool,
 * false.
 */
using System;
using UnityEngine;

public partial class Morpheus : MonoBehaviour
{
    //------------------------------------------------------------------------------------------

    public enum eInitializationState
    {
        NONE = 0,
        STARTUP_COMPLETE,
        DELAY_TWO_SECONDS,
        POST_STARTUP_COMPLETE,
        GET_DISTORTION_MAP_COMPLETE,
        CREATE_DISTORTION_MATERIALS_COMPLETE,
        CAMERA_INITIALIZATION_COMPLETE,
        INITIALIZATION_DONE
    };
    /// <summary>
    /// Static, so the state is shared by every Morpheus component. _initializeMorpheus compares
    /// only against INITIALIZATION_DONE, and once that value is set the field-of-view read never
    /// runs again.
    /// </summary>
    public static eInitializationState _initializationState = eInitializationState.NONE;

    //------------------------------------------------------------------------------------------
    // Settings

    public int forwardPredictionUS = 40000;

    /// <summary>
    /// Multiplies the IPD in _GetIpd. For example, 100 for centimetre world units turns 0.063 into
    /// 6.3.
    /// </summary>
    public float scaleFromMeters = 1.0f; 
    /// <summary>
    /// The default 0.063 m matches the value the static GetIpd falls back to when no component
    /// exists.
    /// </summary>
    public float interpupillaryDistanceInMeters = 0.063f; 

    //------------------------------------------------------------------------------------------
    // Tracker Updating

    protected float _fovTanIn; 
    /// <summary>
    /// The four tangents are filled together by PrxHmdGetFieldOfView during _initializeMorpheus and
    /// read back by GetFovTangents.
    /// </summary>
    protected float _fovTanOut; 
    protected float _fovTanBottom;
    protected float _fovTanTop;
    
    protected float _cameraFov;
    protected float _cameraAspect;

    protected Vector3 _trackerTranslation;
    protected Quaternion _trackerRotation;

    protected int _lastTrackerUpdate = -1;
    
    /// <summary>
    /// Null until _GetInstance finds a component, then reused by every static call.
    /// </summary>
    protected static Morpheus s_instance = null;

    //------------------------------------------------------------------------------------------
    //  Public API

    //  Can be called from any MonoBehavior's Start() method 
    //      
    public static bool UpdateTracker(out Vector3 translation, out Quaternion rotation)
    {
        // The first lookup also runs initialization, so the instance returned here already has its
        // field of view.
        Morpheus instance = _GetInstance();

        if (instance != null)
        {
            return instance._UpdateTracker(out translation, out rotation);
        }

        // With no component, callers get the identity pose and false.
        translation = Vector3.zero;
        rotation = Quaternion.identity;
        return false;
    }

    //  Can be called from any MonoBehavior's Start() method to get the initial camera FOV 
    //      
    public static bool GetFovTangents(out float fovTanOutside, out float fovTanInside, out float fovTanBottom, out float fovTanTop)
    {
        Morpheus instance = _GetInstance();
        
        // _initializeMorpheus returns true on every path shown, so in practice the branch depends
        // only on whether a component was found.
        if (instance != null && instance._initializeMorpheus())
        {
            fovTanOutside = instance._fovTanOut;
            fovTanInside = instance._fovTanIn;
            fovTanBottom = instance._fovTanBottom;
            fovTanTop = instance._fovTanTop;
            return true;
        }
        else
        {
            // The fallback is tan(45°) = 1 for all four sides, a symmetric 90° view on each axis.
            fovTanOutside = Mathf.Tan(45.0f * Mathf.Deg2Rad);
            fovTanInside = fovTanOutside;
            fovTanBottom = fovTanOutside;
            fovTanTop = fovTanOutside;
            return false;
        }
    }

    //  Can be called from any MonoBehavior's Start() method 
    //      
    public static float GetIpd()
    {
        Morpheus instance = _GetInstance();

        if (instance != null)
        {
            return instance._GetIpd();
        }

        // This is 0.063 m, the same as the field default, but scaleFromMeters is not applied.
        return 63.0f * 0.001f;
    }

    public enum eSide
    {
        Left = 0,
        Right = 1
    };
    
    //  Can be called from any MonoBehavior's Start() method 
    //      
    public static bool GetDistortionMaterials(out Material distortionMaterialLeft, out Material distortionMaterialRight)
    {
        Morpheus instance = _GetInstance();

        if (instance != null)
        {
            return instance._GetDistortionMaterials(out distortionMaterialLeft, out distortionMaterialRight);
        }

        distortionMaterialLeft = null;
        distortionMaterialRight = null;
        return false;
    }
    
    //------------------------------------------------------------------------------------------
    // Private methods

    protected static Morpheus _GetInstance()
    {
        // Unity's overloaded null check also treats a destroyed component as null, so the scene is
        // searched again after the cached component is destroyed.
        if (s_instance == null)
        {
            Morpheus[] instances = FindObjectsOfType(typeof(Morpheus)) as Morpheus[];

            // Callers receive null and fall back to their default values.
            if (instances.Length == 0)
            {
                Debug.LogError(@"Please create one gameobject and add the Morpheus component to it.");
                return null;
            }

            // Whichever component comes first in the returned array is kept. Each later one gets
            // enabled = false but still exists.
            if (instances.Length > 1)
            {
                Debug.LogError(@"You have too many components with the Morpheus gameobject.  Please create just one." + "\n");

                // Disable duplicate Morpheus instances.  Only one can exist!
                for (int i = 1; i < instances.Length; i++)
                {
                    Debug.Log("Disabling extra Morpheus gameobject called : " + instances[i].name + "\n");
                    instances[i].enabled = false;
                }
            }

            s_instance = instances[0];
            // Initialization runs eagerly, so GetFovTangents never sees uninitialized tangents.
            s_instance._initializeMorpheus();
        }

        return s_instance;
    }

    //------------------------------------------------------------------------------------------
    // Stub functions

    //  This function should load the modules required to use Morpheus. 
    protected static int PrxHmdLoadModules()
    {
        return 0;
    }

    //  This function should start up Morpheus. 
    protected static int PrxHmdStartup()
    {
        return 0;
    }

    //  This function runs after Morpheus has been started up and after at least two seconds 
    //  have elapsed from when PrxHmdLoadModules() was called. 
    protected static int PrxHmdPostStartup()
    {
        return 0;
    }

    protected static ulong PrxHmdGetCameraFrameCallback()
    {
        return 0;
    }

    protected static int PrxUpdateHmdMatrix(long orientation_usec)
    {
        return 0;
    }

    /// <summary>
    /// A scale of 1 with an offset of 0 on both eyes gives an identity mapping.
    /// </summary>
    protected static int PrxHmdGetDistortionMapParameters(out float leftScaleX, out float leftScaleY, out float leftOffsetX, out float leftOffsetY,
                                            out float rightScaleX, out float rightScaleY, out float rightOffsetX, out float rightOffsetY)
    {
        leftScaleX = leftScaleY = rightScaleX = rightScaleY = 1.0f;
        leftOffsetX = leftOffsetY = rightOffsetX = rightOffsetY = 0.0f;

        return 0;
    }

    /// <summary>
    /// These give roughly tan 46.4° ≈ 1.050 (out), 52.6° ≈ 1.308 (in), 55° ≈ 1.428 (bottom) and 45°
    /// = 1 (top). That is an asymmetric view of 99° horizontally and 100° vertically per eye.
    /// </summary>
    protected static int PrxHmdGetFieldOfView(out float tanOut, out float tanIn, out float tanBottom, out float tanTop)
    {
        double d2r = Math.PI / 180.0;
        
        tanOut      = (float) Math.Tan(46.4 * d2r);
        tanIn       = (float) Math.Tan(52.6 * d2r);
        tanBottom   = (float) Math.Tan(55.0 * d2r);
        tanTop      = (float) Math.Tan(45.0 * d2r);

        return 0;
    }

    protected static int PrxHmdTrackerCalibrateReset()
    {
        return 0;
    }

    /// <summary>
    /// (0,0,0,1) is the identity quaternion.
    /// </summary>
    protected static int PrxHmdGetTrackerQuat(out float x, out float y, out float z, out float w)
    {
        x = 0.0f;
        y = 0.0f;
        z = 0.0f;
        w = 1.0f;

        return 0;
    }

    protected static int PrxHmdGetTrackerPos(out float x, out float y, out float z)
    {
        x = 0.0f;
        y = 0.0f;
        z = 0.0f;

        return 0;
    }

    //------------------------------------------------------------------------------------------

    private const KeyCode KeyL1 = KeyCode.JoystickButton14;
    private const KeyCode KeyR1 = KeyCode.JoystickButton15;

    //------------------------------------------------------------------------------------------
    // Private implementation

    // Without a headset there is no tracker: the pose is the identity.
    private bool _UpdateTracker(out Vector3 translation, out Quaternion rotation)
    {
        // The static UpdateTracker passes this result through unchanged, so callers always get an
        // identity pose and false.
        translation = Vector3.zero;
        rotation = Quaternion.identity;
        return false;
    }

    private bool _initializeMorpheus()
    {
        // _GetInstance, GetFovTangents and _GetDistortionMaterials all call this method, and the
        // guard keeps it from re-reading the field of view each time.
        if (_initializationState != eInitializationState.INITIALIZATION_DONE)
        {
            Debug.Log("Initializing Morpheus" + "\n");
            
            // The out arguments write straight into the instance fields.
            PrxHmdGetFieldOfView(out _fovTanOut, out _fovTanIn, out _fovTanBottom, out _fovTanTop);
            _initializationState = eInitializationState.INITIALIZATION_DONE;
            Debug.Log("Morpheus initialized" + "\n");   
        }

        return true;
    }

    /// <summary>
    /// These are handed to the per-eye cameras in CreateDistortionShaderCamera and returned as-is
    /// by _GetDistortionMaterials.
    /// </summary>
    protected Material _distortionMaterialLeft;
    protected Material _distortionMaterialRight;

    /// <summary>
    /// Builds a child camera for one eye that draws no scene objects and hosts a
    /// MorpheusDistortionPass for that eye.
    /// </summary>
    private void CreateDistortionShaderCamera(eSide side)
    {
        GameObject cameraGO = new GameObject("distortion_camera_" + (side == eSide.Left ? "left" : "right"));
        Camera camera = cameraGO.AddComponent<Camera>();
        MorpheusDistortionPass distortionPass = cameraGO.AddComponent<MorpheusDistortionPass>();

        cameraGO.transform.parent = this.gameObject.transform;
        // A culling mask of 0 renders no layers, so the camera exists only for its distortion
        // pass.
        camera.cullingMask = 0;
        // The maximum depth makes this camera render after every other camera.
        camera.depth = Single.MaxValue;
        // Clearing only depth keeps the colour already rendered by the scene cameras for the pass
        // to work on.
        camera.clearFlags = CameraClearFlags.Depth;
        camera.useOcclusionCulling = false;
        distortionPass.side = side;

        if (side == eSide.Left)
        {
            // The left eye gets the left half of the screen in normalized viewport coordinates,
            // and the right eye gets the right half.
            camera.rect = new Rect(0, 0, 0.5f, 1);
            distortionPass.SetDistortionMaterial(_distortionMaterialLeft);
        }
        else
        {
            camera.rect = new Rect(0.5f, 0, 0.5f, 1);
            distortionPass.SetDistortionMaterial(_distortionMaterialRight);
        }
    }

    protected bool _GetDistortionMaterials(out Material distortionMaterialLeft, out Material distortionMaterialRight)
    {
        if (!_initializeMorpheus())
        {
            distortionMaterialLeft = null;
            distortionMaterialRight = null;
            return false;
        }
        
        distortionMaterialLeft = _distortionMaterialLeft;
        distortionMaterialRight = _distortionMaterialRight;

        return true;
    }

    protected float _GetIpd()
    {
        // For example, 0.063 × 1.0 gives 0.063 scene units.
        return (interpupillaryDistanceInMeters * scaleFromMeters);
    }
}
