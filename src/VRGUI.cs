using UnityEngine;

/// <summary>
/// Draws a subclass's IMGUI, through OnVRGUI, onto a render plane in front of the VR camera.
/// Subclasses hide OnEnable and OnGUI with their own methods and call the base versions
/// explicitly, so those do their setup themselves. The plane exists in every rig, because the
/// subclasses rebuild it through guiRenderPlane when the UI scale changes.
/// </summary>
public abstract class VRGUI : MonoBehaviour
{
	public GameObject guiRenderPlane;
	public float guiSize = 1f;
	/// <summary>
	/// Where the plane sits in VR, relative to the camera parent's yaw.
	/// </summary>
	public Vector3 guiPosition = new Vector3(0f, 0f, 1f);

	protected virtual void OnEnable()
	{
		if (guiRenderPlane == null)
		{
			Initialize(null);
		}
		else
		{
			guiRenderPlane.SetActive(true);
		}
	}

	protected virtual void OnDisable()
	{
		if (guiRenderPlane != null)
		{
			guiRenderPlane.SetActive(false);
		}
	}

	protected void OnGUI()
	{
		OnVRGUI();
	}

	public abstract void OnVRGUI();

	/// <summary>
	/// Builds, or rebuilds, the render plane at guiSize under parent; null means this object.
	/// </summary>
	public void Initialize(Transform parent)
	{
		if (parent == null)
		{
			parent = transform;
		}

		if (guiRenderPlane != null)
		{
			Destroy(guiRenderPlane);
		}

		guiRenderPlane = new GameObject("VRGUICurvedSurface");
		Transform plane = guiRenderPlane.transform;
		plane.parent = parent;
		plane.localPosition = Vector3.zero;
		plane.localRotation = Quaternion.identity;
		plane.localScale = Vector3.one * guiSize;

		CameraRigReferences rigs = CameraRigReferences.Instance;
		if (rigs != null && rigs.State != CameraRigReferences.RigState.NONE)
		{
			VR.MoveToOptimalVRGUIPosition(this);
		}
	}
}
