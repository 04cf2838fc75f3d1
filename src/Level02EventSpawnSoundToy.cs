/*
 * Moves the existing toy to the spawn transform's position and rotation and plays the spawn audio.
 * The toy is not activated and gets no force.
 */
using UnityEngine;

public class Level02EventSpawnSoundToy : MonoBehaviour
{
	[SerializeField] private GameObject toy;
	[SerializeField] private Transform spawnPosition;
	[SerializeField] private PlayerAudioSource spawnAudio;

	public void Spawn()
	{
		toy.transform.position = spawnPosition.position;
		toy.transform.rotation = spawnPosition.rotation;
		AudioManager.CheckAndPlay(spawnAudio);
	}
}
