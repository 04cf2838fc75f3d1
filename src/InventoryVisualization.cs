/*
 * Shows the player's inventory as a wheel of 3D item models that hangs in front of the main
 * camera. ToggleShowing opens the wheel in ItemSelection mode. ChangeMode then drives every
 * transition: selection spawns one model per distinct item identifier, stops player and camera
 * movement and turns on blur, desaturation and a light. Picking an item moves to ItemSelected,
 * which hides the other models and gives movement back. Returning to None destroys the models and
 * restores the effects. Each frame, Update keeps the inventory cameras matched to the game
 * cameras, turns the wheel toward selectedItem, reads input and rotates the chosen model.
 * selectedItem indexes spawnedModels and, through CurrentSelection, the same distinct item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using Obvaria;
using UnityEngine;
using Random = UnityEngine.Random;

public class InventoryVisualization : MonoBehaviour
{
	/// <summary>
	/// Limits selection changes from the stick to one per interval; D-pad presses are not
	/// throttled.
	/// </summary>
	[SerializeField] private float minTimeBetweenChangeJoystick = 0.3f;

	/// <summary>
	/// None hides the wheel, ItemSelection browses the wheel and ItemSelected keeps one model shown
	/// while the player moves.
	/// </summary>
	private enum Mode
	{
		None,
		ItemSelection,
		ItemSelected
	}

	[SerializeField] private bool allowMouseForItemRotation = true;
	[SerializeField] private bool automaticallyRotateObjects;
	[SerializeField] private float autoRotationSpeed = 180;
	[SerializeField] private float mouseRotationSpeed = 5;
	[SerializeField] private float itemMovementSpeed = 10;

	/// <summary>
	/// The wheel centre sits distanceToWheelCenter ahead of the camera, and models sit wheelRadius
	/// from that centre, so with the defaults the front item is 0.5 units away.
	/// </summary>
	[SerializeField] private float wheelRadius = 0.5f;
	[SerializeField] private float distanceToWheelCenter = 1;
	[SerializeField] private float wheelTiltDegrees = -15;
	[SerializeField] private float heightOffset = -0.1f;

	public Transform root
	{
		get { return visualizationRoot.transform; }
	}

	[SerializeField] private PlayerAudioSource tryOpenEmptyInventorySound;

	private Mode currentMode = Mode.None;

	private GameObject visualizationRoot;
	/// <summary>
	/// Models are added in the order each identifier first appears in inventoryItems, which is the
	/// same order CurrentSelection's GroupBy produces.
	/// </summary>
	private readonly List<Transform> spawnedModels = new List<Transform>();

	private List<Inventory.InventoryItemData> inventoryItems;

	private int selectedItem;

	private Climbing climbing;
	private TeddyLight3 teddyLight;

	private float timeLastChange;
	private Transform cameraTransform;

	private void Awake()
	{
		// The camera references are re-fetched whenever the rig changes, because Start reads them
		// only once.
		Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
	}

	private void RigChanged(CameraRigReferences.RigState state)
	{
		cameraTransform = AssetManager.MainCamera.transform;
		desaturate = AssetManager.MainCamera.GetComponent<Desaturate>();
		blur = AssetManager.MainCamera.GetComponent<BlurEffect>();
	}

	private void Start()
	{
		cameraRigs = Singleton<CameraRigReferences>.Instance;

		// The root starts inactive and is parented to the main camera at identity, so the wheel
		// follows the view.
		visualizationRoot = new GameObject("Inventory Visualization");
		visualizationRoot.SetActive(false);
		var visualizationRootTransform = visualizationRoot.transform;
		visualizationRootTransform.parent = AssetManager.MainCamera.transform;
		visualizationRootTransform.localPosition = Vector3.zero;
		visualizationRootTransform.localRotation = Quaternion.identity;
		visualizationRootTransform.localScale = Vector3.one;

		climbing = AssetManager.Player.GetComponent<Climbing>();
		teddyLight = AssetManager.Player.GetComponent<TeddyLight3>();
		cameraTransform = AssetManager.MainCamera.transform;

		inventoryHighlighter = new List<ParticleSystem>();
		inventoryHighlighter.AddRange(GameObject.Find("Inventory Highlighter").GetComponentsInChildren<ParticleSystem>());

		if (!inventoryLight)
		{
			inventoryLight = GameObject.Find("Inventory Item Light").GetComponent<Light>();
		}

		HighlightObjectWhenUsable(false);

		var animations = AssetManager.AllCameras.Where(c => c != null).Select(c => c.GetComponent<Animation>());

		// Removing any item closes the inventory, so spawnedModels and selectedItem never describe
		// items that are gone.
		Inventory.ItemRemoved += InventoryItemRemoved;

		desaturate = AssetManager.MainCamera.GetComponent<Desaturate>();
		blur = AssetManager.MainCamera.GetComponent<BlurEffect>();

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}

	private void InventoryItemRemoved(InventoryItem item)
	{
		if (currentMode != Mode.None)
		{
			ChangeMode(Mode.None);
		}
	}

	/// <summary>
	/// Copies the clip planes, field of view and viewport so the inventory cameras render with the
	/// same projection as the game cameras.
	/// </summary>
	static void SyncCameraSettings(Camera source, Camera destination)
	{
		destination.nearClipPlane = source.nearClipPlane;
		destination.farClipPlane = source.farClipPlane;
		destination.fieldOfView = source.fieldOfView;
		destination.rect = source.rect;
	}

	private CameraRigReferences cameraRigs;
	private Camera cachedRightCamera;
	private Camera cachedLeftCamera;

	private void Update()
	{
		if (cachedRightCamera == null)
		{
			cachedRightCamera = cameraRigs.InventoryCameraRight.GetComponent<Camera>();
		}

		if (cachedLeftCamera == null)
		{
			cachedLeftCamera = cameraRigs.InventoryCameraLeft.GetComponent<Camera>();
		}

		SyncCameraSettings(AssetManager.MainCamera, cachedRightCamera);
		SyncCameraSettings(AssetManager.SecondaryCamera, cachedLeftCamera);

		if (currentMode == Mode.None)
		{
			HighlightObjectWhenUsable(false);
			selectedItem = 0;
			ToggleLight(false);
			return;
		}

		// The root is re-parented every frame so that it follows whichever main camera is current
		// after a rig change.
		root.parent = AssetManager.MainCamera.transform;
		root.localPosition = Vector3.forward*distanceToWheelCenter;

		CheckForOtherInteractionTypes();
		GetInput();

		var rootTransform = visualizationRoot.transform;

		// Model i is spawned at 180 + deltaAngle*i, so turning the wheel by
		// -deltaAngle*selectedItem places the selected model at 180°, facing the camera. For
		// example, with 4 models and selectedItem 2 the target yaw is -180°. childCount stays the
		// same in ItemSelected, because unselected models keep their transforms.
		var deltaAngle = 360.0f/rootTransform.childCount;
		var rotation = Quaternion.AngleAxis(-deltaAngle*selectedItem, Vector3.up);
		// The camera's right axis is converted into the root's local space so the tilt is applied
		// about the screen's horizontal axis.
		rotation *= Quaternion.AngleAxis(wheelTiltDegrees, rootTransform.InverseTransformDirection(cameraTransform.right));

		// RotateTowards limits the turn to itemMovementSpeed degrees per second, which is 10 by
		// default.
		rootTransform.localRotation = Quaternion.RotateTowards(rootTransform.localRotation, rotation, itemMovementSpeed*Time.deltaTime);
		// localPosition was reset just above, so the sine term gives a bob of
		// ±inventoryAnimateDistance instead of building up over frames.
		rootTransform.localPosition = new Vector3(rootTransform.localPosition.x, rootTransform.localPosition.y + Mathf.Sin(Time.time * inventoryAnimateSpeed) * inventoryAnimateDistance, rootTransform.localPosition.z);

		var selected = spawnedModels[selectedItem];

		if (currentMode == Mode.ItemSelection)
		{
			if (automaticallyRotateObjects)
			{
				// Automatic spin pauses while the action key is held for mouse rotation.
				if (!allowMouseForItemRotation || (allowMouseForItemRotation && !InputHandler.IsActionHeld(KeybindingsMapper.Action.ActionKey)))
				{
					selected.Rotate(Vector3.up, autoRotationSpeed*Time.deltaTime);
				}
			}
			if (allowMouseForItemRotation && InputHandler.IsActionHeld(KeybindingsMapper.Action.ActionKey))
			{
				RotateItemWithMouse(selected);
			}

			HighlightObjectWhenUsable(false);
		}
		else if (currentMode == Mode.ItemSelected)
		{
			if (allowMouseForItemRotation)
			{
				// Holding the action key freezes the camera so the mouse drag rotates the held
				// item instead of the view.
				if (InputHandler.IsActionHeld(KeybindingsMapper.Action.ActionKey))
				{
					CustomAnimation.DisableCameraMovement();
					RotateItemWithMouse(selected);
				}
				else
				{
					CustomAnimation.EnableCameraMovement();
				}
			}

			HighlightObjectWhenUsable();
		}
	}

	private void RotateItemWithMouse(Transform selected)
	{
		// Horizontal mouse movement yaws the item and vertical movement pitches it. Multiplying on
		// the left applies the turn in the parent's axes.
		var rotXVect = InputHandler.CurrentMouseDelta * mouseRotationSpeed;

		selected.transform.localRotation =
			Quaternion.Euler(rotXVect.y, -rotXVect.x, 0f) * selected.transform.localRotation;
	}

	/// <summary>
	/// Jump and TeddyLight close the inventory and then hand the press to climbing or the light,
	/// while Escape only closes it.
	/// </summary>
	private void CheckForOtherInteractionTypes()
	{
		if (InputHandler.IsActionPressed(KeybindingsMapper.Action.Jump))
		{
			ChangeMode(Mode.None);
			climbing.TryStartClimbing();
		}
		else if (InputHandler.IsActionPressed(KeybindingsMapper.Action.TeddyLight))
		{
			ChangeMode(Mode.None);
			teddyLight.OnKeyPressed();
		}
		else if (currentMode != Mode.None && Input.GetKeyDown(KeyCode.Escape))
		{
			ChangeMode(Mode.None);
		}
	}

	private void GetInput()
	{
		if (currentMode == Mode.ItemSelection)
		{
			if (global::Settings.UseJoystick)
			{
				if (InputManager.ActiveDevice.DPadLeft.WasPressed)
				{
					ChangeSelection(-1);
				}
				else if (InputManager.ActiveDevice.DPadRight.WasPressed)
				{
					ChangeSelection(1);
				}

				// timeLastChange is reset whenever the interval passes, even with no stick input,
				// so the stick is sampled at most once per 0.3 s by default.
				if (Time.time > timeLastChange + minTimeBetweenChangeJoystick)
				{
					if (InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveLeft))
					{
						ChangeSelection(-1);
					}
					else if (InputHandler.IsMovingInDirection(KeybindingsMapper.Action.MoveRight))
					{
						ChangeSelection(1);
					}

					timeLastChange = Time.time;
				}
			}
			else
			{
				if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveLeft))
				{
					ChangeSelection(-1);
				}
				else if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveRight))
				{
					ChangeSelection(1);
				}

				// Scrolling up steps the selection by +1 and scrolling down by -1.
				var deltaScroll = Input.GetAxis("mouse z");
				if (deltaScroll > 0)
				{
					ChangeSelection(1);
				}
				else if (deltaScroll < 0)
				{
					ChangeSelection(-1);
				}
			}

			if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
			{
				// The switch to ItemSelected is queued through DelayedExecution for 0.01 s instead
				// of being made during this frame.
				DelayedExecution.AddDelayedCallback(0.01f, () => ChangeMode(Mode.ItemSelected), false, DelayedExecution.Mode.Normal);
			}
		}
		else if (currentMode == Mode.ItemSelected && InputHandler.IsActionPressed(KeybindingsMapper.Action.RightMouse))
		{
			ChangeMode(Mode.None);
		}
	}

	/// <summary>
	/// The step is negated and then wrapped. For example, with 3 models and selectedItem 0,
	/// ChangeSelection(1) gives -1, which wraps to 2. With fewer than 2 models nothing changes and
	/// no scroll sound plays. The model being left has its rotation reset first.
	/// </summary>
	private void ChangeSelection(int delta)
	{
		if (spawnedModels.Count < 2)
		{
			return;
		}
		delta = -delta;
		ResetRotation(spawnedModels[selectedItem]);
		selectedItem += delta;
		if (selectedItem < 0)
		{
			selectedItem = spawnedModels.Count - 1;
		}
		if (selectedItem >= spawnedModels.Count)
		{
			selectedItem = 0;
		}

		inventoryItemScroll.PlayAll(false);
	}

	/// <summary>
	/// The final rotation makes the model's forward point from the wheel centre out toward the
	/// model, with world up.
	/// </summary>
	private void ResetRotation(Transform model)
	{
		model.localRotation = Quaternion.AngleAxis(180, Vector3.up);
		var worldDirection = model.position - visualizationRoot.transform.position;
		model.rotation = Quaternion.LookRotation(worldDirection, Vector3.up);
	}

	/// <summary>
	/// The spawned set keeps one model per identifier, and its size before Add is that model's slot
	/// on the wheel. For example, items A, B, A, C give 3 distinct identifiers and 120° spacing,
	/// with A in slot 0, B in slot 1 and C in slot 2.
	/// </summary>
	private void GenerateModels()
	{
		spawnedModels.Clear();

		// Spawn models
		var spawned = new HashSet<InventoryItem>();

		var uniqueItemCount =
			inventoryItems.Select(item => item.identifier)
				.Distinct()
				.Count();

		var level2OwlCount = inventoryItems.Count(item => item.identifier == InventoryItem.Level2Owl);

		var deltaAngle = 360.0f / uniqueItemCount;
		var rootTransform = visualizationRoot.transform;

		rootTransform.localPosition = Vector3.forward * distanceToWheelCenter;

		for (var i = 0; i < inventoryItems.Count; i++)
		{
			var count = spawned.Count;
			var itemData = inventoryItems[i];

			if (!spawned.Add(itemData.identifier))
			{
				continue;
			}

			Transform model;
			// Several Level2Owl entries share a single model chosen by their count; any count
			// outside 3 to 6 keeps twoOwlPrefab.
			if (level2OwlCount > 1 && itemData.identifier == InventoryItem.Level2Owl)
			{
				// We have more owls then 1, spawn dynamic owl prefab
				var prefab = twoOwlPrefab;
				switch (level2OwlCount)
				{
					case 3:
						prefab = threeOwlPrefab;
						break;
					case 4:
						prefab = fourOwlPrefab;
						break;
					case 5:
						prefab = fiveOwlPrefab;
						break;
					case 6:
						prefab = sixOwlPrefab;
						break;
				}

				model = Instantiate(prefab).transform;
			}
			else
			{
				// Unique item, spawn prefab stored in asset
				model = Instantiate(itemData.modelPrefab).transform;
			}

			spawnedModels.Add(model);

			model.parent = rootTransform;

			// The layer is set on the whole hierarchy, not only on the model's root.
			foreach (var child in model.GetComponentsInChildren<Transform>())
			{
				child.gameObject.layer = 26;
			}

			foreach (var child in model.GetComponentsInChildren<MeshRenderer>())
			{
				child.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}

			var spawnRotation = Quaternion.AngleAxis(180 + deltaAngle*count, Vector3.up);
			var worldSpaceOffset = new Vector3(0, heightOffset, wheelRadius);
			var offset = spawnRotation*worldSpaceOffset;

			model.localPosition = offset;
			ResetRotation(model);

			// Colliders and rigidbodies are removed so the display copies take no part in physics.
			// Destroy acts at the end of the frame.
			foreach (var col in model.GetComponentsInChildren<Collider>())
			{
				Destroy(col);
			}

			foreach (var rigidbody in model.GetComponentsInChildren<Rigidbody>())
			{
				Destroy(rigidbody);
			}
		}
	}

	/// <summary>
	/// Returns the union of all child MeshRenderer bounds, or a zero-size Bounds at the origin if
	/// there are none.
	/// </summary>
	private static Bounds CalculateBounds(Transform t)
	{
		var renderers = t.GetComponentsInChildren<MeshRenderer>();
		if (renderers.Length == 0)
		{
			return new Bounds();
		}

		var bounds = renderers[0].bounds;
		foreach (var r in renderers)
		{
			bounds.Encapsulate(r.bounds);
		}

		return bounds;
	}

	private void ChangeMode(Mode newMode)
	{
		// The old mode is kept so the closing sound plays only when leaving ItemSelection
		// directly.
		var oldMode = currentMode;
		currentMode = newMode;

		if (newMode == Mode.None)
		{
			CustomAnimation.EnablePlayerMovement();
			CustomAnimation.EnableCameraMovement();

			// GetComponentsInChildren includes the root itself, so it is filtered out to keep the
			// root alive for reuse.
			var transforms = visualizationRoot.GetComponentsInChildren<Transform>().Where(t => t != visualizationRoot.transform);
		    
			foreach (var child in transforms)
			{
				Destroy(child.gameObject);
			}

			visualizationRoot.SetActive(false);

			AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Inventory);
			InventoryCameraEffects(false);
			ToggleLight(false);

			if (oldMode == Mode.ItemSelection)
			{
				inventoryClosed.PlayAll(false);
			}
		}
		else if (newMode == Mode.ItemSelection)
		{
			visualizationRoot.SetActive(true);

			// Takes a snapshot of the item data. Later changes reach the wheel only through the
			// ItemRemoved handler closing it.
			inventoryItems = Inventory.Items.Select(Inventory.GetDataForItem).ToList();
			selectedItem = 0;
			GenerateModels();

			CustomAnimation.DisablePlayerMovement();
			CustomAnimation.DisableCameraMovement();

			InventoryCameraEffects();
			ToggleLight(true);

			inventoryOpened.PlayAll(false);
		}
		else if (newMode == Mode.ItemSelected)
		{
			CustomAnimation.EnablePlayerMovement();
			CustomAnimation.EnableCameraMovement();

			DestroyUnselectedModels();
			InventoryCameraEffects(false);
			ToggleLight(false);

			inventoryItemSelected.PlayAll(false);
		}
	}

	private void ToggleLight(bool enable)
	{
		if (inventoryLight == null)
		{
			return;
		}

		inventoryLight.enabled = enable;
	}

	/// <summary>
	/// Enabling saves the current desaturation and blur values before overriding them, and
	/// disabling restores them. An enable must be followed by a disable before the next enable, or
	/// the saved values are replaced by the effect values.
	/// </summary>
	private void InventoryCameraEffects(bool enable = true)
	{
		if (enable)
		{
			originalDesaturation = desaturate.amount;
			originalBlurSpread = blur.blurSpread;
			originalBlurEnabled = blur.enabled;

			desaturate.amount = 1;
			blur.enabled = true;
			blur.blurSpread = 1;
		}
		else
		{
			desaturate.amount = originalDesaturation;
			blur.blurSpread = originalBlurSpread;
			blur.enabled = originalBlurEnabled;
		}
	}

	/// <summary>
	/// The selected model shrinks to 75% of its scale. The others lose only their mesh components,
	/// so they disappear while the indices and the root's childCount stay valid.
	/// </summary>
	private void DestroyUnselectedModels()
	{
		for (var i = 0; i < spawnedModels.Count; i++)
		{
			if (i == selectedItem)
			{
				spawnedModels[i].transform.localScale = Vector3.Scale(spawnedModels[i].transform.localScale,  new Vector3(0.75f, 0.75f, 0.75f));
				continue;
			}
			
			foreach (var child in spawnedModels[i].GetComponentsInChildren<MeshFilter>())
			{
				Destroy(child);
			}

			foreach (var child in spawnedModels[i].GetComponentsInChildren<MeshRenderer>())
			{
				Destroy(child);
			}
		}
	}

	/// <summary>
	/// An empty inventory, or an Inventory action state that cannot be entered, plays
	/// tryOpenEmptyInventorySound instead of opening.
	/// </summary>
	public void ToggleShowing()
	{
		if (currentMode == Mode.None)
		{
			if (Inventory.Items.Count == 0)
			{
				AudioManager.CheckAndPlay(tryOpenEmptyInventorySound);
				return;
			}
			
			if (AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Inventory))
			{
				ChangeMode(Mode.ItemSelection);
			}

			else
			{
				AudioManager.CheckAndPlay(tryOpenEmptyInventorySound);
			}
		}
		else
		{
			HideInventory();
		}
	}

	public void HideInventory()
	{
		if (currentMode != Mode.None)
		{
			ChangeMode(Mode.None);
		}
	}

	#region fadeInStuff
	
	
	[SerializeField] private AnimationClip fadeInAnimation; 
	
	[SerializeField] private PlayerAudioSource inventoryOpened;
	[SerializeField] private PlayerAudioSource inventoryClosed;
	[SerializeField] private PlayerAudioSource inventoryItemScroll;
	[SerializeField] private PlayerAudioSource inventoryItemSelected;
	

	[SerializeField] private GameObject twoOwlPrefab;
	[SerializeField] private GameObject threeOwlPrefab;
	[SerializeField] private GameObject fourOwlPrefab;
	[SerializeField] private GameObject fiveOwlPrefab;
	[SerializeField] private GameObject sixOwlPrefab;

	[SerializeField] private float inventoryAnimateDistance = 0.02f;
	[SerializeField] private float inventoryAnimateSpeed = 1f;

	private Vector3 animatedPosition;

	#endregion fadeInStuff

	#region kde

	private List<ParticleSystem> inventoryHighlighter;
	private Light inventoryLight;

	private float originalDesaturation;
	private float originalBlurSpread;
	private bool originalBlurEnabled;

	private Desaturate desaturate;
	private BlurEffect blur;

	#endregion

	/// <summary>
	/// inventoryHighlighter is null until Start runs. When enabled, the particles sit on the
	/// selected model and emit only if Inventory reports the object as usable.
	/// </summary>
	public void HighlightObjectWhenUsable(bool enable = true)
	{
		if (inventoryHighlighter != null)
		{
			if (enable)
			{
				foreach (var inventoryCursor in inventoryHighlighter)
				{
					inventoryCursor.enableEmission = Singleton<Inventory>.Instance.canUseObject;
					inventoryCursor.transform.position = CurrentSelectedItemTransform.position;
				}
			}
			else
			{
                foreach (var inventoryCursor in inventoryHighlighter)
			{
				inventoryCursor.enableEmission = false;
			    }
            }
		}
	}

	private Inventory.InventoryItemData CurrentSelection
	{
		// GroupBy keeps first-appearance order, so selectedItem picks the same distinct item as
		// spawnedModels[selectedItem].
		get { return inventoryItems.GroupBy(item => item.identifier).Select(g => g.First()).ElementAt(selectedItem); }
	}

	public bool HasItemSelected
	{
		get { return currentMode == Mode.ItemSelected; }
	}

	public InventoryItem CurrentSelectedItem
	{
		get { return CurrentSelection.identifier; }
	}

	public Quaternion CurrentSelectedItemRotation
	{
		// Valid only while models exist, that is, outside None mode.
		get { return spawnedModels[selectedItem].transform.rotation; }
	}

	public Transform CurrentSelectedItemTransform
	{
		get
		{
			return spawnedModels[selectedItem].transform;
		}
	}
}
