/*
 * Drives a stereo camera pair from this parent camera. Start links the two preassigned eye objects
 * as peers, gives each a distortion pass with its side's material, and reads the eye separation
 * and field-of-view tangents from Morpheus. In LateUpdate, while the parent camera is enabled, the
 * eyes are parented either directly or under a tracker object, offset by half the separation on
 * each side, and given an off-centre projection each. The parent camera is then disabled so only
 * the eyes render. OnGUI draws a small readout of camera and headset values.
 */
using UnityEngine;
using UnityEngine.VR;
 
public class MorpheusCamera : MonoBehaviour {
    private Camera m_cameraLeft, m_cameraRight;
    public bool includeHeadTracking = true;
    public GameObject m_cameraLeftObject;
    public GameObject m_cameraRightObject;
    private GameObject m_trackerObject;
 
    private float m_fovTanTop; 
    private float m_fovTanBottom; 
    private float m_fovTanIn; 
    private float m_fovTanOut; 
    private float m_interpupilaryDistance;
 
	void CloneCameraSettings(Camera source, Camera target)
	{
		target.clearFlags = source.clearFlags;
		target.backgroundColor = source.backgroundColor;
		target.cullingMask = source.cullingMask;
		target.projectionMatrix = source.projectionMatrix;
		target.fieldOfView = source.fieldOfView;
		target.nearClipPlane = source.nearClipPlane;
		target.farClipPlane = source.farClipPlane;
		target.rect = source.rect;
		target.depth = source.depth + 1;
		target.renderingPath = source.renderingPath;
		target.targetTexture = source.targetTexture;
		target.useOcclusionCulling = source.useOcclusionCulling;
		target.hdr = source.hdr;
	}
 
	GameObject CreateClonedCamera(string nameSuffix)
	{
		var cameraObject = new GameObject("morpheus_" + name + nameSuffix);
		cameraObject.AddComponent<Camera>();
		cameraObject.transform.parent = this.gameObject.transform;
		return cameraObject;
	}
 
	void Start()
	{

        m_interpupilaryDistance = Morpheus.GetIpd ();

		var leftStereo = m_cameraLeftObject.AddComponent<MorpheusStereoCamera> ();
		var rightStereo = m_cameraRightObject.AddComponent<MorpheusStereoCamera> ();
		// Each eye's stereo component points at the other so the pair can tell when both have
		// rendered.
		leftStereo.peer = rightStereo;
		rightStereo.peer = leftStereo;
		leftStereo.parentCamera = GetComponent<Camera> ();
		rightStereo.parentCamera = GetComponent<Camera> ();

		var leftDistortionPass = m_cameraLeftObject.AddComponent<MorpheusDistortionPass>();
		var rightDistortionPass = m_cameraRightObject.AddComponent<MorpheusDistortionPass>();

		Material leftDistortionMaterial, rightDistortionMaterial;
		Morpheus.GetDistortionMaterials (out leftDistortionMaterial, out rightDistortionMaterial);
		leftDistortionPass.side = Morpheus.eSide.Left;
		leftDistortionPass.SetDistortionMaterial (leftDistortionMaterial);
		rightDistortionPass.side = Morpheus.eSide.Right;
		rightDistortionPass.SetDistortionMaterial (rightDistortionMaterial);

		m_cameraLeft = m_cameraLeftObject.GetComponent<Camera> ();
		m_cameraRight = m_cameraRightObject.GetComponent<Camera> ();
            
		// Tangents are stored per frustum edge; BuildProjectionMatrix scales them by the near
		// plane distance.
		Morpheus.GetFovTangents (out m_fovTanOut, out m_fovTanIn, out m_fovTanBottom, out m_fovTanTop);
	}
 
	/// <summary>
	/// Builds one eye's asymmetric frustum and returns the matching aspect and vertical field of
	/// view through the out parameters.
	/// </summary>
	Matrix4x4 BuildProjectionMatrix(Morpheus.eSide side, out float cameraAspect, out float cameraFov)
	{
		float near = GetComponent<Camera>().nearClipPlane;
		float far = GetComponent<Camera>().farClipPlane;
 
		// Tangents times the near distance give edge offsets on the near plane; tangents of 1 with
		// near 0.3 put each edge 0.3 from centre.
		float top    = m_fovTanTop * near;
		float bottom = m_fovTanBottom * near;
		float inner  = m_fovTanIn * near;
		float outer  = m_fovTanOut * near;
 
		float width = inner + outer;
		float height = top + bottom;
			
		// With all tangents 1, width 0.6 over height 0.6 gives aspect 1.
		cameraAspect = width / height;
		// Tangents of 1 for top and bottom give atan(1) - atan(-1) = 90 degrees.
		cameraFov = (Mathf.Atan(top / near) - Mathf.Atan(-bottom / near)) * Mathf.Rad2Deg;
 
		// Inner and outer swap sides between eyes, so the left frustum mirrors the right.
		if (side == Morpheus.eSide.Left) {
			return Frustum(-outer, inner,-bottom, top, near, far);
		}
 
		return Frustum(-inner, outer, -bottom, top, near, far);
	}
 
	/// <summary>
	/// OpenGL-style perspective frustum in the same layout as glFrustum: it maps the near-plane
	/// bounds to clip space, with depth running from n to f along negative z.
	/// </summary>
	static Matrix4x4 Frustum(float l, float r, float b, float t, float n, float f)
	{
		Matrix4x4 m = Matrix4x4.zero;
		m[0,0] =  2.0f * n / (r - l);
		m[0,1] =  0.0f;
		// Off-centre term, nonzero when l and r differ in size; l -0.2 and r 0.4 give 0.2 / 0.6 =
		// 0.333.
		m[0,2] =  (r + l) / (r - l);
		m[0,3] =  0.0f;
		m[1,0] =  0.0f;
		m[1,1] =  2.0f * n / (t - b);
		m[1,2] =  (t + b) / (t - b);
		m[1,3] =  0.0f;
		m[2,0] =  0.0f;
		m[2,1] =  0.0f;
		m[2,2] =  - (f + n) / (f - n);
		m[2,3] =  - 2.0f * f * n  / (f - n);
		m[3,0] =  0.0f;
		m[3,1] =  0.0f;
		m[3,2] =  - 1.0f;
		m[3,3] =  0.0f;
		return m;
	}
        
	void LateUpdate()
	{
		var parentCamera = GetComponent<Camera>();
		
		bool originalCameraEnabled = parentCamera.enabled;
		// The block ends by disabling the parent camera, so it runs again only when something
		// re-enables that camera.
		if (originalCameraEnabled)
		{
		    // Without head tracking, the eyes hang directly under this object and any tracker
		    // object is destroyed. With it, they go under a tracker that is created when needed.
		    if(!includeHeadTracking){
		    	m_cameraLeftObject.transform.parent = this.gameObject.transform;
		    	m_cameraRightObject.transform.parent = this.gameObject.transform;
                if(m_trackerObject != null){
		    		m_trackerObject.transform.parent = null;
		    		Destroy(m_trackerObject);
		    		m_trackerObject = null;
                }
		    }else{
                if(m_trackerObject == null){
		    	    m_trackerObject = new GameObject("morpheus_" + name + "_tracker");
		    	    m_trackerObject.transform.parent = this.gameObject.transform;
		    	    m_trackerObject.AddComponent<MorpheusTracker>();
                }
		    	m_cameraLeftObject.transform.parent = m_trackerObject.transform;
		    	m_cameraRightObject.transform.parent = m_trackerObject.transform;
		    }
		    // A separation of 0.064 puts the eyes at -0.032 and 0.032 on local x, both with
		    // identity rotation.
		    m_cameraLeftObject.transform.localPosition = new Vector3(-m_interpupilaryDistance / 2.0f, 0.0f, 0.0f);
		    m_cameraRightObject.transform.localPosition = new Vector3(m_interpupilaryDistance / 2.0f, 0.0f, 0.0f);
		    m_cameraLeftObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
		    m_cameraRightObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);

		    m_cameraLeft.enabled = originalCameraEnabled;
		    m_cameraRight.enabled = originalCameraEnabled;
		    // The parent camera is turned off after handing its enabled state to the eyes, so the
		    // scene is not also drawn through it.
		    parentCamera.enabled = false;

		    m_cameraLeft.clearFlags = CameraClearFlags.SolidColor;
		    m_cameraRight.clearFlags = CameraClearFlags.SolidColor;

		    m_cameraLeft.targetTexture = null;
		    m_cameraRight.targetTexture = null;

		    float leftCameraAspect, leftCameraVerticalFov;
		    float rightCameraAspect, rightCameraVerticalFov;
		    m_cameraLeft.projectionMatrix = BuildProjectionMatrix(Morpheus.eSide.Left, out leftCameraAspect, out leftCameraVerticalFov);
		    m_cameraRight.projectionMatrix = BuildProjectionMatrix(Morpheus.eSide.Right, out rightCameraAspect, out rightCameraVerticalFov);

		    m_cameraLeft.aspect = leftCameraAspect;
		    m_cameraLeft.fieldOfView = leftCameraVerticalFov;
		    m_cameraRight.aspect = rightCameraAspect;
		    m_cameraRight.fieldOfView = rightCameraVerticalFov;
		}
	}

	/// <summary>
	/// The window text is rebuilt on every GUI call; a smoothed frame time of 0.0111 s shows as FPS
	/// 90.1.
	/// </summary>
	void OnGUI(){
		var window = new Rect(200,300,250,200);
		var info = "!!vr\n";
		info += string.Format("FoV: {0:N0}\n", GetComponent<Camera>().fieldOfView);
		info += string.Format("IPD: {0:N1} cm\n", VR.IPD*100.0f);
		info += string.Format("FPS: {0:N1}\n", 1.0f/Time.smoothDeltaTime);
		info += string.Format("Device rot: {0}\n", VR.DeviceOrientation.eulerAngles.ToString("N1"));
		info += string.Format("Device pos: {0}\n", VR.DevicePosition.ToString("N2"));
		GUI.Window(-1, window, (id) => {
			GUILayout.Label(info);
		}, string.Empty);
	}
}
