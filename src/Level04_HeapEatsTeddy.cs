/*
 * Plays the cutscene where the heap eats the teddy bear once the player enters the trigger. It
 * despawns the chasing heap, locks input, hides the player meshes and hands the camera to the
 * cinematic parent. When the clip ends, a delayed callback gives back control, restores the camera
 * to its original parent and moves the player to playerTeleportLocation. Awake keeps
 * cameraTransform current when the camera rig changes.
 */
using UnityEngine;

[System.Serializable]
public class Level04_HeapEatsTeddy : EventBase {

	[SerializeField] private Animation heapEatsTeddyAnimation;
	[SerializeField] private Transform heapEatsTeddyCameraParent;
	[SerializeField] private Transform cinematicPlayerHip;
	[SerializeField] private SkinnedMeshRenderer playerMesh;
	[SerializeField] private SkinnedMeshRenderer teddyMesh;
	[SerializeField] private SkinnedMeshRenderer teddyAttachedToKidMesh;
	[SerializeField] private RAINBehaviourHeap heap;
	[SerializeField] private Transform playerTeleportLocation;
	[SerializeField] private PlayerAudioSource teddyDeathSound;

	private Transform cameraTransform;
	private Transform originalCameraParent;
	private TeddyController teddyController;

	void Awake () {
		Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
	}

	/// <summary>
	/// Re-reads the main camera so that a rig switch does not leave the cutscene moving a stale
	/// transform.
	/// </summary>
	void RigChanged(CameraRigReferences.RigState state) {
		cameraTransform = AssetManager.MainCamera.transform;
	}

	protected override void OnEnable() {
		base.OnEnable();
		cameraTransform = AssetManager.MainCamera.transform;
		teddyController = player.GetComponent<TeddyController>();
		heapEatsTeddyAnimation.gameObject.SetActive(false);
	}

	protected override void PlayerEnteredTriggerOnce () {
		heap.Despawn();
		InputHandler.acceptMovementInput = false;
		InputHandler.acceptRotationInput = false;
		playerMesh.enabled = false;
		teddyAttachedToKidMesh.enabled = false;
		heapEatsTeddyAnimation.gameObject.SetActive(true);
		heapEatsTeddyAnimation.Play();
		// The teddy mesh reappears ten seconds in, while the animation is still playing.
		DelayedExecution.AddDelayedCallback(10, () => {
			teddyMesh.enabled = true;
		});
		// The parent is stored before reparenting so that the end callback can put the camera
		// back.
		originalCameraParent = cameraTransform.parent;
		cameraTransform.parent = heapEatsTeddyCameraParent;
		cameraTransform.localPosition = Vector3.zero;
		cameraTransform.localRotation = Quaternion.identity;
		teddyDeathSound.transform.position = heapEatsTeddyCameraParent.position;
		teddyDeathSound.PlayAll();

		DelayedExecution.AddDelayedCallback(heapEatsTeddyAnimation.clip.length, () => {
			InputHandler.acceptMovementInput = true;
			InputHandler.acceptRotationInput = true;
			playerMesh.enabled = true;
			heapEatsTeddyAnimation.gameObject.SetActive(false);
			player.position = cinematicPlayerHip.position;
			// Only the camera's pitch is kept; yaw and roll relative to the restored parent are
			// zeroed.
			float cameraX = cameraTransform.localEulerAngles.x;
			cameraTransform.parent = originalCameraParent;
			cameraTransform.localPosition = Vector3.zero;
			cameraTransform.localEulerAngles = new Vector3(cameraX, 0f, 0f);
			// The teddy is switched off after the cutscene.
			teddyController.SetActive(false);
			player.position = playerTeleportLocation.position;
		});
	}

}
