/*
 * Plays a lightning flicker. After a scripted light on/off pattern, Hellge's mesh is shown and its
 * audio starts, and HellgeBurst then toggles the light off and on repeatedly using the off and on
 * durations. HellgeLightning ends this at the burst clip's length minus 4 seconds: it plays the
 * lightning sound and stops every coroutine on this component, the flicker loop included.
 */
using UnityEngine;
using System.Collections;
using System;

public class Level06_HellgeBurst : MonoBehaviour {
	
	public GameObject hellge;
	public GameObject hellgeMesh;
	public GameObject light;
	public GameObject lightningAudio;
	public float off;
	public float on;
	public bool shit;
	// Use this for initialization
	void Start () 
	{
		hellgeMesh.SetActive(false);
		StartCoroutine("EventStart");
		StartCoroutine("HellgeLightning");
	    StartCoroutine(Delay(5,()=>{Debug.Log("penistimes");},()=>{shit = true;}));
	}
	
	/// <summary>
	/// Runs the first action at once and the second after time seconds; Start uses it to set shit
	/// after 5 seconds.
	/// </summary>
	IEnumerator Delay(float time, Action Debug, Action Stein)
	{
	    Debug();
		yield return new WaitForSeconds(time);
	    Stein();
	}
	
	IEnumerator HellgeLightning()
	{
		yield return new WaitForSeconds(hellge.GetComponent<Animation>()["Hellge_HellgeBurst"].length-4f);
		lightningAudio.GetComponent<AudioSource>().Play();
		Debug.Log("kjør denne");
		StopCoroutine("HellgeBurst");
		StopAllCoroutines();
	}
	
	IEnumerator EventStart()
	{
		yield return new WaitForSeconds(1);
		light.SetActive(false);
		yield return new WaitForSeconds(1);
		light.SetActive(true);
		yield return new WaitForSeconds(2.2f);
		light.SetActive(false);
		yield return new WaitForSeconds(0.4f);
		hellgeMesh.SetActive(true);
		hellge.GetComponent<AudioSource>().Play();
		StartCoroutine("HellgeBurst");
	}
	
	IEnumerator HellgeBurst()
	{
		light.SetActive(false);
		yield return new WaitForSeconds(off);
		light.SetActive(true);
		yield return new WaitForSeconds(on);
		StartCoroutine("HellgeBurst");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
