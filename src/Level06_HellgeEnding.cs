/*
 * Drives the ending sequence from Start. MainEvent starts coroutines that queue subtitle and
 * particle callbacks and shows the pendant at 57 seconds. After 28 seconds it starts the pipe and
 * cooking particles and ramps both lights with iTween from intensity to intensity plus
 * intensityAdd over 5 seconds, calling IncreaseLight on each update; with intensity 0 and the
 * default add of 10, both lights end at 10.
 */
using UnityEngine;
using System.Collections;

public class Level06_HellgeEnding : MonoBehaviour {
	
	public GameObject hellge;
	public GameObject light, light2;
	public GameObject pendant;
	public float intensity;
	public float intensityAdd = 10;
	public ParticleSystem particlePipe, particleCooking, particleObject;
	// Use this for initialization
	void Start () {
		StartCoroutine("MainEvent");
	}

	IEnumerator MainEvent()
	{
		StartCoroutine("Particles");
		StartCoroutine("Subtitle");
		DelayedExecution.AddDelayedCallback(57f, ()=>{pendant.SetActive(true);});
		yield return new WaitForSeconds(28f);
		particlePipe.Play();
		particleCooking.Play();
		iTween.ValueTo(gameObject, iTween.Hash("from", intensity, "to", intensity+intensityAdd, "time", 5, "onUpdate","IncreaseLight"));

	}
	
	IEnumerator Subtitle()
	{
		// Yields one frame before queueing, so each subtitle delay counts from the frame after
		// MainEvent started.
		yield return null;
		DelayedExecution.AddDelayedCallback(11f, ()=>{ScreenTextManager.PostToScreen("HellgeEndingRipe", true, 0f, PostToScreenType.Subtitle, false);});
		DelayedExecution.AddDelayedCallback(47f, ()=>{ScreenTextManager.PostToScreen("HellgeEndingNicely", true, 0f, PostToScreenType.Subtitle, false);});
		DelayedExecution.AddDelayedCallback(53f, ()=>{ScreenTextManager.PostToScreen("HellgeEndingYes", true, 0f, PostToScreenType.Subtitle, false);});
		DelayedExecution.AddDelayedCallback(58f, ()=>{ScreenTextManager.PostToScreen("HellgeEndingPendant", true, 0f, PostToScreenType.Subtitle, false);});
		DelayedExecution.AddDelayedCallback(84f, ()=>{ScreenTextManager.PostToScreen("HellgeEnding", true, 0f, PostToScreenType.Subtitle, false);});
	}
	
	IEnumerator Particles()
	{
		yield return null;
		DelayedExecution.AddDelayedCallback(49f, ()=>{particleObject.Play();});
		DelayedExecution.AddDelayedCallback(55f, ()=>{particleObject.Play();});
		DelayedExecution.AddDelayedCallback(68f, ()=>{particleObject.Play();});
	}
	
	/// <summary>
	/// iTween's onUpdate finds this method by name and passes in each tweened value, which is
	/// written to both lights.
	/// </summary>
	void IncreaseLight(float newIntensity)
	{
		Debug.Log("increase");
		light.GetComponent<Light>().intensity = newIntensity;
		light2.GetComponent<Light>().intensity = newIntensity;
	}
}
