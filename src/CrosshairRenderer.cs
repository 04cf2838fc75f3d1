/*
 * Draws the aiming crosshair in one of two ways depending on the camera rig state. With no rig,
 * OnGUI paints the crosshair texture as a square in the screen centre. With a rig, a mesh under
 * crosshairParent is used instead: mouse movement turns the parent within clamped yaw and pitch
 * around the averaged rotation of the two cameras, a ray averaged from the raycaster's two rays
 * sets how deep the mesh sits, and its scale grows with distance so it keeps a steady on-screen
 * size. OnEnable and rig changes both re-cache the same references and shader property IDs.
 */
using UnityEngine;
using Obvaria;

public class CrosshairRenderer : Singleton<CrosshairRenderer>
{
	/// <summary>
	/// Limits in degrees for the mouse-driven crosshair offset; the Y pair bounds pitch and the X
	/// pair bounds yaw, and HorizontalRatio and VerticalRatio report positions within them.
	/// </summary>
	[SerializeField] private float minYRotation = -10f;
	[SerializeField] private float maxYRotation = 10f;
	[SerializeField] private float minXRotation = -10f;
	[SerializeField] private float maxXRotation = 10f;
	[SerializeField] private float crosshairMouseMovementSpeed = 0.5f;

	/// <summary>
	/// Accumulated yaw (x) and pitch (y) offsets in degrees, kept clamped to the limits above.
	/// </summary>
	private float crosshairX, crosshairY;

	private PlayerRaycaster raycaster;
	private Material crosshairMaterial;
	private Transform leftCamera;
	private Transform rightCamera;
	[SerializeField] private Transform crosshair;
    

	public float CrosshairSize { get; set; }

	private Transform crosshairParent;

	/// <summary>
	/// Side in pixels of the OnGUI square before it is multiplied by CrosshairSize.
	/// </summary>
	[SerializeField] private float nonVrSize = 512;

	public Texture CrosshairTexture
	{
		// Reads and writes the material instance taken from the renderer, so OnEnable or
		// RigChanged must have run first.
		get { return crosshairMaterial.GetTexture(mainTexturePropertyID); }
		set { crosshairMaterial.SetTexture(mainTexturePropertyID, value); }
	}

	public float CrosshairAlpha
	{
		get { return crosshairMaterial.GetFloat(alphaPropertyID); }
		set { crosshairMaterial.SetFloat(alphaPropertyID, value); }
	}

	public float HorizontalRatio
	{
		// crosshairX mapped by MathUtils.ConvertRange from the min..max yaw range onto 0..1.
		get { return MathUtils.ConvertRange(minXRotation, maxXRotation, 0, 1, crosshairX); }
	}

	public float VerticalRatio
	{
		get { return MathUtils.ConvertRange(minYRotation, maxYRotation, 0, 1, crosshairY); }
	}

	public static Transform CrosshairTransform
	{
		get { return Singleton<CrosshairRenderer>.Instance.crosshair; }
	}
	
	
	int alphaPropertyID;
	int mainTexturePropertyID;

	void OnEnable()
	{
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
		crosshairMaterial = crosshair.GetComponent<MeshRenderer>().material;
		crosshairParent = crosshair.parent;
		rightCamera = AssetManager.MainCamera.transform;
		leftCamera = AssetManager.SecondaryCamera.transform;

		alphaPropertyID = Shader.PropertyToID("_Alpha");
		mainTexturePropertyID = Shader.PropertyToID("_MainTex");

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
	}


	// dirt but working solution to the problem where DontDestroyOnLoad objects gets nulled references on scene changes
	// should ideally not be done in a singleton, but it works so we use it
	void Awake()
	{
		Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
	}

	void RigChanged(CameraRigReferences.RigState state)
	{
		if (state == CameraRigReferences.RigState.NONE)
			print("vr mode changed to false");
		else
			print("vr mode changed to true");

		// Re-fetches everything OnEnable caches, since the player, cameras and material can change
		// when the rig switches.
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
		crosshairMaterial = crosshair.GetComponent<MeshRenderer>().material;
		crosshairParent = crosshair.parent;
		rightCamera = AssetManager.MainCamera.transform;
		leftCamera = AssetManager.SecondaryCamera.transform;

		alphaPropertyID = Shader.PropertyToID("_Alpha");
		mainTexturePropertyID = Shader.PropertyToID("_MainTex");

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
	}


	void Update()
	{
		// Without a rig the parent is reset to face straight ahead, and the mouse offset is
		// neither applied nor accumulated.
		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.NONE && crosshairParent)
		{
			crosshairParent.localRotation = Quaternion.identity;
			return;
		}


		if (InputHandler.CurrentMouseDelta != Vector2.zero)
		{
			// Each axis adds delta times sensitivity times crosshairMouseMovementSpeed: an x delta
			// of 4 at sensitivity 1 and speed 0.5 adds 2 degrees, and clamping then keeps the
			// total within -10..10 by default.
			float invert = Settings.InvertMouseY ? -1f : 1f;

			crosshairX += InputHandler.CurrentMouseDelta.x * Settings.MouseSensitivityExponential *
			              crosshairMouseMovementSpeed;
			crosshairX = Mathf.Clamp(crosshairX, minXRotation, maxXRotation);

			crosshairY += InputHandler.CurrentMouseDelta.y * Settings.MouseSensitivityExponential *
			              crosshairMouseMovementSpeed * invert;
			crosshairY = Mathf.Clamp(crosshairY, minYRotation, maxYRotation);

			// Pitch is negated because a positive x Euler angle tilts down in Unity, so upward
			// mouse movement raises the crosshair; the offset is applied on top of the rotation
			// halfway between the two cameras.
			Quaternion crosshairLocalRotation = Quaternion.Euler(-crosshairY, crosshairX, 0);

			Quaternion globalRotation = Quaternion.Slerp(leftCamera.rotation, rightCamera.rotation, 0.5f);

			crosshairParent.rotation = globalRotation * crosshairLocalRotation;
		}
		//moves the ball in relation to where the middle of the screen is
		CrosshairStuff();
	}
    
	/// <summary>
	/// Without a point the mesh sits on the parent's forward axis at the given depth. With one, the
	/// mesh is moved to the point and its local x and y are zeroed, which keeps the point's depth
	/// along that axis but drops its sideways offset; crosshairDepth goes unused in that case.
	/// </summary>
	void SetCrosshairDepth(float crosshairDepth, Vector3? point = null)
	{
		if (point == null)
			crosshair.localPosition = new Vector3(0, 0, crosshairDepth);
		else
		{
			crosshair.position = point.Value;
			Vector3 crosshairLocalPosition = crosshair.localPosition;
			crosshairLocalPosition.x = crosshairLocalPosition.y = 0;
			crosshair.localPosition = crosshairLocalPosition;
		}
        
		Transform mainCameraTransform = AssetManager.MainCamera.transform;
		Transform secondaryCameraTransform = AssetManager.SecondaryCamera.transform;

		// With a rig the parent is moved to the midpoint between the two cameras.
		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.NONE)
		{
			Vector3 middlePointCrosshair = Vector3.Lerp(mainCameraTransform.position, secondaryCameraTransform.position, 0.5f);

			crosshairParent.position = middlePointCrosshair;
		}

		Vector3 middlePoint = Vector3.Lerp( mainCameraTransform.position, secondaryCameraTransform.position, 0.5f );
		Vector3 normal = Vector3.Normalize((mainCameraTransform.forward + secondaryCameraTransform.forward) /2);
		Plane plane = new Plane(normal, middlePoint);
		float planeDistanceToCrosshair = plane.GetDistanceToPoint(crosshair.position);

		// Scale is proportional to the distance from a plane through the cameras' midpoint facing
		// their averaged forward, so the mesh covers about the same view angle at any depth; the
		// base factor is the larger of 1000 divided by screen width and by height, which at
		// 1920x1080 is max(0.52, 0.93) = 0.93.
		float planeWidth = 1000 / (float)Screen.width;
		float planeHeight = 1000 / (float)Screen.height;

		Vector3 size = Vector3.one * Mathf.Max(planeWidth, planeHeight);
		crosshair.localScale = size * planeDistanceToCrosshair * CrosshairSize;
	}





	void CrosshairStuff()
	{
		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.NONE)
		{
			SetCrosshairDepth(1f);
			return;
		}

		// The two rays' origins and directions are averaged, and Ray normalises the averaged
		// direction.
		Ray raycastRay = raycaster.RaycastRay;
		Ray secondaryRaycastRay = raycaster.SecondaryRaycastRay;

		Ray newRay = new Ray(Vector3.Lerp(raycastRay.origin, secondaryRaycastRay.origin, 0.5f),
			Vector3.Lerp(raycastRay.direction, secondaryRaycastRay.direction, 0.5f));

		RaycastHit hit;

		// A hit places the crosshair at the hit point; a miss puts it 50 units out.
		if (Physics.Raycast(newRay, out hit, float.MaxValue, PlayerRaycaster.ignorePlayerLayerMask))
		{
			SetCrosshairDepth(hit.distance, hit.point);
		}
		else
		{
			SetCrosshairDepth(50f);
		}
	}


	void OnGUI()
	{
		// With the setting off, the crosshair still shows as long as the material holds a texture
		// other than the one named Middle Of Screen Dot.
		bool showCrosshair = Settings.ShowCrosshair || (crosshairMaterial != null && CrosshairTexture != null && CrosshairTexture.name != "Middle Of Screen Dot");

		if (GameManager.State == GameManager.SystemState.IngameMenu || CrosshairAlpha <= 0 || !showCrosshair)
		{
			crosshair.gameObject.SetActive(false);
			return;
		}

		// The 3D mesh is active only with a rig; without one it stays hidden and the texture is
		// drawn with GUI instead.
		crosshair.gameObject.SetActive(
			!(Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.NONE));

		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.NONE)
		{
			// At the default 512 and a CrosshairSize of 0.05 the square is 25.6 pixels, centred by
			// subtracting half its side from the screen centre; GUI.color carries CrosshairAlpha
			// into the draw.
			float crosshairSize = nonVrSize * CrosshairSize;
			Rect crosshairRect = new Rect( Screen.width * 0.5f - crosshairSize * 0.5f, Screen.height * 0.5f - crosshairSize * 0.5f, crosshairSize, crosshairSize );

			GUI.color = new Color( 1f, 1f, 1f, CrosshairAlpha );
			GUI.DrawTexture( crosshairRect, CrosshairTexture );
		}
	}
}
