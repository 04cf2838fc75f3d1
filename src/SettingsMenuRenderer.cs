/*
 * Draws the pause menu, a vertical list of four buttons over a stretched background, and draws the
 * options screen once Options is chosen. Each draw refreshes gamepads and re-initializes the base
 * when the UI scale changes. It relocalizes the labels when the language changes, then handles
 * mouse and gamepad selection. The selected index is cast to MainMenuButton, so the label array
 * and the enum must keep the same order.
 */
using InControl;
using UnityEngine;

public class SettingsMenuRenderer : VRGUI
{
	/// <summary>
	/// Static, and replaced by UpdateMenuLanguage with localized labels in the same order.
	/// </summary>
	private static string[] mainMenuButtonNames = new string[]
	{
		"Resume",
		"Options",
		"Load From Checkpoint",
		"Quit"
	};

	[SerializeField]
	public SettingsMenu settingsMenu;

	private bool initialized;

	public Texture2D pauseMenuBackground;

	private GameManager gameManager;

	public MainMenuButton currentlySelectedButton;

	private bool displayOptions;

	private string lastKnownLanguage = string.Empty;

	private bool allowJoystickInput = true;

	public bool DisplayOptions
	{
		get
		{
			return this.displayOptions;
		}
	}

	private void OnEnable()
	{
		base.OnEnable();
		// Out-of-range start value: no row is highlighted at first, and with no d-pad or stick
		// input the first Layout event wraps it to 0, Resume.
		this.currentlySelectedButton = (MainMenuButton)int.MaxValue;
		this.displayOptions = false;
		if (this.initialized)
		{
			return;
		}
		this.initialized = true;
		this.gameManager = Find.FirstInScene<GameManager>();
		this.settingsMenu.Init(this.gameManager.gammaImageRendererPrefab);
	}

	private void OnGUI()
	{
		if (Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.HandsState.None)
		{
			this.DrawGUI();
		}
		else
		{
			base.OnGUI();
		}
	}

	public override void OnVRGUI()
	{
		this.DrawGUI();
	}

	private void DrawGUI()
	{
		InputHandler.RefreshGamepads();
		// Re-initializes the VRGUI base under the render plane's current parent whenever
		// Settings.UIScale changes.
		if (this.guiSize != Settings.UIScale)
		{
			this.guiSize = Settings.UIScale;
			base.Initialize(this.guiRenderPlane.transform.parent);
		}
		this.UpdateMenuLanguage();
		GUI.skin = this.gameManager.menuSkin;
		Rect screenRect = new Rect(0f, 0f, (float)Screen.width, (float)Screen.height);
		GUI.DrawTexture(screenRect, this.pauseMenuBackground, ScaleMode.StretchToFill);
		Rect rect = new Rect((float)Screen.width * 0.5f, (float)Screen.height * 0.5f, 500f, 200f);
		rect.x -= rect.width * 0.5f;
		rect.y -= rect.height * 0.5f;
		InputDevice activeDevice = InputManager.ActiveDevice;
		bool activate = false;
		if (!this.displayOptions)
		{
			// Read before the grid is drawn, because a button that handles a MouseUp marks the
			// event Used; MouseUp turning into Used means a click landed on a button.
			EventType type = Event.current.type;
			MainMenuButton mainMenuButton = (MainMenuButton)SelectionGridWithJoystickSupport(rect, (int)this.currentlySelectedButton, SettingsMenuRenderer.mainMenuButtonNames, activeDevice);
			if (type == EventType.MouseUp && Event.current.type == EventType.Used)
			{
				activate = true;
			}
			this.currentlySelectedButton = mainMenuButton;
			if (SettingsMenu.GamepadSelectButtonPressed)
			{
				activate = true;
				this.settingsMenu.selectSound.PlayAll(false);
			}
			if (activate)
			{
				this.ActivateButton(this.currentlySelectedButton);
			}
		}
		if (this.displayOptions)
		{
			this.settingsMenu.DrawOptionsMenus();
		}
	}

	private int SelectionGridWithJoystickSupport(Rect rect, int currentIndex, string[] contents, InputDevice gamepad)
	{
		int selectedIndex = currentIndex;
		// Rows split the rect evenly, 200 / 4 = 50 pixels each, and each button is only as wide as
		// its label.
		float rowHeight = rect.height / (float)contents.Length;
		GUIStyle style = GUI.skin.GetStyle("MainMenu");
		for (int i = 0; i < contents.Length; i++)
		{
			GUIContent content = new GUIContent(contents[i]);
			Rect buttonRect = new Rect(rect.x, rect.y, rect.width, rowHeight);
			buttonRect.width = style.CalcSize(content).x;
			buttonRect.y += rowHeight * (float)i;
			if (GUI.Button(buttonRect, content, style))
			{
				selectedIndex = i;
			}
			if (i == currentIndex && InputManager.Devices.Count > 0)
			{
				SettingsMenu.HighlightRect(buttonRect, false);
			}
		}
		// Gamepad navigation runs only on the Layout event, so one press moves the selection once,
		// not once for each GUI event in the frame.
		if (Event.current.type == EventType.Layout)
		{
			float stickY = gamepad.LeftStickY.Value;
			if (gamepad.DPadDown.WasPressed || (this.allowJoystickInput && stickY < -0.1f))
			{
				this.allowJoystickInput = true;
				selectedIndex++;
				this.settingsMenu.hoverSound.PlayAll(false);
			}
			else if (gamepad.DPadUp.WasPressed || (this.allowJoystickInput && stickY > 0.1f))
			{
				this.allowJoystickInput = true;
				selectedIndex--;
				this.settingsMenu.hoverSound.PlayAll(false);
			}
			// Stick movement re-arms only after the stick returns inside the 0.1 dead zone:
			// holding it at -0.5 moves one row, and the next move needs a release first.
			this.allowJoystickInput = (Mathf.Abs(stickY) < 0.1f);
			int lastIndex = contents.Length - 1;
			// The index wraps at both ends: down from Quit goes to Resume, and up from Resume goes
			// to Quit.
			if (selectedIndex > lastIndex)
			{
				selectedIndex = 0;
			}
			if (selectedIndex < 0)
			{
				selectedIndex = lastIndex;
			}
		}
		return selectedIndex;
	}

	private void ActivateButton(MainMenuButton button)
	{
		// Quit plays the back sound below instead of the select sound, and any choice except
		// Options closes the options screen.
		if (button != MainMenuButton.Quit)
		{
			this.settingsMenu.selectSound.PlayAll(false);
		}
		if (button != MainMenuButton.Options)
		{
			this.displayOptions = false;
		}
		switch (button)
		{
		case MainMenuButton.Resume:
			this.gameManager.HideMenu(true);
			break;
		case MainMenuButton.Options:
			this.displayOptions = true;
			break;
		case MainMenuButton.LoadFromCheckpoint:
			this.gameManager.HideMenu(false);
			GameFileSerializer.ReloadCurrentGame();
			break;
		case MainMenuButton.Quit:
			OnScreenLog.Add("Setting Menu Return To Main Menu");
			this.settingsMenu.backSound.PlayAll(false);
			// Quits the application when the _MainMenu scene cannot be loaded.
			if (Application.CanStreamedLevelBeLoaded("_MainMenu"))
			{
				Application.LoadLevel("_MainMenu");
			}
			else
			{
				Application.Quit();
			}
			break;
		}
	}

	private void UpdateMenuLanguage()
	{
		// Labels are rebuilt only on a language change, and the "MainMenu" string fills the Quit
		// slot.
		if (this.lastKnownLanguage == LocalizationManager.ActiveLanguage.language)
		{
			return;
		}
		this.lastKnownLanguage = LocalizationManager.ActiveLanguage.language;
		string resumeText = LocalizationManager.GetMenuString("Resume", null);
		string optionsText = LocalizationManager.GetMenuString("Options", null);
		string loadFromCheckpointText = LocalizationManager.GetMenuString("LoadFromCheckpoint", null);
		string mainMenuText = LocalizationManager.GetMenuString("MainMenu", null);
		SettingsMenuRenderer.mainMenuButtonNames = new string[]
		{
			resumeText,
			optionsText,
			loadFromCheckpointText,
			mainMenuText
		};
	}

	public void HideOptions()
	{
		this.displayOptions = false;
	}

	public enum MainMenuButton
	{
		Resume,
		Options,
		LoadFromCheckpoint,
		Quit
	}
}
