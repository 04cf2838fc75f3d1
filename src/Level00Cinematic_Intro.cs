using System.Collections;
using UnityEngine;

/// <summary>
/// Runs Level 0's cinematic. The intro part plays from Start for introDuration seconds;
/// IsInIntro is true meanwhile, and the pause menu then skips its hands animation. StartPart3
/// plays the ending part once the closet doors are open, and then activates the objects that
/// carry the level on (such as its level-loading fade).
/// </summary>
public class Level00Cinematic_Intro : MonoBehaviour
{
	[SerializeField]
	private bool playIntro = true;
	[SerializeField]
	private float introDuration = 10f;
	[SerializeField]
	private Animation introAnimation;
	[SerializeField]
	private float part3Duration = 5f;
	[SerializeField]
	private Animation part3Animation;
	[SerializeField]
	private GameObject[] activateAfterPart3 = new GameObject[0];

	private bool isInIntro;
	private bool part3Started;

	public bool IsInIntro
	{
		get { return isInIntro; }
	}

	private void Start()
	{
		if (playIntro)
		{
			StartCoroutine(Intro());
		}
	}

	private IEnumerator Intro()
	{
		isInIntro = true;
		if (introAnimation != null)
		{
			introAnimation.Play();
		}

		yield return new WaitForSeconds(introDuration);

		isInIntro = false;
	}

	public void StartPart3()
	{
		// Only the first call starts the ending.
		if (part3Started)
		{
			return;
		}

		part3Started = true;
		StartCoroutine(Part3());
	}

	private IEnumerator Part3()
	{
		if (part3Animation != null)
		{
			part3Animation.Play();
		}

		yield return new WaitForSeconds(part3Duration);

		foreach (GameObject go in activateAfterPart3)
		{
			if (go != null)
			{
				go.SetActive(true);
			}
		}
	}
}
