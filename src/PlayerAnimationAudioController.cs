/*
 * Each frame, every combination checks whether any of its named animations on the player's
 * Animation component is enabled and past 0.08 s; once Time.time passes its nextPlayTime, it
 * schedules the next play and plays its PlayerAudioSource. The player is taken from AssetManager
 * in Start.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Obvaria/Special/Player Animation Audio Controller")]
public class PlayerAnimationAudioController : MonoBehaviour
{
	GameObject player;
	
	public List<AnimationAudioCombination> combinationList = new List<AnimationAudioCombination>();

	void Start()
	{
		player = AssetManager.Player;
	}

	void Update()
	{
		foreach (AnimationAudioCombination combination in combinationList)
		{
			foreach (string clip in combination.affectedAnimations)
			{
				if (player.GetComponent<Animation>().GetClip(clip) != null && player.GetComponent<Animation>()[clip].enabled) 
				{
					if (player.GetComponent<Animation>()[clip].time > 0.08f)
					{
						if(Time.time > combination.nextPlayTime)
						{
							// The wait is drawn at random between the two limits, 3 to 5 s by
							// default, which stops rapid repeats while an animation keeps running.
							combination.nextPlayTime = Time.time + Random.Range(combination.minWaitTime, combination.maxWaitTime);
							
							if(combination.source != null)
							{
								// Negative values, such as the -1 defaults, leave the source's
								// current volume or pitch unchanged.
								if(combination.volume >= 0)
									combination.source.SetVolumeAll(combination.volume);
								if(combination.pitch >= 0)
									combination.source.SetPitchAll(combination.pitch);
								
								combination.source.PlayAll(false);
							}
						}
					}
				}
			}
		}
	}

	[System.Serializable]
	public class AnimationAudioCombination
	{
		public string[] affectedAnimations;
		[HideInInspector]
		public float nextPlayTime = 0;
		public PlayerAudioSource source;
		public float minWaitTime = 3.0f;
		public float maxWaitTime = 5.0f;
		public float volume = -1;
		public float pitch = -1;
	}
}
