/*
 * Places the ball at the spawn transform, activates it, plays and fades its optional spawn audio,
 * then launches it forward and upward.
 */
using UnityEngine;

public class Level02EventBouncingBall : MonoBehaviour
{
	[SerializeField] private Rigidbody ball;
	[SerializeField] private Transform spawnPosition;
	[SerializeField] private PlayerAudioSource spawnAudio;

	[SerializeField] private float shootForce = 200f;

	public void Spawn()
	{
		ball.gameObject.SetActive(true);
		ball.gameObject.transform.position = spawnPosition.position;
		ball.gameObject.transform.rotation = spawnPosition.rotation;
		if (spawnAudio != null)
		{
			spawnAudio.PlayAll(false);
			spawnAudio.FadeDownAll(20f, 0f, true);
		}
		// The forces act along the ball's own axes, which now match spawnPosition. With shootForce
		// 200 the ball gets 200 forward and 160 up.
		ball.AddForce(ball.transform.forward * shootForce);
		ball.AddForce(ball.transform.up * shootForce * 0.8f);
	}
}
