/*
 * Runs the main menu as an IMGUI screen that can be drawn flat or, through the VRGUI base, on a VR
 * surface; both paths end in DrawGUI. Start loads or creates the single "profile" save, builds a
 * table of background scenes and camera anchors, and shows the current level behind the menu.
 * Gamepad and keyboard focus is a number: each frame currentlyDrawingControl counts the selectable
 * controls as they are drawn, and the control whose count equals focusedControl is highlighted and
 * can be activated. Picking a level fades to black, hides the menu and starts LoadLevelAsync,
 * which shows a per-language loading screen and holds scene activation until a key is pressed.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InControl;
using Object = UnityEngine.Object;
using UnityEngine.Serialization;


public class MainMenu : VRGUI
{

	public GUISkin skin;
	public Texture logoSplash;
	[SerializeField] private GameObject gammaImageRendererPrefab;
	/// <summary>
	/// Focus index saved when the options menu opens, restored by SetOptionsFocus.
	/// </summary>
	int displayOptionsFocus;
	[SerializeField] private SettingsMenu settingsMenu;
	/// <summary>
	/// Start fades in over twice this (2 s); FadeToBlackAndHideGUI fades out over 1 s after
	/// cameraFadeDelay, so the screen is black 1.1 s after a choice, which is the delay every
	/// LoadLevelAsync call uses.
	/// </summary>
	private const float cameraFadeDuration = 1f;
	private const float cameraFadeDelay = 0.1f;
	/// <summary>
	/// Scene names passed to CanStreamedLevelBeLoaded and LoadLevelAsync, and also used as menu
	/// localization keys.
	/// </summary>
	private const string levelMuseumName = "LevelMuseum";
	private const string levelDLCName = "LevelDLC";
	private const string level00Name = "Level00";
	private const string level01Name = "Level01";
	private const string level02Name = "Level02";
	private const string level03Name = "Level03";
	private const string level04Name = "Level04";
	private const string level06PreName = "Level06_pre";
	private const string levelCreditsName = "_Credits";
	private const string PajamaButton = "pajamaButton";
	private const string ButtonAlignLeft = "buttonAlignLeft";
	private const string ButtonAlignCenter = "buttonAlignCenter";
	private const string XboxProfileName = "xboxProfileName";
    private const string ArabicLevelSelectionButton = "ArabicLevelSelectionButton";
	private bool showLevelSelection;
	/// <summary>
	/// Only FadeToBlackAndHideGUI writes this, setting it to false, so once a level is chosen the
	/// buttons and gamepad hints stop drawing.
	/// </summary>
	private bool renderGUI = true;

	/// <summary>
	/// Replaced in LoadLevelAsync by the screen chosen for the language and controller;
	/// FormerlySerializedAs keeps data serialized under the old field name.
	/// </summary>
	[SerializeField]
	[FormerlySerializedAs("loadingScreen")]
	Texture2D _loadingScreen;
	[SerializeField]
	LoadingScreen[] loadingScreens;
	[SerializeField]
	Texture2D loadingText;
	[SerializeField]
	Texture2D finishedLoadingText;
	[SerializeField]
	Texture2D blackPixel;
	[SerializeField]
	Vector2 loadingTextPosition = new Vector2(0.5f, 0.1f);
	[SerializeField]
	Vector2 levelButtonSize = new Vector2(100, 30);
	[SerializeField]
	Vector2 menuButtonPosition01 = new Vector2(0.3f, 0.4f);
	[SerializeField]
	Vector4 _pajamaRectValues = new Vector4(0.75f,0.75f,128,128);

	/// <summary>
	/// Alpha of the full-screen black drawn first in DrawGUI; LevelCrossFade drives it and
	/// SetCurrentLevel only swaps background scenes once it reaches 1.
	/// </summary>
	float fadeAmount;

	LevelCameraController cameraController;
	Transform cameraAnimator;
	Animation cameraAnimatorAnimation;
	AsyncOperation asyncLoading;
	bool isLoadingLevel;
	/// <summary>
	/// Latched by DrawGUI once the continue text is shown and a key is pressed; LoadLevelAsync
	/// reads it to let the scene activate.
	/// </summary>
	bool anyKeyPressed;
	bool showContinueGameText;
	/// <summary>
	/// Starts false, so the splash branch in DrawGUI only runs if this is set elsewhere.
	/// </summary>
	bool splashEnabled = false;
	bool showNewGameConfirmation = false;
	bool showFullscreenDlcWarning = false;
	/// <summary>
	/// One-based index of the focused control, matched against currentlyDrawingControl as controls
	/// draw.
	/// </summary>
	int focusedControl = 1;
	/// <summary>
	/// Focus held by the level selection button when the list opened, restored when the list is
	/// backed out of.
	/// </summary>
	int levelSelectFocus = 0;
	/// <summary>
	/// Tells a running LevelCrossFade to restart from its current amount instead of starting a
	/// second coroutine.
	/// </summary>
	bool levelFadeRestart;
	bool levelFadeIsRunning;
    
    // Scene Lighting Root References
    [SerializeField] private GameObject level00SceneRoot;
    [SerializeField] private GameObject level01SceneRoot;
    [SerializeField] private GameObject level02SceneRoot;
    [SerializeField] private GameObject level03SceneRoot;
    [SerializeField] private GameObject level04SceneRoot;
    [SerializeField] private GameObject level06PreSceneRoot;
    [SerializeField] private GameObject levelHubSceneRoot;

	/// <summary>
	/// While true, DrawGUI draws only the warning text and returns; DisableProfileWarning clears it
	/// after 5 s.
	/// </summary>
	private bool showProfileWarning = false;
	private bool showMismatchWarning = false;

	/// <summary>
	/// Pairs a background level with its camera anchor and scene root.
	/// </summary>
	private class LevelInfo
	{
		public Transform cameraParent;
		public Transform cameraParentVR;
		public GameObject sceneRoot;

		/// <summary>
		/// Also makes a sibling "VR" anchor at the same local position that keeps only the parent's
		/// yaw, so the VR view stays level: a parent at euler (20, 90, 5) gives (0, 90, 0).
		/// </summary>
		public LevelInfo(Transform cameraParent, GameObject sceneRoot)
		{
			this.cameraParent = cameraParent;
			this.sceneRoot = sceneRoot;
			cameraParentVR = new GameObject(cameraParent.name + " VR").transform;
			cameraParentVR.parent = cameraParent.parent;
			cameraParentVR.localPosition = cameraParent.localPosition;
			cameraParentVR.eulerAngles = new Vector3(0f, cameraParent.eulerAngles.y, 0f);
		}
	}

	[Serializable]
	public class LoadingScreen
	{
		public string language;
		public Texture2D loadingScreenKeyboard;
		public Texture2D loadingScreenPS4;
		public Texture2D loadingScreenXboxOne;
		public Texture2D loadingText;
		public Texture2D finishedLoadingText;
		public Texture2D finishedLoadingTextPS4;
		public Texture2D finishedLoadingTextXbox;
	}

	/// <summary>
	/// LevelDlc reuses the Level01 anchor and root; Credits has no entry and SetCurrentLevel maps
	/// it to Level06Pre.
	/// </summary>
	Dictionary<GameLevel, LevelInfo> levelInfo;

	/// <summary>
	/// prevSelectedLevel is the level whose scene is shown; nextSelectedLevel is the one waiting
	/// for the cross fade to go black.
	/// </summary>
	GameLevel prevSelectedLevel;
	GameLevel nextSelectedLevel;
	/// <summary>
	/// Fade-in and fade-out time passed to LevelCrossFade, set to 0.75 s per selection.
	/// </summary>
	float bgLevelFade;
	/// <summary>
	/// Reset to 0 at each DrawGUI pass and incremented per selectable control, so after a full pass
	/// it holds the count of those controls, the wrap bound MenuNavigation uses.
	/// </summary>
	int currentlyDrawingControl;
	/// <summary>
	/// Makes the first SetCurrentLevel parent the camera even if that scene root was already
	/// active.
	/// </summary>
	bool cameraFixedOnce;
	/// <summary>
	/// MenuNavigation only wraps focus past the last control once this exceeds 1 s.
	/// </summary>
	float timeSinceMenuOpened;

	Camera camera;

	GameFileSerializer.Profile _profile;
	/// <summary>
	/// The object iTween's camera fade creates, looked up by name and cached; its texture alpha
	/// dims the menu in OnGUI.
	/// </summary>
	GameObject tweenObject;
	/// <summary>
	/// Latches an analog stick tilt so it moves focus one step; cleared when both axes return
	/// inside 0.09.
	/// </summary>
	bool dPadMovementInMenu;

	/// <summary>
	/// Static, so the value is shared across every MainMenu instance.
	/// </summary>
	public static bool displayOptions = false;

	public SettingsMenu SettingsMenu
	{
		get { return settingsMenu; }
	}

    /// <summary>
    /// Gets a reference to the current game state being managed in the profile.
    /// </summary>
    private GameStateSerializer SelectedProfile
    {
        get { return _profile.loadedSerializer; }
    }

	void Start()
	{
		// Order matters: DoProfileCheck sets GameProgress.currentProgress before the current level
		// is read, and levelInfo must exist before SetCurrentLevel uses it.
		OnScreenLog.Add("Main Menu Start");
		OnScreenLog.Add("================");

		timeSinceMenuOpened = 0f;
		levelInfo = new Dictionary<GameLevel, LevelInfo>
		{
			{ GameLevel.Level00, new LevelInfo(Find.ByName<Transform>("Camera Parent Level00"), level00SceneRoot) },
			{ GameLevel.Level01, new LevelInfo(Find.ByName<Transform>("Camera Parent Level01"), level01SceneRoot) },
			{ GameLevel.Level02, new LevelInfo(Find.ByName<Transform>("Camera Parent Level02"), level02SceneRoot) },
			{ GameLevel.Level03, new LevelInfo(Find.ByName<Transform>("Camera Parent Level03"), level03SceneRoot) },
			{ GameLevel.Level04, new LevelInfo(Find.ByName<Transform>("Camera Parent Level04"), level04SceneRoot) },
			{ GameLevel.Level06Pre, new LevelInfo(Find.ByName<Transform>("Camera Parent Level06Pre"), level06PreSceneRoot) },
			{ GameLevel.LevelHub, new LevelInfo(Find.ByName<Transform>("Camera Parent LevelHub"), levelHubSceneRoot) },
			{ GameLevel.LevelDlc, new LevelInfo(Find.ByName<Transform>("Camera Parent Level01"), level01SceneRoot) },
		};

		cameraFixedOnce = false;

		cameraAnimator = GameObject.Find("Camera Animator").transform;
		cameraAnimatorAnimation = cameraAnimator.GetComponent<Animation>();

		LocalizationManager.SetMenu("Menu");

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);

		cameraController = Find.FirstInScene<LevelCameraController>();

		settingsMenu.mainMenuReference = this;

		iTween.CameraFadeAdd();
		iTween.CameraFadeFrom(iTween.Hash("amount", 1, "time", cameraFadeDuration * 2.0f, "delay", 0.0f));

		DoProfileCheck(true);

		GameLevel currentLevel = GameProgress.currentProgress.currentLevel;
		int currentLevelIndex = LevelNameConverter.GameLevelToLevelIndex(currentLevel);
		// An index of 0 or below is raised to 1, so the check after it always passes and the
		// background shows the level at index 1 instead.
		if(currentLevelIndex <= 0)
			currentLevelIndex = 1;

		if(currentLevelIndex > 0)
		{
			GameLevel level = LevelNameConverter.LevelIndexToGameLevel(currentLevelIndex);
			// forceLevel skips the cross fade so the scene and camera are set on the first frame.
			SetCurrentLevel(level, true);
		}

		SetInitialFocus();
	}

	/// <summary>
	/// The PlayerPrefs key "profile" picks load or create; either path makes the profile's progress
	/// the global one and applies its settings, and a new profile is saved at once so the key
	/// exists next time. The success argument is not read.
	/// </summary>
	void DoProfileCheck(bool success)
	{
		OnScreenLog.Add("Do Profile Check");
		
		string profileName = "profile";

		OnScreenLog.Add("Profile: " + profileName);
		if(PlayerPrefs.HasKey(profileName))
		{
			OnScreenLog.Add("Loading profile");
			GameFileSerializer.Profile getProfile = GameFileSerializer.LoadProfile(profileName);
			GameProgress.currentProgress = getProfile.loadedSerializer.dataToSerialize.gameProgress;
			getProfile.loadedSerializer.LoadSettings();
			_profile = getProfile;
		}
		else
		{
			OnScreenLog.Add("Creating new profile");
			GameFileSerializer.Profile profile = GameFileSerializer.CreateNewProfile(profileName);
			GameProgress.currentProgress = profile.loadedSerializer.dataToSerialize.gameProgress;
			profile.loadedSerializer.LoadSettings();
			GameFileSerializer.SaveCurrentGame();
			_profile = profile;
		}
	}

	IEnumerator DisableProfileWarning()
	{
		yield return new WaitForSeconds(5f);
		showProfileWarning = false;
	}

	/// <summary>
	/// Eases fadeAmount from its start value up to intensity over inTime with a quarter sine,
	/// holds, then eases back to 0 over outTime; the coroutine ends with fadeAmount at 0. With
	/// 0.75/0.1/0.75 the middle branch never runs; the hold comes from the clamp in the last
	/// branch.
	/// </summary>
	IEnumerator LevelCrossFade(float inTime, float pauseTime, float outTime, float intensity = 1.0f)
	{
		levelFadeIsRunning = true;
		float startAmount = fadeAmount;
		float time = 0.0f;
		float totalTime = inTime + pauseTime + outTime;
		while(time < totalTime)
		{
			time += Time.deltaTime;

			if(time < inTime)
			{
				fadeAmount = Mathf.Lerp(startAmount, intensity, Mathf.Sin(Mathf.Clamp01((time) / inTime) * Mathf.PI * 0.5f));
			}
			else if(time < outTime)
			{
				fadeAmount = intensity;
			}
			else
			{
				// At time 1.225 with the 0.75/0.1/0.75 call: (1.225 - 0.85) / 0.75 = 0.5, 1 - 0.5
				// = 0.5, sin(0.25π) ≈ 0.707 of intensity. During the pause the ratio is negative,
				// clamps to 1 and gives full intensity.
				fadeAmount = Mathf.Lerp(0.0f, intensity, Mathf.Sin(Mathf.Clamp01(1.0f - (time - inTime - pauseTime) / outTime) * Mathf.PI * 0.5f));
			}

			yield return null;

			// Checked after the yield so a new selection made this frame restarts the fade from
			// the current amount.
			if(levelFadeRestart)
			{
				levelFadeRestart = false;
				time = 0.0f;
				startAmount = fadeAmount;
			}
		}

		fadeAmount = 0;
		levelFadeIsRunning = false;
	}

	/// <summary>
	/// Update calls this every frame while the level list is open, so a fade starts only when the
	/// level differs from both the shown and the pending one. Unforced calls return until the
	/// overlay is fully black, and the swap then happens behind it.
	/// </summary>
	void SetCurrentLevel(GameLevel level, bool forceLevel = false)
	{
		if(Debug.isDebugBuild)
			Debug.Log("Setting current level to " + level);

		if(level != prevSelectedLevel && !forceLevel && nextSelectedLevel != level)
		{
			nextSelectedLevel = level;
			bgLevelFade = 0.75f;

			if(levelFadeIsRunning)
			{
				levelFadeRestart = true;
			}
			else
			{
				StartCoroutine(LevelCrossFade(bgLevelFade, cameraFadeDelay, bgLevelFade));
			}
		}
		if(fadeAmount < 1.0f && !forceLevel)
		{
			return;
		}

		prevSelectedLevel = level;
		nextSelectedLevel = level;
		if(level == GameLevel.Credits)
		{
			level = GameLevel.Level06Pre;
		}
		// Any level other than Credits that has no entry throws KeyNotFoundException here.
		LevelInfo info = levelInfo[level];

		bool wasActive = info.sceneRoot.activeSelf;
		foreach(KeyValuePair<GameLevel, LevelInfo> kvp in levelInfo)
		{
			GameObject sceneRoot = kvp.Value.sceneRoot;
			if(sceneRoot != info.sceneRoot && sceneRoot.activeSelf)
			{
				sceneRoot.SetActive(false);
			}
		}
		if(!info.sceneRoot.activeSelf)
		{
			info.sceneRoot.SetActive(true);
		}

		// The camera is moved only when the chosen root had to be activated, so switching between
		// two levels that share a root, such as Level01 and LevelDlc, keeps the camera animation
		// where it is.
		if(!wasActive || !cameraFixedOnce)
		{
			cameraFixedOnce = true;
			Transform cameraParent = info.cameraParent;

			cameraAnimator.parent = cameraParent;
			cameraAnimatorAnimation.enabled = true;
			cameraAnimator.localPosition = Vector3.zero;
			cameraAnimator.localRotation = Quaternion.identity;

		}

		SetFog(level);
	}

	private void SetFog(GameLevel g)
	{
		// The early return compares the raw enum name before it is mapped below. Level06Pre
		// becomes the "Level06_pre" override and Level00 uses the Level01 one.
		string fogName = g.ToString();

		if(cameraController == null)
			cameraController = Find.FirstInScene<LevelCameraController>();
		
		if(fogName == cameraController.overrideLevel)
			return;

		if(fogName == "Level06Pre")
		{
			fogName = level06PreName;
		}

		if(fogName == level00Name)
		{
			fogName = level01Name;
		}

		if(cameraController)
		{
			if(!string.IsNullOrEmpty(fogName))
			{
				cameraController.SetOverrideLevel(fogName);
			}
			else
			{
				cameraController.SetOverrideLevel(level01Name);
			}
		}
	}

	/// <summary>
	/// Frees the cursor and caches the main camera; settingsMenu is initialized here with the gamma
	/// prefab before any drawing happens.
	/// </summary>
	void OnEnable()
	{
		base.OnEnable();
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
		settingsMenu.Init(gammaImageRendererPrefab);
		GameManager.State = GameManager.SystemState.IngameMenu;
		ReferenceVerifier.VerifyAllReferences( this, ReferenceVerifier.VariableMode.ShownInInspector);
		camera = AssetManager.MainCamera;
		
	}

	void OnDisable()
	{
		base.OnDisable();
	}

	private void Update()
	{
		timeSinceMenuOpened += Time.deltaTime;

		// Escape is ignored while the settings menu is binding a key or adjusting gamma, so that
		// key press is not taken as closing the menu.
		bool preventEsc = settingsMenu.IsBindingKey || settingsMenu.IsAdjustingGamma;
		if(!preventEsc && Input.GetKey(KeyCode.Escape))
		{
			displayOptions = false;
			showLevelSelection = false;
		}

		GameProgress progress = GameProgress.currentProgress;
		if(showLevelSelection)
		{
			bool hasProgress = HasMadeProgress();
			int levelCount = hasProgress ? 6 : 5;
			// Turns focus into a level index: with progress levelCount is 6, so focus 9 gives 9 -
			// 7 = 2, the inverse of SetCurrentGameLevelFocus. Only levels that are completed or
			// current are previewed.
			int focusNum = focusedControl - (levelCount + 1);
			if(focusNum < 0)
				focusNum = 0;

			if(focusNum >= 0)
			{
				GameLevel level = LevelNameConverter.LevelIndexToGameLevel(focusNum);
				if(progress.persistentCompletedMainLevels.Contains(level) || progress.completedMainLevels.Contains(level) || progress.currentLevel == level)
				{
					SetCurrentLevel(level);
				}
			}
		}

		// Forced to 1 every frame, so the menu's time-based code runs at normal speed.
		Time.timeScale = 1.0f;

		if(displayOptions)
		{
			settingsMenu.Update();
		}
	}

	private void OnGUI()
	{
		if(tweenObject == null)
		{
			tweenObject = GameObject.Find("iTween Camera Fade");
		}
		if(tweenObject != null)
		{
			Color newColor = GUI.color;
			// Menu alpha is 0.8 minus the camera fade's alpha: 0.8 with no fade, reaching zero or
			// below as the fade goes to full black.
			float camFadeOut = tweenObject.GetComponent<GUITexture>().color.a;

			newColor.a = (0.8f - camFadeOut);
			GUI.color = newColor;
		}

		if(CameraRigReferences.Instance.State == CameraRigReferences.CameraRigState.VR)
		{
			base.OnGUI();
		}
		else
		{
			DrawGUI();
		}
	}

	/// <summary>
	/// Draw order matters: the black overlay first, then an early exit for the profile warning,
	/// then navigation on the Layout event only, because IMGUI calls this several times per frame.
	/// The counter is reset before any control is drawn.
	/// </summary>
	private void DrawGUI()
	{
		// Draw Black
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);
		Color prevColor = GUI.color;
		GUI.color = new Color(0.0f, 0.0f, 0.0f, this.fadeAmount);
		GUI.DrawTexture(rect, blackPixel);
		GUI.color = prevColor;
		GUI.skin = skin;

		InputHandler.RefreshGamepads();

		if(showProfileWarning)
		{
			Vector2 boxSize = new Vector2(200, 100);
			Rect boxRect = new Rect(Screen.width * 0.5f - boxSize.x * 0.5f, Screen.height * 0.5f - boxSize.y * 0.5f, boxSize.x, boxSize.y);
			GUIStyle style = GUI.skin.GetStyle(MainMenu.ButtonAlignCenter);
			style.fontSize = 30;

			MenuText(boxRect, LocalizationManager.GetMenuString("WarnNoLogin") + "\n" + LocalizationManager.GetMenuString("WarnProgressNotSaved"), style, false);

			return;
		}

		if(Event.current.type == EventType.Layout)
		{
			MenuNavigation();
		}

		if(!Settings.GammaAdjustedAtMainMenu)
		{
			settingsMenu.SetGammaImageRenderActive(true);
		}

		currentlyDrawingControl = 0;

		if(!splashEnabled)
		{
			GameObject vrGui = GameObjectUtils.FindChild(this.gameObject, "VRGUICurvedSurface_ViewBlocker");
			if(vrGui != null)
			{
				Destroy(vrGui);
			}
		}

		if(renderGUI && !isLoadingLevel)
		{
			if(splashEnabled)
			{
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), logoSplash);

				if(MainMenu.AnyKeyPressed)
				{
					// Hides the splash 0.1 s after the key press rather than at once.
					DelayedExecution.AddDelayedCallback(cameraFadeDelay, () => { splashEnabled = false; });
				}
				return;
			}

			// Until gamma is confirmed, only the gamma screen and its OK button are drawn;
			// pressing OK saves the setting and lets the rest draw in the same pass.
			if(!Settings.GammaAdjustedAtMainMenu)
			{
				Rect rectOK = settingsMenu.AdjustGamma();
				bool guiOkButtonPressed = GUI.Button(rectOK, LocalizationManager.GetMenuString("Ok"));
				bool inputOkButtonPressed = SettingsMenu.GamepadSelectButtonPressed;
				if(guiOkButtonPressed || inputOkButtonPressed)
				{
					settingsMenu.selectSound.PlayAll(false);
					Settings.GammaAdjustedAtMainMenu = true;
					settingsMenu.SetGammaImageRenderActive(false);
					settingsMenu.SaveSettings();
				}
				else
				{
					SettingsMenu.HighlightRect(rectOK, false);
					return;
				}
			}

			if(displayOptions)
			{
				settingsMenu.DrawOptionsMenus();
			}

			if(settingsMenu.IsAdjustingGamma)
			{
				return;
			}

			if(!displayOptions && !showNewGameConfirmation && !showFullscreenDlcWarning)
			{
				ShowMenuButtons();
			}

			DrawFullscreenDlcWarning();

			if(showNewGameConfirmation)
			{
				DrawNewGameConfirmation();
			}

			Rect versionRect = new Rect(Screen.width - 128f - 20f, Screen.height - 30 - 20, 128f, 30f);
			// Clicking the version label copies the current commit hash to the clipboard.
			if(GUI.Button(versionRect, "ATS 3.0.1", "InfoText"))
			{
				Debug.Log("Copied version hash to clipboard: " + GitInfo.CurrentCommitHash);
				GUIUtility.systemCopyBuffer = GitInfo.CurrentCommitHash;
			}
		}

		// The Back hint is shown only inside the level list or the options menu.
		if(showLevelSelection)
		{
			DrawGamepadGUIElements(true, true, false);
		}
		else if(displayOptions && !settingsMenu.IsAdjustingGamma)
		{
			DrawGamepadGUIElements(true, true, false);
		}
		else
		{
			DrawGamepadGUIElements(true, false, false);
		}

		if(isLoadingLevel)
		{
			DisplayLoadingScreen();
		}

		if(showContinueGameText && MainMenu.AnyKeyPressed)
		{
			anyKeyPressed = true;
		}

	}
	/// <summary>
	/// When the UI scale setting changes, the VR surface is rebuilt before drawing.
	/// </summary>
	public override void OnVRGUI()
	{
		if(guiSize != Settings.UIScale)
		{
			guiSize = Settings.UIScale;
			Initialize(guiRenderPlane.transform.parent);
		}

		DrawGUI();
	}

	void ShowLevelSelection(Rect levelSelectionButtonRect)
	{
        // The string constant becomes a GUIStyle through Unity's implicit conversion, which looks
        // the name up in the current skin.
        GUIStyle levelButtonStyle = LocalizationManager.IsArabic ? ArabicLevelSelectionButton : ButtonAlignLeft;
		bool hasProgress = HasMadeProgress();
		// levelCount is reused from here on as the mouse-hover index, starting after the main menu
		// buttons and incremented before each unlocked level.
		int levelCount = hasProgress ? 6 : 5;
		Rect levelButtonNewRect = new Rect(levelSelectionButtonRect.xMax + 200f, levelSelectionButtonRect.y - 100, levelButtonSize.x, levelButtonSize.y);
		int levelsDrawn = currentlyDrawingControl;

		GameProgress progress = GameProgress.currentProgress;

		string format = LocalizationManager.IsArabic ? "({0}) {1}" : "{1} ({0})";

		string levelLabel = string.Format(format, LocalizationManager.GetMenuString("NewStory"), LocalizationManager.GetMenuString(level00Name));

		CheckForMouseHover(levelButtonNewRect, ++levelCount);
		ShowLevel(ref levelButtonNewRect, levelLabel, level00Name, ProfileGenerator.GenerateLevel0Profile, levelButtonStyle);
		// A chapter unlocks when the one before it is persistently completed or it is the current
		// level. Locked chapters show their English name and take no hover index.
		if(progress.persistentCompletedMainLevels.Contains(GameLevel.Level00) || progress.currentLevel == GameLevel.Level01)
		{
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level01Name), level01Name, ProfileGenerator.GenerateLevel1Profile, levelButtonStyle);
		}
		else
		{
			ShowLockedLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level01Name, "English"));
		}

		if(progress.persistentCompletedMainLevels.Contains(GameLevel.Level01) || progress.currentLevel == GameLevel.Level02)
		{
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level02Name), level02Name, ProfileGenerator.GenerateLevel2Profile, levelButtonStyle);
		}
		else
		{
			ShowLockedLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level02Name, "English"));
		}

		if(progress.persistentCompletedMainLevels.Contains(GameLevel.Level02) || progress.currentLevel == GameLevel.Level03)
		{
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level03Name), level03Name, ProfileGenerator.GenerateLevel3Profile, levelButtonStyle);
		}
		else
		{
			ShowLockedLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level03Name, "English"));
		}

		if(progress.persistentCompletedMainLevels.Contains(GameLevel.Level03) || progress.currentLevel == GameLevel.Level04)
		{
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level04Name), level04Name, ProfileGenerator.GenerateLevel4Profile, levelButtonStyle);
		}
		else
		{
			ShowLockedLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level04Name, "English"));
		}

		if(progress.persistentCompletedMainLevels.Contains(GameLevel.Level04) || progress.currentLevel == GameLevel.Level06Pre)
		{
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level06PreName), level06PreName, ProfileGenerator.GenerateLevel6Profile, levelButtonStyle);
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString("LevelCredits"), levelCreditsName, null, levelButtonStyle);
		}
		else
		{
			ShowLockedLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(level06PreName, "English"));
			CheckForMouseHover(levelButtonNewRect, ++levelCount);
			ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString("LevelCredits"), levelCreditsName, null, levelButtonStyle);
		}

		// A zero-range slider squeezed to half height is drawn as a divider line before the DLC
		// and museum entries.
		levelButtonNewRect.x += 30;
		levelButtonNewRect.y += 5;
		levelButtonNewRect.height *= 0.5f;
		GUI.HorizontalSlider(levelButtonNewRect, -1, 0, 0);
		levelButtonNewRect.height *= 2;
		levelButtonNewRect.x -= 30;
		levelButtonNewRect.y += 40;

		CheckForMouseHover(levelButtonNewRect, ++levelCount);
		ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(levelDLCName), levelDLCName, null, levelButtonStyle);
		CheckForMouseHover(levelButtonNewRect, ++levelCount);
		ShowLevel(ref levelButtonNewRect, LocalizationManager.GetMenuString(levelMuseumName), levelMuseumName, null, levelButtonStyle);

		// D-pad left counts as back only on the Layout event, so one press is handled once per
		// frame.
		bool didBackInputSpecifically = Event.current.type == EventType.Layout && InputManager.ActiveDevice.DPadLeft.WasPressed;
		if(SettingsMenu.GamepadCancelButtonPressed || didBackInputSpecifically)
		{
			showLevelSelection = false;
			focusedControl = levelSelectFocus;
		}
		else
		{
			// If focus is still on the selection button itself, it moves to the first level; focus
			// past the last drawn control is clamped to it.
			if(focusedControl == levelsDrawn)
			{
				focusedControl = levelsDrawn + 1;
			}
			else if(focusedControl > currentlyDrawingControl)
			{
				focusedControl = currentlyDrawingControl;
			}
		}
	}

	private static bool AnyKeyPressed
	{
		get
		{
			// True for a keyboard or mouse press this frame or for any gamepad control pressed
			// this frame.
			bool anyControlPressed = InputManager.ActiveDevice.Controls.Any(control => control != null && control.WasPressed);
			return Input.anyKeyDown || anyControlPressed ;
		}
	}

	/// <summary>
	/// Gives each selectable control its index by incrementing first, so the nth control is n.
	/// Passing false lets a control share the previous index. Activation needs GUI.enabled, so
	/// disabled buttons cannot be chosen with a gamepad.
	/// </summary>
	bool CheckForGamepadButtonActivation(Rect rect, bool selectableButton = true)
	{
		if(selectableButton)
		{
			currentlyDrawingControl++;
		}

		if(currentlyDrawingControl != focusedControl)
			return false;

		SettingsMenu.HighlightRect(rect, true);

		if(SettingsMenu.GamepadSelectButtonPressed && GUI.enabled)
			return true;

		return false;
	}

	/// <summary>
	/// The label is sized to its content; only the rect's position is used.
	/// </summary>
	void MenuText(Rect rect, string labelID, GUIStyle style, bool localizeLabel = true)
	{
		GUIContent guiContent = new GUIContent(localizeLabel ? LocalizationManager.GetMenuString(labelID) : labelID);
		Rect buttonRect = rect;
		Vector2 buttonSize = style.CalcSize(guiContent);
		buttonRect.width = buttonSize.x;
		buttonRect.height = buttonSize.y;
		GUI.Label(buttonRect, guiContent, style);
	}

	bool MenuButton(Rect rect, string labelID, GUIStyle style, bool localizeLabel = true)
	{
		//to prevent the player from activating a menu button accidentally because they were holding space when transitioning from the intro level
		if(Time.timeSinceLevelLoad < 0.5f)
		{
			return false;
		}

		GUIContent guiContent = new GUIContent(localizeLabel ? LocalizationManager.GetMenuString(labelID) : labelID);
		Rect buttonRect = rect;
		Vector2 buttonSize = style.CalcSize(guiContent);
		buttonRect.width = buttonSize.x;
		buttonRect.height = buttonSize.y;

		return GUI.Button(buttonRect, guiContent, style) || CheckForGamepadButtonActivation(buttonRect);
	}

	void DrawNewGameConfirmation()
	{
		Vector2 boxSize = new Vector2(200, 100);
		Rect boxRect = new Rect(Screen.width * 0.5f - boxSize.x * 0.5f, Screen.height * 0.5f - boxSize.y * 0.5f, boxSize.x, boxSize.y);
		// Confirming resets and saves progress, then loads Level00 once the 1.1 s fade has
		// finished; ExitGUI ends this IMGUI pass so no more controls draw with the changed state.
		if(MenuButton(boxRect, "ConfirmResetProgress", ButtonAlignLeft))
		{
			showNewGameConfirmation = false;
			FadeToBlackAndHideGUI();

			GameFileSerializer.ResetCurrentProfileProgress();
			GameFileSerializer.SaveCurrentGame();
			StartCoroutine(LoadLevelAsync(level00Name, 1.1f));
			settingsMenu.startGameSound.PlayAll(false);
			GUIUtility.ExitGUI();
		}

		boxRect.y += 50;
		if((MenuButton(boxRect, "Cancel", ButtonAlignLeft)) || SettingsMenu.GamepadCancelButtonPressed)
		{
			showNewGameConfirmation = false;
		}
	}

	void ShowMenuButtons()
	{
		// controlCount numbers controls for mouse hover; with the level list closed the settings
		// button is 1, so SetInitialFocus's value of 2 lands on Continue or New Story.
		Rect menuButtonRect = new Rect(menuButtonPosition01.x * Screen.width, menuButtonPosition01.y * Screen.height, 128, 30);
		GUIStyle menuStyle = GUI.skin.GetStyle(MainMenu.ButtonAlignLeft);
		int controlCount = 0;

		if(!showLevelSelection)
		{
			ShowPajamaRect(menuButtonRect, ++controlCount);
		}

		if(HasMadeProgress())
		{
			CheckForMouseHover(menuButtonRect, ++controlCount);

			string levelToLoad = LevelNameConverter.GameLevelToLevelName(GameProgress.currentProgress.currentLevel);
			// Continue is greyed out when the saved level's scene is not in the build.
			if(!Application.CanStreamedLevelBeLoaded(levelToLoad))
			{
				GUI.enabled = false;
			}
			if(MenuButton(menuButtonRect, "ContinueStory", menuStyle))
			{
				Debug.Log("Continue game");
				FadeToBlackAndHideGUI();

				SelectedProfile.SetStateLoading();
				StartCoroutine(LoadLevelAsync(levelToLoad, 1.1f));
				settingsMenu.startGameSound.PlayAll(false);
				GUIUtility.ExitGUI();
			}
			GUI.enabled = true;
		}

		menuButtonRect.y += 50;
		CheckForMouseHover(menuButtonRect, ++controlCount);
		if(MenuButton(menuButtonRect, "NewStory", menuStyle))
		{
			showFullscreenDlcWarning = false;
			// A player still at Level00 starts at once; otherwise the button toggles the reset
			// confirmation.
			if(GameProgress.currentProgress.currentLevel == GameLevel.Level00)
			{
				FadeToBlackAndHideGUI();
				StartCoroutine(LoadLevelAsync(level00Name, 1.1f));
				settingsMenu.startGameSound.PlayAll(false);
				return;
			}
			showNewGameConfirmation = !showNewGameConfirmation;

			GUIUtility.ExitGUI();
		}

		int levelsDrawn = 0;
		menuButtonRect.y += 50;
		CheckForMouseHover(menuButtonRect, ++controlCount);
		if(MenuButton(menuButtonRect, "ShowLevelSelection", menuStyle))
		{
			showFullscreenDlcWarning = false;
			showLevelSelection = !showLevelSelection;
			levelSelectFocus = focusedControl;
			if(showLevelSelection)
			{
				//move focus to the first item in layer 2
				focusedControl += 1;

				//level selection
				SetCurrentGameLevelFocus();
			}
			settingsMenu.selectSound.PlayAll(false);
			GUIUtility.ExitGUI();
		}

		if(showLevelSelection)
		{
			// Three extra indices are reserved before the list. Afterwards the counter is reset to
			// count + 1 so Options and Quit take the next two indices, and levelsDrawn, the list's
			// span, is added back at the end so the final total still covers the list.
			int count = currentlyDrawingControl;
			controlCount += 1;
			currentlyDrawingControl += 3;
			GUI.enabled = true;
			displayOptions = false;
			ShowLevelSelection(menuButtonRect);
			levelsDrawn = currentlyDrawingControl - count;
			currentlyDrawingControl = count + 1;
		}

		menuButtonRect.y += 50;
		CheckForMouseHover(menuButtonRect, ++controlCount);
		if(MenuButton(menuButtonRect, "Options", menuStyle))
		{
			showFullscreenDlcWarning = false;
			displayOptions = !displayOptions;
			displayOptionsFocus = focusedControl;
			if(displayOptions)
			{
				showLevelSelection = false;
			}
			settingsMenu.selectSound.PlayAll(false);
			GUIUtility.ExitGUI();
		}

		menuButtonRect.y += 50;
		CheckForMouseHover(menuButtonRect, ++controlCount);
		if(MenuButton(menuButtonRect, "Quit", menuStyle))
		{
			Application.Quit();
			GUIUtility.ExitGUI();
		}

		currentlyDrawingControl += levelsDrawn;
	}

	void ShowPajamaRect(Rect baseRect, int mousefocus)
	{
		// Height uses the base width plus z, so the button is square whatever the base rect's
		// height.
		Rect pajamaButtonRect = new Rect
		{
			x = baseRect.x + _pajamaRectValues.x,
			y = baseRect.y + _pajamaRectValues.y,
			width = baseRect.width + _pajamaRectValues.z,
			height = baseRect.width + _pajamaRectValues.z
		};

		CheckForMouseHover(pajamaButtonRect, mousefocus);
		if(GUI.Button(pajamaButtonRect, string.Empty, PajamaButton) || CheckForGamepadButtonActivation(pajamaButtonRect))
		{
			showFullscreenDlcWarning = false;

			displayOptions = true;
			displayOptionsFocus = focusedControl;
			
			settingsMenu.selectSound.PlayAll(false);
			// Opens the options menu on its selection 3 rather than where it was last left.
			settingsMenu.currentOptionsMenuSelection = 3;
			
			GUIUtility.ExitGUI();
		}
	}

	void MenuNavigation()
	{
		if(Event.current.type != EventType.Layout)
		{
			return;
		}

		InputDevice inputDevice = InputManager.ActiveDevice;
		// Down, S, the down arrow, or the stick tilted down or left past 0.5 moves focus forward;
		// the opposite directions move it back. The stick only counts while not latched.
		if(inputDevice.DPadDown.WasPressed || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow) ||
		   !dPadMovementInMenu && (inputDevice.LeftStickY.Value < -0.5f || inputDevice.LeftStickX.Value < -0.5f))
		{
			dPadMovementInMenu = true;
			focusedControl++;

			// In the options menu the hover sound is skipped while gamepad focus is on the tabs.
			if(displayOptions && settingsMenu.currentGamepadFocus != SettingsMenu.GamepadFocus.Tabs)
			{
				settingsMenu.hoverSound.PlayAll(false);
			}
			else if(!displayOptions)
			{
				settingsMenu.hoverSound.PlayAll(false);
			}
		}
		if(inputDevice.DPadUp.WasPressed || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow) ||
		   !dPadMovementInMenu && (inputDevice.LeftStickY.Value > 0.5f || inputDevice.LeftStickX.Value > 0.5f))
		{
			dPadMovementInMenu = true;
			focusedControl--;

			if(displayOptions && settingsMenu.currentGamepadFocus != SettingsMenu.GamepadFocus.Tabs)
			{
				settingsMenu.hoverSound.PlayAll(false);
			}
			else if(!displayOptions)
			{
				settingsMenu.hoverSound.PlayAll(false);
			}
		}
		if(Math.Abs(inputDevice.LeftStickY.Value) < 0.09f && Math.Abs(inputDevice.LeftStickX.Value) < 0.09f)
		{
			dPadMovementInMenu = false;
		}

		// Focus past the last control wraps to 1, but only after the first second; below 1 it
		// wraps to the last control.
		if(focusedControl > currentlyDrawingControl && timeSinceMenuOpened > 1f)
		{
			focusedControl = 1;
		}
		else if(focusedControl < 1)
		{
			focusedControl = currentlyDrawingControl;
		}
	}

	void DisplayLoadingScreen()
	{
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(rect, blackPixel);
		loadingTextPosition.y = 0.18f;
		GUI.DrawTexture(rect, _loadingScreen);

		if(showContinueGameText && finishedLoadingText != null)
		{
			// Centred on the position fractions: on a 1920 px wide screen at x 0.5 a 400 px
			// texture starts at 760. PingPong makes its alpha rise and fall over 2 s; the loading
			// text below cycles over 4 s.
			Rect textRect = new Rect(Screen.width * loadingTextPosition.x - finishedLoadingText.width * 0.5f, Screen.height * loadingTextPosition.y - finishedLoadingText.height * 0.5f, finishedLoadingText.width, finishedLoadingText.height);
			Color prevColor = GUI.color;
			GUI.color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time, 1f));
			GUI.DrawTexture(textRect, finishedLoadingText);
			GUI.color = prevColor;
		}
		else if(loadingText != null)
		{
			Rect textRect = new Rect(Screen.width * loadingTextPosition.x - loadingText.width * 0.5f, Screen.height * loadingTextPosition.y - loadingText.height * 0.5f, loadingText.width, loadingText.height);
			GUI.color = new Color(1f, 1f, 1f, Mathf.PingPong(Time.time / 2.0f, 1f));
			GUI.DrawTexture(textRect, loadingText);
		}
	}

	void DrawFullscreenDlcWarning()
	{
		if(showFullscreenDlcWarning)
		{
			if(SettingsMenu.GamepadCancelButtonPressed)
			{
				showLevelSelection = true;;
				showFullscreenDlcWarning = false;
				focusedControl = 11;

			}
			// While the warning is up, the level list is kept closed on each frame it draws.
			showLevelSelection = false;

			Rect baseRect = new Rect(0, 0, Screen.width, Screen.height);
			Rect controlsRect = new Rect(Screen.width * 0.5f, Screen.height * 0.5f, 500, 400);
			controlsRect.x -= controlsRect.width * 0.5f;
			controlsRect.y -= controlsRect.height * 0.5f;

			GUI.Box(baseRect, string.Empty, "OptionsMenuBox");
			GUI.Box(baseRect, string.Empty, "OptionsMenuBox");
			string warningText = LocalizationManager.GetMenuString("UnlockDLCWarning");
			GUI.Label(controlsRect, warningText);

			Rect buttonRect = controlsRect;
			buttonRect.y = controlsRect.yMax - 80;
			// For the 500 px box the buttons are 125 px wide; OK is offset 81.25 px from the box's
			// left edge and Cancel 200 px to the right of OK.
			buttonRect.width *= 0.25f;
			buttonRect.x += buttonRect.width * 0.25f + 50;
			buttonRect.height = 40;

			// OK, Cancel and the gamepad cancel button all close the warning, reopen the level
			// list and set focus to 11.
			if(GUI.Button(buttonRect, "Ok") || CheckForGamepadButtonActivation(buttonRect))
			{
				showFullscreenDlcWarning = false;
				showLevelSelection = true;;
				focusedControl = 11;

			}

			buttonRect.x += buttonRect.width * 2 - 50;
			if(GUI.Button(buttonRect, "Cancel") || CheckForGamepadButtonActivation(buttonRect))
			{
				showFullscreenDlcWarning = false;

				showLevelSelection = true;;
				focusedControl = 11;

			}
		}
	}

	/// <summary>
	/// With a generator, the current game state is rewritten by it and saved; without one it is
	/// saved as is. Either way the screen fades and the scene loads after 1.1 s. The rect moves 35
	/// px down for the next button.
	/// </summary>
	void ShowLevel(ref Rect rect, string levelDisplayName, string levelName, Func<GameStateSerializer, GameStateSerializer> profileGeneratorFunction, GUIStyle style)
	{
		if(!Application.CanStreamedLevelBeLoaded(levelName))
		{
			GUI.enabled = false;
		}

		GUIContent levelButtonText = new GUIContent(levelDisplayName);
		if(GUI.Button(rect, levelButtonText, style) || CheckForGamepadButtonActivation(rect))
		{
			settingsMenu.startGameSound.PlayAll(false);

			if(profileGeneratorFunction != null)
			{
				GameStateSerializer currentState = GameFileSerializer.GetCurrentGameState();
				GameStateSerializer generatedState = profileGeneratorFunction(currentState);
				GameFileSerializer.SaveGame(generatedState);
				FadeToBlackAndHideGUI();
				StartCoroutine(LoadLevelAsync(levelName, 1.1f));
			}
			else
			{
				GameStateSerializer currentState = GameFileSerializer.GetCurrentGameState();
				GameFileSerializer.SaveGame(currentState);
				FadeToBlackAndHideGUI();
				StartCoroutine(LoadLevelAsync(levelName, 1.1f));
			}
		}

		GUI.enabled = true;
		rect.y += 35;
	}

	IEnumerator StartLevelDelayed(float delay, GameStateSerializer generatedProfile)
	{
		yield return new WaitForSeconds(delay);
		generatedProfile.LoadGame();
	}

	/// <summary>
	/// Draws a disabled button that takes no focus index; it changes the shared skin style's
	/// alignment in place, right-aligned for Arabic.
	/// </summary>
	void ShowLockedLevel(ref Rect rect, string levelName)
	{
		GUI.enabled = false;

		GUIContent guiContent = new GUIContent(levelName);
		GUIStyle style = skin.GetStyle("ButtonUsingAtsFont");
        style.alignment = LocalizationManager.IsArabic ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
		GUI.Button(rect, guiContent, style);

		GUI.enabled = true;
		rect.y += 35;
	}

	/// <summary>
	/// Instead of loading, a click or gamepad activation flips the caller's flag; the button is as
	/// wide as its text.
	/// </summary>
	void ShowDlcLevelNoLoad(ref Rect rect, string levelDisplayName, string levelName, ref bool boolToToggleOnClick)
	{
		if(!Application.CanStreamedLevelBeLoaded(levelName))
		{
			GUI.enabled = false;
		}

		GUIContent levelButtonText = new GUIContent(levelDisplayName);
		Rect levelRect = rect;
		levelRect.width = GUI.skin.button.CalcSize(levelButtonText).x;
		if(GUI.Button(levelRect, levelButtonText) || CheckForGamepadButtonActivation(levelRect))
		{
			boolToToggleOnClick = !boolToToggleOnClick;
		}
		GUI.enabled = true;
		rect.y += 35;
	}

	/// <summary>
	/// Unlike ShowLevel this moves the rect down before drawing, responds to the mouse only and
	/// does not save the game state first.
	/// </summary>
	void ShowHubLevel(ref Rect rect, string levelDisplayName, string levelName, string setAsPreviousLevel)
	{
		rect.y += 35;
		if(!Application.CanStreamedLevelBeLoaded(levelName))
		{
			GUI.enabled = false;
		}

		GUIContent levelButtonText = new GUIContent(levelDisplayName);
		Rect levelRect = rect;
		levelRect.width = GUI.skin.button.CalcSize(levelButtonText).x;

		if(GUI.Button(levelRect, levelButtonText))
		{
			settingsMenu.startGameSound.PlayAll(false);
			FadeToBlackAndHideGUI();
			StartCoroutine(LoadLevelAsync(levelName, 1.1f));
		}

		GUI.enabled = true;
	}

	/// <summary>
	/// Draws gamepad hints only when a joystick is in use and the controller is PS4 or Xbox. Icons
	/// come from a sheet of tiles 1/8 wide and 1/4 high, taken from columns 0, 3 and 1 of the row
	/// starting at v = 0.75. On 1920×1080 the hints start at x 288, y 918, and each hint advances
	/// the next one by 150 px.
	/// </summary>
	void DrawGamepadGUIElements(bool selectEnabled = true, bool backEnabled = true, bool deleteEnabled = true)
	{
		if(!renderGUI)
		{
			return;
		}

		if(!Settings.UseJoystick)
		{
			return;
		}

		int iconWidth = 25;
		float screenHeight = Convert.ToSingle(Screen.height);
		float screenWidth = Convert.ToSingle(Screen.width);
		float vPos = screenHeight * 0.85f;
		float hPos = screenWidth  - screenWidth * 0.85f;
		float iconSpace = 4f; //x pixels
		float textureSpaceWidth = 0.125f; //in percent of the overall image sheet
		float textureSpaceHeight = 0.25f; //in percent of the overall image sheet

		Texture2D gamepadIconSheet = null;
		if(Settings.ConnectedController == Settings.ControllerType.PS4)
		{
			gamepadIconSheet = AssetManager.getInstance.PS4IconSheet;
		}
		else if(Settings.ConnectedController == Settings.ControllerType.XBOX)
		{
			gamepadIconSheet = AssetManager.getInstance.xboxTextureSheet;
		}

		if(gamepadIconSheet == null)
		{
			return;
		}

		//select
		if(selectEnabled)
		{
			GUI.DrawTextureWithTexCoords(new Rect(hPos, vPos, iconWidth, iconWidth), gamepadIconSheet, new Rect(0f, textureSpaceHeight * 3f, textureSpaceWidth, textureSpaceHeight));
			hPos += iconWidth;
			hPos += iconSpace;
			
			string selectString = LocalizationManager.GetMenuString("Select");
			GUIContent contenr = new GUIContent(selectString);
			GUI.Label(new Rect(hPos, vPos, GUI.skin.label.CalcSize(contenr).x, GUI.skin.label.CalcSize(contenr).y), contenr, ButtonAlignLeft);
			hPos += 150f;
		}

		//back
		if(backEnabled)
		{
			GUI.DrawTextureWithTexCoords(new Rect(hPos, vPos, iconWidth, iconWidth), gamepadIconSheet, new Rect(textureSpaceWidth * 3f, textureSpaceHeight * 3f, textureSpaceWidth, textureSpaceHeight));
			hPos += iconWidth;
			hPos += iconSpace;

			string backString = LocalizationManager.GetMenuString("Back");
			GUIContent backContent = new GUIContent(backString);
			GUI.Label(new Rect(hPos, vPos, GUI.skin.label.CalcSize(backContent).x, GUI.skin.label.CalcSize(backContent).y), backContent, ButtonAlignLeft);
			hPos += 150f;
		}

		if(deleteEnabled)
		{
			GUI.DrawTextureWithTexCoords(new Rect(hPos, vPos, iconWidth, iconWidth), gamepadIconSheet, new Rect(textureSpaceWidth, textureSpaceHeight * 3f, textureSpaceWidth, textureSpaceHeight));
			hPos += iconWidth;
			hPos += iconSpace;

			GUIContent deleteContent = new GUIContent("Delete");
			GUI.Label(new Rect(hPos, vPos, GUI.skin.label.CalcSize(deleteContent).x, GUI.skin.label.CalcSize(deleteContent).y), deleteContent);
		}
	}

	/// <summary>
	/// Same layout as the instance version, but the caller gives the icon sheets and the position;
	/// x is measured from the right edge, so 0.85 on a 1920 px screen starts at 288. It sets
	/// GUI.skin to the menu skin.
	/// </summary>
	public static void DrawGamepadGUIElements(Vector2 position, Texture2D ps4Icons, Texture2D xboxOneIcons, bool selectEnabled = true, bool backEnabled = true, bool deleteEnabled = true)
	{
		if(!Settings.UseJoystick)
		{
			return;
		}

		int iconWidth = 25;
		float screenHeight = Convert.ToSingle(Screen.height);
		float screenWidth = Convert.ToSingle(Screen.width);
		float hPos = screenWidth - screenWidth * position.x;
		float vPos = screenHeight * position.y;
		float iconSpace = 4f; //x pixels
		float textureSpaceWidth = 0.125f; //in percent of the overall image sheet
		float textureSpaceHeight = 0.25f; //in percent of the overall image sheet

		Texture2D gamepadIconSheet = null;
		if(Settings.ConnectedController == Settings.ControllerType.PS4)
		{
			gamepadIconSheet = ps4Icons;
		}
		else if(Settings.ConnectedController == Settings.ControllerType.XBOX)
		{
			gamepadIconSheet = xboxOneIcons;
		}

		if(gamepadIconSheet == null)
		{
			return;
		}

		GUI.skin = AssetManager.getInstance.menuSkin;

		//select
		if(selectEnabled)
		{
			GUI.DrawTextureWithTexCoords(new Rect(hPos, vPos, iconWidth, iconWidth), gamepadIconSheet, new Rect(0f, textureSpaceHeight * 3f, textureSpaceWidth, textureSpaceHeight));
			hPos += iconWidth;
			hPos += iconSpace;

			string selectString = LocalizationManager.GetMenuString("Select");
			GUIContent contenr = new GUIContent(selectString);
			GUI.Label(new Rect(hPos, vPos, GUI.skin.label.CalcSize(contenr).x, GUI.skin.label.CalcSize(contenr).y), contenr, ButtonAlignLeft);
			hPos += 150f;
		}

		//back
		if(backEnabled)
		{
			GUI.DrawTextureWithTexCoords(new Rect(hPos, vPos, iconWidth, iconWidth), gamepadIconSheet, new Rect(textureSpaceWidth * 3f, textureSpaceHeight * 3f, textureSpaceWidth, textureSpaceHeight));
			hPos += iconWidth;
			hPos += iconSpace;

			string backString = LocalizationManager.GetMenuString("Back");
			GUIContent backContent = new GUIContent(backString);
			GUI.Label(new Rect(hPos, vPos, GUI.skin.label.CalcSize(backContent).x, GUI.skin.label.CalcSize(backContent).y), backContent, ButtonAlignLeft);
			hPos += 150f;
		}

		if(deleteEnabled)
		{
			GUI.DrawTextureWithTexCoords(new Rect(hPos, vPos, iconWidth, iconWidth), gamepadIconSheet, new Rect(textureSpaceWidth, textureSpaceHeight * 3f, textureSpaceWidth, textureSpaceHeight));
			hPos += iconWidth;
			hPos += iconSpace;

			GUIContent deleteContent = new GUIContent("Delete");
			GUI.Label(new Rect(hPos, vPos, GUI.skin.label.CalcSize(deleteContent).x, GUI.skin.label.CalcSize(deleteContent).y), deleteContent);
		}
	}

	void FadeToBlackAndHideGUI()
	{
		iTween.CameraFadeAdd();
		iTween.CameraFadeTo(iTween.Hash("amount", 1, "time", cameraFadeDuration, "delay", cameraFadeDelay));
		renderGUI = false;
	}

	IEnumerator ContinueGame(float delay)
	{
		yield return new WaitForSeconds(delay);
		SelectedProfile.LoadGame();
	}

	IEnumerator LoadLevelAsync(string level, float delay)
	{
		yield return new WaitForSeconds(delay);

		#region Loading Screen Logic
		//select the appropriate loadingScreen to draw
		string language = LocalizationManager.ActiveLanguage.language;
		// The last matching entry wins. Keyboard art is used when the joystick is off or no
		// controller is connected; if no entry matches, the error is logged and the loading screen
		// texture becomes null.
		Texture2D selectedLoadingScreen = null;

		//each entry in loadingScreens represents the loadingscreen for a specific language
		foreach(var screen in loadingScreens)
		{
			//if the language match, check which control scheme is used and grab the proper loadingscreen
			if(screen.language.CompareTo(language) == 0)
			{
				if(Settings.UseJoystick == false || Settings.ConnectedController == Settings.ControllerType.NONE)
				{
					selectedLoadingScreen = screen.loadingScreenKeyboard;
					finishedLoadingText = screen.finishedLoadingText;
				}
				else if(Settings.ConnectedController == Settings.ControllerType.PS4)
				{
					selectedLoadingScreen = screen.loadingScreenPS4;
					finishedLoadingText = screen.finishedLoadingTextPS4;
				}
				else if(Settings.ConnectedController == Settings.ControllerType.XBOX)
				{
					selectedLoadingScreen = screen.loadingScreenXboxOne;
					finishedLoadingText = screen.finishedLoadingTextXbox;
				}
				this.loadingText = screen.loadingText;
			}
		}

		if(selectedLoadingScreen == null)
		{
			Debug.LogError("Could not find loading screen for language: " + language);
		}

		_loadingScreen = selectedLoadingScreen;
		#endregion

		isLoadingLevel = true;
		// The camera fade is removed so the loading screen is visible, and activation is held
		// back; Unity keeps the reported progress at 0.9 until allowSceneActivation is set.
		iTween.CameraFadeDestroy();
		asyncLoading = Application.LoadLevelAsync(level); ;
		asyncLoading.allowSceneActivation = false;
		AudioManager.FinalFadeDown(1.0f);

		DateTime time = System.DateTime.Now;
		yield return null;
		while(!asyncLoading.isDone && isLoadingLevel)
		{
			if(asyncLoading.progress >= 0.9f)
			{
				if(!showContinueGameText)
				{
					OnScreenLog.Add("Time To Load: " + (System.DateTime.Now - time).TotalSeconds);
					// Reaching 90% within 0.1 s of starting is taken as an empty scene, and the
					// main menu is reloaded instead.
					if((System.DateTime.Now - time).TotalSeconds < 0.1f)
					{
						OnScreenLog.Add("Scene is null");
						Application.LoadLevel("_MainMenu");
						yield break;
					}
				}
				showContinueGameText = true;
				if(anyKeyPressed)
				{
					asyncLoading.allowSceneActivation = true;
					// The profile as saved, which a new story or a chapter has just rewritten, is read back.
					GameFileSerializer.LoadProfile(_profile.profileName).loadedSerializer.SetStateLoadingFinished();
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Returns focus to where it was when the options menu opened.
	/// </summary>
	public void SetOptionsFocus()
	{
		focusedControl = displayOptionsFocus;
	}

	public void SetInitialFocus()
	{
		currentlyDrawingControl = 2;
		focusedControl = 2;
	}

	/// <summary>
	/// Focus goes to the list entry for the current level: index 2 with progress gives 6 + 3 = 9,
	/// which Update maps back to index 2.
	/// </summary>
	void SetCurrentGameLevelFocus()
	{
		GameLevel currentGameLevel = GameProgress.currentProgress.currentLevel;
		int currentLevelIndex = LevelNameConverter.GameLevelToLevelIndex(currentGameLevel);
		currentLevelIndex++;
		int levelSelectOffset = HasMadeProgress() ? 6 : 5;
		focusedControl = levelSelectOffset + currentLevelIndex;
	}

	/// <summary>
	/// True when the player has left Level00 or is at Level00's kid room checkpoint; this also
	/// picks 6 or 5 as the list's index offset.
	/// </summary>
	bool HasMadeProgress()
	{
		GameProgress progress = GameProgress.currentProgress;
		bool levelProgressed = progress.currentLevel != GameLevel.Level00;

	    if(progress.currentLevel == GameLevel.Level00 && progress.currentCheckpoint == CheckpointIdentifier.Level00KidRoom)
		{
			levelProgressed = true;
		}

		return levelProgressed;
	}

	/// <summary>
	/// Applies the Level06 generated state to the current game and saves it.
	/// </summary>
	void UnlockAllLevels()
	{
		GameStateSerializer currentEntry = GameFileSerializer.GetCurrentGameState();
		GameStateSerializer gameState = ProfileGenerator.GenerateLevel6Profile(currentEntry);
		gameState.LoadGame(false);
		GameFileSerializer.SaveCurrentGame();
	}


	//to stop non keyboard input from accidentially overriding the current focus when unintended
	void CheckForMouseHover(Rect rect, int focusIndex)
	{
		var mousePosition = Input.mousePosition;
		// Input.mousePosition has its origin at the bottom left and GUI rects at the top left, so
		// on a 1080 px screen a mouse at y 100 becomes 980.
		mousePosition.y = Screen.height - mousePosition.y;
		if(rect.Contains(mousePosition))
		{
			focusedControl = focusIndex;
		}
	}

}
