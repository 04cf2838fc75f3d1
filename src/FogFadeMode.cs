/*
 * Blends scene ambient light, camera fog, camera background colours and a colour-correction value
 * toward settings stored on this trigger when the player enters it. Each trigger pushes its
 * settings onto a stack shared by every instance. FogFade then interpolates from the live values
 * to whatever entry is on top of that stack over transitionTime. On exit, a revert-marked top
 * entry is popped, so the next fade heads back to the entry below; the bottom entry holds the
 * scene values captured at level load. Static flags let a new fade ask a running one to stop, and
 * it waits for that before starting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FogFadeMode : EventBase
{
	/// <summary>
	/// Snapshot of every value a fade touches. revertOnRemove is only set on entries pushed by a
	/// trigger, so the level-load default and the start-of-fade snapshot carry false.
	/// </summary>
	private struct FogSettings
	{
		public Color ambientColor;
		public Fog.FogMode fogMode;
		public Color fogColor;
		public Color fogEndColor;
		public float fogDensity;
		public float fogStartDistance;
		public float fogEndDistance;
		public bool revertOnRemove;
		public float ccLerp;
	} 

	[SerializeField]
	public Color ambientColor 			= Color.black;

	[SerializeField]
	public Fog.FogMode fogMode 			= Fog.FogMode.Exponential;

	[SerializeField]
	public Color fogColor 				= Color.black;

	[SerializeField]
	public Color fogEndColor 			= Color.black;

	[SerializeField, Range(0f, 1f)]
	public float fogDensity 			= 0.02f;

	[SerializeField]
	public float fogStartDist 			= 1f;

	[SerializeField]
	public float fogEndDist 			= 30f;

	[SerializeField]
	public float transitionTime 		= 1f;

	[SerializeField]
	public bool revertToPreviousOnExit	= false;	

	Camera mainCamera;

	public Fog fog {get;private set;}
	private ColorCorrectionEffect colorCorrectionEffect;
	/// <summary>
	/// Static, so shared by every instance: a fade started from one trigger is seen, and can be
	/// cancelled, from another.
	/// </summary>
	private static bool isCurrentlyFading 	= false;
	private static bool cancelCurrentFade 	= false;

	/// <summary>
	/// The bottom entry is the scene default pushed in OnLevelWasLoaded. The top entry is what the
	/// next fade moves toward.
	/// </summary>
	private static readonly Stack<FogSettings> fogStack = new Stack<FogSettings>();	//Works as a stack as well. First trigger will be the first one again.

	[SerializeField, Range(0f, 1f)]
	public float ccLerp;

	/// <summary>
	/// Rebuilds the stack from the live fog and colour-correction values, then clears both fade
	/// flags so a stale cancel request cannot kill the first fade. It reads fog, which OnEnable or
	/// RigChanged assigns.
	/// </summary>
	private void OnLevelWasLoaded (int levelID)
	{
		fogStack.Clear();
		FogSettings defaultSettings = new FogSettings()
		{
			ambientColor 		= RenderSettings.ambientLight,
			fogMode	 			= fog.fogMode,
			fogColor			= fog.fogStartColor,
			fogEndColor	 		= fog.fogEndColor,
			fogDensity 			= fog.fogDensity,
			fogStartDistance	= fog.fogStart,
			fogEndDistance 		= fog.fogEnd,
			ccLerp 				= AssetManager.MainCamera.transform.GetComponent<ColorCorrectionEffect>().ccLerp
		};

		fogStack.Push(defaultSettings);

		cancelCurrentFade = false;
		isCurrentlyFading = false;
	}

	void Start ()
	{
		// Seeds the stack when no level load has filled it yet; the level id argument is not used
		// by the method.
		if (fogStack.Count == 0)
			OnLevelWasLoaded(0);
	}

	void Awake ()
	{
		// When the rig changes, fog and colour correction are fetched again from whatever
		// AssetManager.MainCamera is at that point.
		Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
		gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
	}

	private void RigChanged (CameraRigReferences.RigState state)
	{
		mainCamera = AssetManager.MainCamera;
		fog 					= AssetManager.MainCamera.GetComponent<Fog>();	
		colorCorrectionEffect 	= AssetManager.MainCamera.transform.GetComponent<ColorCorrectionEffect>();
	}

	protected override void OnEnable ()
	{
		mainCamera = AssetManager.MainCamera;
		base.OnEnable();
		fog 					= AssetManager.MainCamera.GetComponent<Fog>();	
		colorCorrectionEffect 	= AssetManager.MainCamera.transform.GetComponent<ColorCorrectionEffect>();
	}

	/// <summary>
	/// Editor reset: fills the inspector fields from the live main camera so a new trigger starts
	/// from the current look.
	/// </summary>
	void Reset ()
	{
		ambientColor 	= RenderSettings.ambientLight;

		//Collect values
		fog 					= AssetManager.MainCamera.GetComponent<Fog>();
		colorCorrectionEffect 	= AssetManager.MainCamera.transform.GetComponent<ColorCorrectionEffect>();
		fogMode 		= fog.fogMode;
		fogColor 		= fog.fogStartColor;
		fogEndColor		= fog.fogStartColor;
		fogDensity		= fog.fogDensity;
		fogStartDist 	= fog.fogStart;
		fogEndDist 		= fog.fogEnd;
		ccLerp 			= colorCorrectionEffect.ccLerp;
		transitionTime 	= 1.0f;

		isCurrentlyFading = false;
	}

	protected override void PlayerEnteredTrigger ()
	{
		FogSettings fogSettings = new FogSettings()
		{
			ambientColor 		= ambientColor,
			fogMode	 			= fogMode,
			fogColor			= fogColor,
			fogEndColor 		= fogEndColor,
			fogDensity 			= fogDensity,
			fogStartDistance	= fogStartDist,
			fogEndDistance 		= fogEndDist,
			revertOnRemove 		= revertToPreviousOnExit,
			ccLerp 				= ccLerp
		};

		fogStack.Push(fogSettings);
		// If a fade is running, CancelAndFade has it stop first. Either way the fade that runs
		// reads the top of the stack, which is now this trigger's settings.
		StartCoroutine(isCurrentlyFading? CancelAndFade(): FogFade());
	}

	protected override void PlayerExitedTrigger ()
	{
		// Checks the top entry, which is not necessarily the one this trigger pushed. Peek on an
		// empty stack throws.
		if (fogStack.Peek().revertOnRemove)
		{
			fogStack.Pop();
			StartCoroutine(isCurrentlyFading? CancelAndFade(): FogFade());
		}
	}

	IEnumerator CancelAndFade ()
	{
		// Raises the shared cancel flag and yields each frame until the running FogFade sees it,
		// clears both flags and exits. Only then does the new fade start.
		cancelCurrentFade = true;
		while (isCurrentlyFading)
			yield return null;

		StartCoroutine(FogFade());
	}

	IEnumerator FogFade ()
	{
		isCurrentlyFading = true;

		// The start point is the live state rather than the previous stack entry, so a fade
		// cancelled halfway continues from wherever it stopped.
		var currentFogSettings 	= new FogSettings()
		{
			ambientColor 		= RenderSettings.ambientLight,
			fogMode	 			= fog.fogMode,
			fogColor			= fog.fogStartColor,
			fogEndColor	 		= fog.fogEndColor,
			fogDensity 			= fog.fogDensity,
			fogStartDistance	= fog.fogStart,
			fogEndDistance 		= fog.fogEnd,
			ccLerp 				= colorCorrectionEffect.ccLerp
		};

		var newFogTarget 		= fogStack.Peek();
		
		fog.enabled 			= true;	//Always start out with true, no matter what tye of fog mode we want.	
		// Fog mode is a discrete value, so it switches at the start of the fade rather than
		// blending.
		fog.fogMode 			= newFogTarget.fogMode;

		float startTime = Time.time;
		float endTime = startTime + transitionTime;
		float t = 0.0f;
		
		while (Time.time < endTime)
		{
			if (cancelCurrentFade)
			{
				isCurrentlyFading = false;
				cancelCurrentFade = false;
				yield break;
			}

			// Adds this frame's share of the transition. With transitionTime 2 and a 0.02 s frame,
			// t grows by 0.01 and nears 1 after two seconds. t may pass 1 slightly on the last
			// frame, but Lerp clamps it.
			t += 1.0f / (transitionTime / Time.deltaTime);
			
			RenderSettings.ambientLight 	= Color.Lerp(currentFogSettings.ambientColor, newFogTarget.ambientColor, t);
			fog.fogStartColor 				= Color.Lerp(currentFogSettings.fogColor, newFogTarget.fogColor, t);
			fog.fogEndColor 				= Color.Lerp(currentFogSettings.fogEndColor, newFogTarget.fogEndColor, t);
			AssetManager.MainCamera.backgroundColor 	= fog.fogEndColor;
			AssetManager.SecondaryCamera.backgroundColor 	= fog.fogEndColor;
			if(Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.TPS)
			{
				mainCamera.backgroundColor			= fog.fogEndColor;
			}
			fog.fogDensity 					= Mathf.Lerp(currentFogSettings.fogDensity, newFogTarget.fogDensity, t);
			fog.fogStart 					= Mathf.Lerp(currentFogSettings.fogStartDistance, newFogTarget.fogStartDistance, t);
			fog.fogEnd 						= Mathf.Lerp(currentFogSettings.fogEndDistance, newFogTarget.fogEndDistance, t);
			colorCorrectionEffect.ccLerp 	= Mathf.Lerp(currentFogSettings.ccLerp, newFogTarget.ccLerp, t);
			
			yield return null;
		}
		
		// Writes the exact target values after the loop, so the end state does not depend on how
		// close t got to 1.
		RenderSettings.ambientLight 	= newFogTarget.ambientColor;
		fog.fogStartColor 				= newFogTarget.fogColor;
		fog.fogEndColor 				= newFogTarget.fogEndColor;
		AssetManager.MainCamera.backgroundColor 	= fog.fogEndColor;
		AssetManager.SecondaryCamera.backgroundColor 	= fog.fogEndColor;
		if(Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.TPS)
		{
			mainCamera.backgroundColor			= fog.fogEndColor;
		}
		fog.fogDensity 					= newFogTarget.fogDensity;
		fog.fogStart 					= newFogTarget.fogStartDistance;
		fog.fogEnd 						= newFogTarget.fogEndDistance;
		colorCorrectionEffect.ccLerp 	= newFogTarget.ccLerp;

		// Clearing the flag lets a waiting CancelAndFade go ahead, and lets the next enter or exit
		// start FogFade directly.
		isCurrentlyFading = false;
	}
}
