/*
 * A toy train that runs for trainRunningDuration seconds after its button is clicked. Update
 * handles the click and the timed stop, while FixedUpdate turns the train's Rigidbody by speed
 * degrees each physics step. The button shows the interactable material and sits raised while the
 * train is stopped, and goes back to its original material when pressed.
 */
using UnityEngine;

public class Level00_ToyTrain : MonoBehaviour
{
	[SerializeField] private Rigidbody train;
	[SerializeField] private float speed = 1;

	[SerializeField] private float trainRunningDuration = 3f;

	[SerializeField] private PlayerAudioSource choChoo;
	[SerializeField] private AmbiencePlayer trainAmb;

	[SerializeField] private Material buttonInteractableMaterial;
	[SerializeField] private Renderer buttonMesh;
	[SerializeField] private GameObject trainParticles;

	private Material buttonStaticMaterial;

	/// <summary>
	/// Grows without limit while the train runs. With speed 1, ninety steps turn the train ninety
	/// degrees.
	/// </summary>
	private float currentRotation = 0;

	[HideInInspector]
	public bool trainRunning;
	private PlayerRaycaster raycaster;

	private float trainStopTimer = 0;

	void Start ()
	{
		// Must read the original material before StopTrain swaps in the interactable one.
		buttonStaticMaterial = buttonMesh.sharedMaterial;
		StopTrain ();

		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster> ();
	}

	void Update ()
	{
        if (!trainRunning)
        {
            if (raycaster.TryClickObject(GetComponent<Collider>()))
            {
                StartTrain();
                // If clicked at t = 10 with a duration of 3, the train stops on the first frame
                // where Time.time passes 13.
                trainStopTimer = Time.time + trainRunningDuration;
                trainParticles.SetActive(true);
            }
        }
        else if (Time.time > trainStopTimer)
        {
            StopTrain();
            trainParticles.SetActive(false);
        }
	}

	private void StopTrain ()
	{
		trainRunning = false;
		trainAmb.Deactivate ();
		buttonMesh.sharedMaterial = buttonInteractableMaterial;
		buttonMesh.transform.localPosition = new Vector3 (0, 0.01f, 0);
	}

	private void StartTrain ()
	{
		trainRunning = true;
		choChoo.PlayAll (false);
		trainAmb.Activate ();
		buttonMesh.sharedMaterial = buttonStaticMaterial;
		buttonMesh.transform.localPosition = Vector3.zero;
	}

	void FixedUpdate ()
	{
		// Does nothing while the train is stopped or when speed is 0.
		if (!(trainRunning && speed != 0))
			return;
		currentRotation += speed;
		train.MoveRotation (Quaternion.AngleAxis (-currentRotation, Vector3.up) * Quaternion.AngleAxis (360, Vector3.right));
	}
}
