/*
 * Ends the level the first time the player's rigidbody enters the trigger. It can keep a sound
 * alive across the scene change, and it parents a whiteout plane to the camera. It then either
 * saves and loads levelToLoad at once or runs FadeAndLoad. FadeAndLoad locks the player, turns on
 * drawGUI so each GUI pass raises the plane material's alpha, and plays two subtitles, waiting for
 * each to finish. It then fades audio, loads the level, reverses the fade and finally destroys the
 * objects it kept across the load. DontDestroyOnLoad on this component and the GUI plane keeps the
 * coroutine running after the new scene loads.
 */
using UnityEngine;
using System.Collections;

public class Level06Event_End : VRGUI {
	[SerializeField] private string levelToLoad = "_Credits";
	[SerializeField] private bool savePreviousLevelName = true;
	[SerializeField] private bool fadeBeforeLoad = false;
	[SerializeField] private FadeSettings fadeSettings;

	[SerializeField] private string subtitleFather1 = "VA_06_Father_05";
	[SerializeField] private string subtitleFather2 = "VA_06_Father_06";

	[SerializeField] private PlayerAudioSource soundToPlayWhileLoading;

	/// <summary>
	/// A value of +1 makes DrawLoadingScreen fade in and -1 makes it fade out; FadeAndLoad flips it
	/// after loading.
	/// </summary>
	float fadeDirection = +1.0f; 
	
	Texture2D backgroundTexture;
	bool drawGUI = false;
	float alpha = 0.0f;  
	
	Rigidbody player;
	
	bool hasPlayerEnteredTrigger = false;  
	
	[System.Serializable]
	public class FadeSettings
	{
		public float fadeTime;
		public MeshRenderer fadeoutPlane;
		[HideInInspector] public Material fadeoutMaterial;
	}
	
	void OnEnable()
	{
		base.OnEnable ();

		if(fadeSettings.fadeoutPlane == null)
		{
			fadeSettings.fadeoutPlane = UnityEngine.GameObject.Find ("Ending Whiteout Plane").GetComponent<MeshRenderer>();
		}
		
		// This is the shared material, so colour changes apply to every renderer that uses it.
		fadeSettings.fadeoutMaterial = fadeSettings.fadeoutPlane.sharedMaterial;

		// Starts the plane fully transparent because alpha begins at 0.
		fadeSettings.fadeoutMaterial.color = new Color (1,1,1,alpha);
		
		player = AssetManager.Player.GetComponent<Rigidbody>();  
		ReferenceVerifier.VerifyAllReferences<Level06Event_End>(this, ReferenceVerifier.VariableMode.ShownInInspector); 
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if (hasPlayerEnteredTrigger)
			return;
		
		if (collider.attachedRigidbody != player)
			return;

		hasPlayerEnteredTrigger = true;

		if(soundToPlayWhileLoading != null)
		{
			// Keeps the sound object alive through the scene load so it can keep playing and be
			// faded down afterwards.
			DontDestroyOnLoad (soundToPlayWhileLoading);
			soundToPlayWhileLoading.PlayAll();
		}

		if (fadeBeforeLoad)
			StartCoroutine(FadeAndLoad());
		else
			LoadLevel();

		PlaceFadeoutPlaneInFrontOfCamera();
	}
	
	void OnGUI()
	{
		if (drawGUI == false)
			return;
		
		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.CameraRigState.VR)
			DrawLoadingScreen();
		else
			base.OnGUI ();
	}

	public override void OnVRGUI()
	{
		DrawLoadingScreen();
	}

	void DrawLoadingScreen()
	{
		// The alpha step per call is deltaTime / fadeTime. With fadeTime 2 and a 60 fps frame it
		// moves by about 0.0083, reaching 1 after about 2 seconds of calls, then the clamp holds
		// it.
		alpha += (1 / fadeSettings.fadeTime) * Time.deltaTime * fadeDirection;
		alpha = Mathf.Clamp01(alpha);
		
		GUI.color = new Color (1,1,1,alpha);

		fadeSettings.fadeoutMaterial.color = GUI.color;
	}
	
	private IEnumerator FadeAndLoad()
	{
		SpawnManager.GodMode = true;
		CustomAnimation.DisablePlayerMovement ();
		CustomAnimation.DisableCameraMovement ();

		drawGUI = true;

		Singleton<CrosshairRenderer>.Instance.enabled = false;

		// Without this the coroutine would end when the level unloads, and the fade-out and
		// cleanup steps would never run.
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(guiRenderPlane);

		yield return 3f;

		ScreenTextManager.PostToScreen(subtitleFather1, AssetManager.Player.transform, false, 0, false, false);  

		yield return StartCoroutine (ScreenTextManager.WaitForScreenTextToFinish (subtitleFather1, PostToScreenType.Subtitle));  
			
		ScreenTextManager.PostToScreen(subtitleFather2, AssetManager.Player.transform, false, 0, false, false);  

		yield return StartCoroutine (ScreenTextManager.WaitForScreenTextToFinish (subtitleFather2, PostToScreenType.Subtitle));  

		PersistentSingleton<TrophiesPS4>.Instance.UnlockTrophy(TrophiesPS4.TrophyIndex.CompletedAmongTheSleep);
		AudioManager.FinalFadeDown(fadeSettings.fadeTime);

		yield return new WaitForSeconds (fadeSettings.fadeTime);
		
		// LoadLevel runs mid-coroutine. The steps after it rely on this object surviving the load
		// to fade the plane back out and clean up.
		LoadLevel();	
		
		fadeDirection = -1.0f;
		
		if(soundToPlayWhileLoading != null)
			soundToPlayWhileLoading.FadeDownAll(fadeSettings.fadeTime);

		yield return new WaitForSeconds (fadeSettings.fadeTime);

		// Removes the objects that DontDestroyOnLoad kept alive, after the fade-out wait.
		Destroy(gameObject);
		Destroy (guiRenderPlane);

		if(soundToPlayWhileLoading != null)
			Destroy(soundToPlayWhileLoading.gameObject);
	}
	
	void PlaceFadeoutPlaneInFrontOfCamera()
	{
		fadeSettings.fadeoutPlane.transform.parent = AssetManager.MainCamera.transform;
		// Parented to the camera 0.1 units ahead with no rotation, so the plane stays in front of
		// the view wherever the player looks.
		fadeSettings.fadeoutPlane.transform.localPosition = new Vector3(0, 0, 0.1f);
		fadeSettings.fadeoutPlane.transform.localScale = new Vector3(2, 2, 1);
		fadeSettings.fadeoutPlane.transform.localRotation = Quaternion.identity;
	}  
	
	void Save()
	{
		if (savePreviousLevelName)
		{
			GameProgress.currentProgress.CompleteCurrentLevel();
			GameFileSerializer.SaveCurrentGame();
		}
		else
			Debug.LogWarning("Not saving previous level name!!!", this);
	}
	
	void LoadLevel()
	{
		Save();
		Application.LoadLevel(levelToLoad);
	}
}
