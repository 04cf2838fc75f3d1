/*
 * Loads another scene when the player enters the trigger. It can fade the screen to a color with a
 * localized loading texture, then fade it back out in the new scene. OnTriggerEnter runs either
 * LoadLevel directly or FadeCameraAndLoad. That coroutine keeps this object alive across the load,
 * reverses fadeDirection and waits until DrawLoadingScreen has brought alpha back to zero before
 * cleaning up. DrawLoadingScreen is reached through OnGUI or OnVRGUI once drawGUI is set.
 */
using UnityEngine;
using System.Collections;

public class LoadLevelFade : VRGUI
{
	[System.Serializable]
	public class FadeSettings
	{
		public Color colorToFadeTo;
		public float fadeTime;
		public float fadeOutTime = 3f;
	}

	[SerializeField]
	private string levelToLoad;
	[SerializeField]
	private bool savePreviousLevelName = true;
	[SerializeField]
	private bool useFadeScreen = true;
	[SerializeField]
	private bool fadeBeforeLoad;
	/// <summary>
	/// 1 fades in to the color, and -1 fades back out after loading.
	/// </summary>
	private float fadeDirection = 1;
	[SerializeField]
	FadeSettings fadeSettings;
	[SerializeField]
	Texture2D loadingScreen;
	[SerializeField]
	LoadLevelLocalizedAssets loadingTextAssets;
	[SerializeField]
	PlayerAudioSource soundToPlayWhileLoading;
	
	/// <summary>
	/// Counts draw calls in which the active language differs from prevLanguage; the shown text
	/// switches only once the count reaches 10.
	/// </summary>
	int changedLanguageBuffer;
	string prevLanguage;

	Texture2D backgroundTexture;
	
	bool drawGUI = false;

	float alpha = 0;
	float alphaText = 0;
	
	Rigidbody player;
	
	bool hasPlayerEnteredTrigger = false;

	void OnEnable ()
	{
		base.OnEnable ();
		// A 1x1 texture in the fade color, which DrawLoadingScreen stretches over the whole
		// screen.
		backgroundTexture = new Texture2D(1, 1);
		backgroundTexture.name = "LoadLevelFade background texture";
		backgroundTexture.SetPixel(0, 0, fadeSettings.colorToFadeTo);
		backgroundTexture.Apply();
		player = AssetManager.Player.GetComponent<Rigidbody>();
		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
	}


	void OnTriggerEnter (Collider collider)
	{
			// Fires once per instance, and only for the player's rigidbody cached in OnEnable.
			if (hasPlayerEnteredTrigger || collider.attachedRigidbody != player)
			{
				return;
			}
			hasPlayerEnteredTrigger = true;
			if (soundToPlayWhileLoading != null)
			{
				// Kept across the load so the loading sound keeps playing into the next scene.
				DontDestroyOnLoad(soundToPlayWhileLoading);
				soundToPlayWhileLoading.PlayAll(false);
			}
			if (fadeBeforeLoad)
			{
				StartCoroutine(FadeCameraAndLoad());
			}
			else
			{
				LoadLevel();
			}
	}

	void OnGUI ()
	{
		if (!drawGUI)
			return;

		if (Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.CameraRigState.FirstPersonKinect)
		{
			base.OnGUI();
		}
		else
		{
			DrawLoadingScreen();
		}
	}
	
	public override void OnVRGUI()
	{
		DrawLoadingScreen();
	}

		void Update ()
		{

		}

		void DrawLoadingScreen ()
		{

				// Frames of 0.2 s or longer are skipped so that a long loading frame does not jump
				// the fade. Example: fadeTime 2 and a 0.05 s frame give +0.025 per frame, reaching
				// full opacity in about 2 s.
				if (useFadeScreen && TimeUtility.UnscaledDeltaTime < 0.2f)
				{
						alpha += (1f / fadeSettings.fadeTime) * TimeUtility.UnscaledDeltaTime * fadeDirection;
						alpha = Mathf.Clamp01 (alpha);
				}
				GUI.color = new Color (1f, 1f, 1f, alpha);
				Rect plane = new Rect (0, 0, Screen.width, Screen.height);
				GUI.DrawTexture (plane, backgroundTexture, ScaleMode.StretchToFill);

				// The text is drawn only while the background is fully opaque, so during the
				// fade-out it vanishes as soon as alpha drops below 1.
				if (alpha < 1f)
						return;

				string currentLanguage = LocalizationManager.ActiveLanguage.language;
				
				if (string.IsNullOrEmpty(prevLanguage))
						prevLanguage = currentLanguage;
						
				if(prevLanguage != currentLanguage)
				{
						changedLanguageBuffer++;
						
						if (changedLanguageBuffer >= 10)
						{
								prevLanguage = currentLanguage;
						}
						else
						{
								currentLanguage = prevLanguage;
						}
				}
				
				LoadLevelLocalizedAssets.LoadingText[] loadingTexts = loadingTextAssets.GetLoadingTexts ();

				for (int i = 0; i < loadingTexts.Length; i++)
				{
						if (loadingTexts [i].language.CompareTo (currentLanguage) == 0)
						{
								if (useFadeScreen && TimeUtility.UnscaledDeltaTime < 0.2f)
								{
										alphaText += (1f / fadeSettings.fadeTime) * TimeUtility.UnscaledDeltaTime * fadeDirection;
										alphaText = Mathf.Clamp01 (alphaText);
								}
								GUI.color = new Color (1f, 1f, 1f, alphaText);
								Texture2D langTexture = loadingTexts [i].loadingText;
								// Centered on screen using integer halves of the screen and
								// texture sizes.
								Rect rect = new Rect (Screen.width / 2 - langTexture.width / 2, Screen.height / 2 - langTexture.height / 2, langTexture.width, langTexture.height);

								GUI.DrawTexture (rect, langTexture);
								break;
						}
				}
		}

	IEnumerator FadeCameraAndLoad()
	{
		GameManager.SystemState prevGameState = GameManager.State;
		GameManager.State = GameManager.SystemState.SceneLoading;
		SpawnManager.GodMode = true;
		drawGUI = true;
		transform.parent = null;
		// The component, its object and guiRenderPlane must survive LoadLevel so that the fade-out
		// can run in the new scene.
		DontDestroyOnLoad(this);
		DontDestroyOnLoad(gameObject);
		DontDestroyOnLoad(guiRenderPlane);
		if (useFadeScreen)
		{
				AudioManager.FinalFadeDown(fadeSettings.fadeTime);
				yield return new WaitForSeconds(fadeSettings.fadeTime);
		}
		// With the fade screen on, this is the second wait, so the total delay before loading is
		// twice fadeTime.
		yield return new WaitForSeconds(fadeSettings.fadeTime);
		
		LoadLevel();
		fadeDirection = -1;
		fadeSettings.fadeTime = fadeSettings.fadeOutTime;
		
		// Fade down the audio source.
		// Make sure to do this after the call to LoadLevel as everything is destroyed!!!
		if (soundToPlayWhileLoading != null)
		{
			soundToPlayWhileLoading.FadeDownAll (fadeSettings.fadeTime,0,true,false);		
		}
		
		yield return new WaitForSeconds(fadeSettings.fadeTime);
		// Waits for DrawLoadingScreen to bring alpha down to zero, since the timed wait above does
		// not ensure it.
		while (alpha > 0)
		{
			yield return null;
		}
		GameManager.State = prevGameState;
		
		Destroy(gameObject);
		
		Destroy(guiRenderPlane);

		if (soundToPlayWhileLoading != null)
		{
			Destroy(soundToPlayWhileLoading.gameObject);
		}
	}

	void Save()
	{
		if (savePreviousLevelName)
		{
			GameProgress.currentProgress.CompleteCurrentLevel();
			GameFileSerializer.SaveCurrentGame();
		}
		else
		{
			Debug.LogWarning("Not saving previous level name!!!", this);
		}
	}

	void LoadLevel()
	{
		Debug.Log ("Starting to save");
		
		// Progress is saved before the scene change begins.
		Save();
		
		Debug.Log ("Save done");
		
			if ( Application.loadedLevelName == "LevelHub" )
			{
				Application.LoadLevel(levelToLoad);
			}
			else
			{
				Application.LoadLevel(levelToLoad);
			
				Debug.Log ("Load level called");
			}
	}
}
