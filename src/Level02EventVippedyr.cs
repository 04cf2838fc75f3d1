/*
 * Plays or stops the default clip of the riding-horse Animation when asked.
 */
using UnityEngine;

public class Level02EventVippedyr : MonoBehaviour
{
	[SerializeField] private Animation ridingHorseAnimation;

	public void ActivateAnimation()
	{
		ridingHorseAnimation.Play();
	}

	public void DeactivateAnimation()
	{
		ridingHorseAnimation.Stop();
	}
}
