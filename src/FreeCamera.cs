using UnityEngine;

/// <summary>
/// Flies its own transform for the console's free-camera command: W, A, S and D move along the
/// view, E and Q move up and down, Shift moves faster, and the mouse turns it.
/// </summary>
public class FreeCamera : MonoBehaviour
{
	[SerializeField]
	private float moveSpeed = 5f;
	[SerializeField]
	private float fastMultiplier = 4f;
	[SerializeField]
	private float lookSensitivity = 3f;

	private float yaw;
	private float pitch;

	private void Start()
	{
		Vector3 angles = transform.eulerAngles;
		yaw = angles.y;
		pitch = angles.x > 180f ? angles.x - 360f : angles.x;
	}

	private void Update()
	{
		yaw += Input.GetAxis("mouse x") * lookSensitivity;
		pitch = Mathf.Clamp(pitch - Input.GetAxis("mouse y") * lookSensitivity, -89f, 89f);
		transform.rotation = Quaternion.Euler(pitch, yaw, 0f);

		Vector3 move = Vector3.zero;
		if (Input.GetKey(KeyCode.W)) move += transform.forward;
		if (Input.GetKey(KeyCode.S)) move -= transform.forward;
		if (Input.GetKey(KeyCode.D)) move += transform.right;
		if (Input.GetKey(KeyCode.A)) move -= transform.right;
		if (Input.GetKey(KeyCode.E)) move += Vector3.up;
		if (Input.GetKey(KeyCode.Q)) move -= Vector3.up;

		float speed = moveSpeed;
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			speed *= fastMultiplier;
		}

		transform.position += move * (speed * Time.unscaledDeltaTime);
	}
}
