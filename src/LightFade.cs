/*
 * Fades a set of lights along an animation curve, and optionally toward a colour, when the player
 * enters or leaves this trigger, depending on triggerType. Start records each light's original
 * intensity and colour. Every fade is computed from those originals, so repeated fades restart
 * from them instead of compounding. With triggerOnce, only the first matching event starts a fade.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class LightFade : EventBase
{
	public enum TriggerType 
	{
		OnEnter = 0,
		OnExit 	= 1,
	}

	//FADECURVE
	[SerializeField]
	public AnimationCurve fadingCurve;

	[SerializeField]
	private TriggerType triggerType;

	//Defines the color the lights should fade to when done
	[SerializeField]
	public Color fadeToColor;

	[SerializeField]
	public List<Light> lightsToAffect;

	private List<float> intensities;
	private List<Color> colors;

	private bool triggered;
	
	[SerializeField]
	public bool triggerOnce = true;
	
	[SerializeField]
	public bool fadeIntensity = true;
	
	[SerializeField]
	public bool fadeColor = true;

	[SerializeField]
	private float fadeTime = 1.0f;
	
	protected override void PlayerEnteredTrigger ()
	{
		if (triggerType != TriggerType.OnEnter)
			return;

		if (!triggerOnce)
			StartCoroutine(FadeLights());
		else if (triggerOnce && !triggered)
		{
			StartCoroutine(FadeLights());			
			triggered = true;
		}
	}
	
	protected override void PlayerExitedTrigger ()
	{
		if (triggerType != TriggerType.OnExit)
			return;

		if (!triggerOnce)
			StartCoroutine(FadeLights());
		else if (triggerOnce && !triggered)
		{
			StartCoroutine(FadeLights());			
			triggered = true;
		}
			
	}
	
	void Start ()
	{
		GetComponent<Collider>().isTrigger = true;
		// A light on this same object joins the inspector-assigned lights, so it is faded with
		// them.
		if (GetComponent<Light>())
			lightsToAffect.Add(GetComponent<Light>());
		
		//Store default colors/intensity for lights
		intensities = new float[lightsToAffect.Count].ToList();	
		colors = new Color[lightsToAffect.Count].ToList();

		for (int i = 0; i < colors.Count; i++)
		{
			intensities[i] = lightsToAffect[i].intensity;
			colors[i] = lightsToAffect[i].color;
		}

		//If lights are supposed to be triggered when PlayerIn, scale intensity by the curve's start value at start.
		if (triggerType == TriggerType.OnEnter)
			StartCoroutine(InitLightIntensities());
		
	}
	
	/// <summary>
	/// After the wait, each light's current intensity is scaled by the curve's first value. With a
	/// curve starting at 0.2, an intensity of 2 becomes 0.4, which is where FadeLights begins.
	/// </summary>
	private IEnumerator InitLightIntensities (float wait = 0.5f) 
	{
		yield return new WaitForSeconds(wait);
		for (int i = 0; i < lightsToAffect.Count; i++)
		{
			lightsToAffect[i].intensity *= fadingCurve.Evaluate(0.0f);
		}
	}
	
	private IEnumerator FadeLights () 
	{		
		float startTime = Time.time;
		float endTime = startTime + fadeTime;
		float t = 0.0f;
		
		while (Time.time < endTime)
		{
			// t advances by deltaTime / fadeTime each frame. With fadeTime 1 and a 0.02 s frame it
			// rises by 0.02, reaching about 1 at the end; the curve and the colour blend both use
			// this t.
			t += 1.0f / (fadeTime / Time.deltaTime);
			for (int i = 0; i < lightsToAffect.Count; i++)
			{
				Light light = lightsToAffect[i];
				if (fadeIntensity)
					light.intensity = intensities[i] * fadingCurve.Evaluate(t) ;
				if (fadeColor)
					light.color = Color.Lerp(colors[i], fadeToColor, t);
			}
			
			yield return null;
		}
		
		// A final pass writes the curve's value at 1 and the full target colour, so the end state
		// is exact whatever the frame timing.
		for (int i = 0; i < lightsToAffect.Count; i++)
		{	
			Light light = lightsToAffect[i];
			if (fadeIntensity)
				light.intensity = intensities[i] * fadingCurve.Evaluate(1.0f);
			if (fadeColor)
				light.color = Color.Lerp(colors[i], fadeToColor, 1f);

		}
	}
	
}
