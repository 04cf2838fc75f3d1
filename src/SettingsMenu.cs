/*
 * Draws and drives an immediate-mode options panel with four tabs (audio, video, controls,
 * general) that reads and writes the static Settings values, pushes them onto the main camera,
 * quality settings and audio volumes, and saves them through GameFileSerializer. DrawOptionsMenus
 * is the per-event entry point: on Layout events it first runs gamepad navigation, then draws
 * either the gamma dialog or the tab strip, the selected tab's rows and the Back/Defaults buttons.
 * Each drawn row bumps currentlyDrawingControl, and focusedControl, editingControl and
 * currentGamepadFocus are compared against that counter to choose highlighting, dimming and which
 * row a gamepad press acts on. Key rebinding is a small state machine spread over Update, the
 * OnGUI capture methods and the waiting and isOrWasJust flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InControl;
using Obvaria;
using UnityEngine;
using EventType = UnityEngine.EventType;
using Object = UnityEngine.Object;

/// <summary>
/// A plain serializable class rather than a component, so its serialized sizes, opacity and sounds
/// are set on whatever object holds it, and Init, Update and DrawOptionsMenus must be called from
/// outside.
/// </summary>
[Serializable]
public class SettingsMenu
{
	/// <summary>
	/// Which region gamepad input acts on: Tabs switches tabs with left/right, Options walks rows
	/// with up/down, BackAndResetButtons moves between the two bottom buttons, and EditingValue
	/// sends left/right into the single slider or selector being edited.
	/// </summary>
	public enum GamepadFocus 
    {
        Options,
        Tabs,
        BackAndResetButtons,
        EditingValue
    }
    /// <summary>
    /// Shared by the three static button properties so that at most one of them reports true per
    /// frame: the first read that sees a press stores the frame number, and any later read in the
    /// same frame, of the same or another property, returns false.
    /// </summary>
    private static int lastFrameGamepadButtonPressed = -1;

    /// <summary>
    /// Names of styles in the active GUI skin; passing one of these strings where a GUIStyle is
    /// expected goes through Unity's implicit string-to-style conversion, which looks the style up
    /// in GUI.skin.
    /// </summary>
    private const string LabelGroup = "LabelGroup";
    private const string LabelGroupLocalizedOverride = "LabelGroupLocalizedOverride";
    private const string SliderLabelGroup = "SliderLabelGroup";
    private const string ButtonGroup = "ButtonGroup";
    private const string DisabledLabelGroup = "DisabledLabelGroup";
    private const string DisabledLabelGroupLocalizedOverride = "DisabledLabelGroupLocalizedOverride";
    private const string DisabledSliderLabelGroup = "DisabledSliderLabelGroup";
    private const string WaitingForKeybindingStyle = "WaitingForKeyBindingStyle";

    /// <summary>
    /// Edge-triggered confirm input for the whole menu. Because reading it consumes the press for
    /// the frame, code that needs the value twice must read it once and keep the result.
    /// </summary>
    public static bool GamepadSelectButtonPressed
    {
        get {
            // Requiring a Layout event keeps the press from being seen in each of the several
            // OnGUI events Unity sends per frame; Return on the keyboard counts the same as the
            // gamepad's Action1.
            bool buttonWasPressed = (InputManager.ActiveDevice.Action1.WasPressed || Input.GetKeyDown(KeyCode.Return)) && UnityEngine.Event.current.type == EventType.Layout;

            if (buttonWasPressed && Time.frameCount > lastFrameGamepadButtonPressed) {
                lastFrameGamepadButtonPressed = Time.frameCount;

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Back input, shared with the confirm and delete properties through the same frame guard;
    /// Backspace counts the same as Action2.
    /// </summary>
    public static bool GamepadCancelButtonPressed
    {
        get {
            bool buttonWasPressed = (InputManager.ActiveDevice.Action2.WasPressed || Input.GetKeyDown(KeyCode.Backspace))&& UnityEngine.Event.current.type == EventType.Layout;

            if(buttonWasPressed && Time.frameCount > lastFrameGamepadButtonPressed) {
                lastFrameGamepadButtonPressed = Time.frameCount;
                return true;
            }

            return false;
        }
    }
    
    public static bool GamepadDeleteButtonPressed
    {
        get {
            // Action3 only, with no keyboard equivalent; it still consumes the frame for the other
            // two properties.
            bool result = InputManager.ActiveDevice.Action3.WasPressed && UnityEngine.Event.current.type == EventType.Layout;

            if (result && Time.frameCount > lastFrameGamepadButtonPressed) {
                lastFrameGamepadButtonPressed = Time.frameCount;
                return true;
            }

            return false;
        }
    }
    
    /// <summary>
    /// Stays true from the start of a rebind until 0.1 s of real time after it ends, because
    /// StopWaitingForBindings clears the isOrWasJust flags through a delayed callback. Bumper tab
    /// switching and up/down row moves are blocked while it is true.
    /// </summary>
    public bool IsBindingKey
    {
        get { return isOrWasJustBindingKey || isOrWasJustBindingJoystick; }
    }

    /// <summary>
    /// Set by the video tab's Gamma button and cleared by the dialog's OK; while true
    /// DrawOptionsMenus draws only the gamma dialog, GUI starts disabled, and the gamepad back
    /// button is ignored.
    /// </summary>
    public bool IsAdjustingGamma 
	{ 
		get; 
		private set; 
	}

    public float widthRatio = 1.0f;
    /// <summary>
    /// Size of the centred panel used by settingsRect; the background border and the bottom buttons
    /// are placed relative to it.
    /// </summary>
    [UnityEngine.SerializeField]
    private float windowWidth = 500f;

    [UnityEngine.SerializeField]
    private float windowHeight = 400f;

	// Needed to preserve a valid state when the panel is closing.
	private KeybindingsMapper.Action activeKeyBinding = KeybindingsMapper.Action.NumActions;
	/// <summary>
	/// NumActions is the no-binding-pending value; StopWaitingForBindings resets both action fields
	/// to it and both names to empty. The names are what the waiting prompt shows for the key or
	/// button being replaced.
	/// </summary>
	private KeybindingsMapper.Action activeJoystickBinding = KeybindingsMapper.Action.NumActions;
	private string activeKeyBindingName;
	private string activeJoystickBindingName = string.Empty;

	// LIST OF VALID RESOLUTION SIZES
	private List<Resolution> validResolutions;

	// SETTINGS MENU VARIABLES
	private int selectedResolutionIndex;
	/// <summary>
	/// selectedResolutionIndex is what the Resolution row shows and cycles through, while
	/// activeResolutionIndex is the one last applied; the video tab's Apply button is drawn only
	/// while they differ or fullscreen differs. selectedResolutionIndex is -1 when Init could not
	/// find the current size in the list.
	/// </summary>
	private int activeResolutionIndex;
	/// <summary>
	/// The waiting flags mean a prompt is open and input is captured; the isOrWasJust flags are
	/// raised together with them but are cleared 0.1 s after the prompt closes, so they outlast it
	/// briefly.
	/// </summary>
	private bool waitingForKeyboardBinding = false;
	private bool waitingForJoystickBinding = false;
	private bool isOrWasJustBindingKey = false;
	private bool isOrWasJustBindingJoystick = false;
	
	/// <summary>
	/// Filled from QualitySettings.names in Init; Settings.GraphicsQualityLevel indexes into it and
	/// is wrapped against its length.
	/// </summary>
	private string[] qualitySettingsNames;
	/// <summary>
	/// The order fixes what currentOptionsMenuSelection means (0 audio, 1 video, 2 controls, 3
	/// general) for the draw and reset switches; UpdateOptionHeaderLanguage replaces these captions
	/// with localized ones in the same order.
	/// </summary>
	private string[] optionsMenuSelection = { "Audio", "Video", "Controls", "General" };
	/// <summary>
	/// Starts on index 1, the video tab.
	/// </summary>
	public int currentOptionsMenuSelection = 1; 

	/// <summary>
	/// One scroll position shared by the video and controls tabs, so switching between them keeps
	/// the offset.
	/// </summary>
	private Vector2 controlsScroll; 

	/// <summary>
	/// Instance of the gamma preview prefab, made once in Init and kept inactive except while the
	/// gamma dialog is open; its camera's target texture is the preview drawn in AdjustGamma and
	/// its GammaCorrectionEffect is kept equal to Settings.Gamma.
	/// </summary>
	private GameObject gammaImageRenderer;
	private GammaCorrectionEffect secondaryGammaEffect;
	private RenderTexture gammaImageRenderTexture;
	private Texture2D blackPixelWithAlpha;
	private Texture2D divider;

	private float newUIScale;

    /// <summary>
    /// Read only in Init as the alpha of the one-pixel overlay texture, so changing it later has no
    /// effect on that texture.
    /// </summary>
    [UnityEngine.SerializeField]
    private float blackOverlayOpacity = 0.5f;

    private GUILayoutOption labelWidth = GUILayout.Width(labelWidthPixels);
    private GUILayoutOption toggleWidth = GUILayout.Width(toggleWidthPixels);
	private GUILayoutOption sliderWidth = GUILayout.Width(144f);
	private GUILayoutOption sliderLabelWidth = GUILayout.Width(36f);

    /// <summary>
    /// Language the tab captions were last built for; the captions are rebuilt only when
    /// LocalizationManager's active language differs from this.
    /// </summary>
    private string lastKnownLanguage = "English";

    private const float labelWidthPixels = 200.0f;
    private const float valueWidthPixels = 180.0f;
    private const float toggleWidthPixels = 25f;
    
    
    /// <summary>
    /// Starts on the tab strip; HideMenu and any mouse movement put it back there.
    /// </summary>
    public GamepadFocus currentGamepadFocus = GamepadFocus.Tabs; 
    private string audioLanguage = string.Empty;
    private string languageLabel = string.Empty;
    /// <summary>
    /// Multiplying a Color by a float scales alpha too, so this is (0.6, 0.6, 0.6, 0.6): rows
    /// outside the focus are drawn both darker and partly transparent.
    /// </summary>
    private Color greyedOutColor = Color.white * 0.6f;

    /// <summary>
    /// Compared against InputControlType names in CheckForJoystickInput; a control on this list can
    /// still be reported by TryFindClickedButton, but it is not bound and the prompt keeps waiting.
    /// </summary>
    private List<string> ignoreBindings = new List<string>() { "LeftStickUp", "LeftStickDown", "LeftStickLeft", "LeftStickRight",
                                                              "RightStickUp", "RightStickDown", "RightStickLeft", "RightStickRight", "Command" };

    /// <summary>
    /// Zero-based row indices of the rows that can enter edit mode (sliders and selectors). It is
    /// replaced at the start of each DrawOptionsMenus after gamepad navigation has run, so
    /// SetEditedControl always checks the list built during the previous draw.
    /// </summary>
    private List<int> validEditableFields = new List<int>();
    /// <summary>
    /// One-based number of the focused row among the rows counted by currentlyDrawingControl; on
    /// the Back/Defaults pair, 1 is Back and 2 is Defaults.
    /// </summary>
    public int focusedControl = 1; 

    private Dictionary<string, string> cachedStrings = new Dictionary<string, string>();

    #region Sounds
    [SerializeField]
    public PlayerAudioSource selectSound;
    /// <summary>
    /// selectSound, toggleSound, sliderSound and backSound are called through PlayAll with no null
    /// check, so each of those must be assigned before the menu is used.
    /// </summary>
    [SerializeField]
    public PlayerAudioSource toggleSound;
    [SerializeField]
    public PlayerAudioSource hoverSound;
    [SerializeField]
    public PlayerAudioSource sliderSound;
    [SerializeField]
    public PlayerAudioSource backSound;
    [SerializeField]
    public PlayerAudioSource startGameSound;

    // [AMAUDIO]
    private AudioLanguage[] audioLanguageList;
    /// <summary>
    /// currentAudioLanguageIndex indexes audioLanguageList, while currentLanguageIndex indexes
    /// LocalizationManager.LanguageList.
    /// </summary>
    private int currentAudioLanguageIndex;
    private int currentLanguageIndex;
    #endregion Sounds

    // [OPENGL]
    private bool usingOpenGL;

    /// <summary>
    /// Paired with editingControl, which holds the focused row number while editing and -1
    /// otherwise.
    /// </summary>
    private bool IsCurrentlyEditingValue;
    /// <summary>
    /// Recomputed in DrawOptionsMenuTabs after the tab strip and before the tab's rows, so the rows
    /// use normal rather than dimmed styles while focus is on the tabs or the bottom buttons.
    /// </summary>
    private bool tabsFocused;
    public MainMenu mainMenuReference;
    public GUISkin mainMenuSkin;
    private Vector3 previousFrameMousePosition;
    /// <summary>
    /// Debounces stick navigation: once a move is taken, the stick thresholds in the Navigation
    /// methods are ignored until StoppedNavigation sees both axes back near the centre. D-pad and
    /// keyboard presses are not affected.
    /// </summary>
    private bool dPadMovementInMenu;
    /// <summary>
    /// Reset to 0 each DrawOptionsMenus and bumped once per label row and once per Apply button, so
    /// after a draw it holds the row count that GamePadNavigationInSettings uses on the next event
    /// to wrap focusedControl.
    /// </summary>
    public int currentlyDrawingControl;
    public int editingControl;

    // Controller support
    private static float iconStepX = 0.125f;
    private static float iconStepY = 0.25f;

    /// <summary>
    /// Maps a control's handle name to the top-left UV of its cell on an icon sheet read as an 8 by
    /// 4 grid; for example "DPad Up" is (6 * 0.125, 3 * 0.25) = (0.75, 0.75). The two step fields
    /// are static fields declared above this one, so they are initialised first; moved below it,
    /// every entry would be computed from zero.
    /// </summary>
    private static Dictionary<string, Vector2> iconCoordinates = new Dictionary<string, Vector2> {
        { "DPad Down", new Vector2(iconStepX * 4, iconStepY * 3) },
        { "DPad Left", new Vector2(iconStepX * 5, iconStepY * 3) },
        { "DPad Up", new Vector2(iconStepX * 6, iconStepY * 3) },
        { "DPad Right", new Vector2(iconStepX * 7, iconStepY * 3) },

        { "Left Bumper", new Vector2(iconStepX*0, iconStepY*2) },
        { "Left Trigger", new Vector2(iconStepX*1, iconStepY*2) },
        { "Right Bumper", new Vector2(iconStepX*2, iconStepY*2) },
        { "Right Trigger", new Vector2(iconStepX*3, iconStepY*2) },

        { "Command", new Vector2(iconStepX*5, iconStepY*1) },
        { "Left Stick Button", new Vector2(iconStepX*2, iconStepY*1) },
        { "Right Stick Button", new Vector2(iconStepX*3, iconStepY*1) },
        
        // PS Specific icons
        { "Cross", new Vector2(iconStepX*0, iconStepY*3) },
        { "Square", new Vector2(iconStepX*1, iconStepY*3) },
        { "Triangle", new Vector2(iconStepX*2, iconStepY*3) },
        { "Circle", new Vector2(iconStepX*3, iconStepY*3) },
        { "TouchPad Button", new Vector2(iconStepX*6, iconStepY*2) },

        // XBox Specific icons
        { "A", new Vector2(iconStepX*0, iconStepY*3) },
        { "X", new Vector2(iconStepX*1, iconStepY*3) },
        { "Y", new Vector2(iconStepX*2, iconStepY*3) },
        { "B", new Vector2(iconStepX*3, iconStepY*3) },
        
        { "L1 button", new Vector2(iconStepX * 0, iconStepY * 2) },
        { "L2 button", new Vector2(iconStepX * 1, iconStepY * 2) },
        { "R1 button", new Vector2(iconStepX * 2, iconStepY * 2) },
        { "R2 button", new Vector2(iconStepX * 3, iconStepY * 2) },
        
        { "L3 button", new Vector2(iconStepX * 2, iconStepY * 1) },
        { "R3 button", new Vector2(iconStepX * 3, iconStepY * 1) }
    };

    /// <summary>
    /// Falls back to the MainMenuSkin resource only when no skin was assigned; a failed load leaves
    /// the field null.
    /// </summary>
    private void GetMainMenuSkinIfNotSet() {
        if (mainMenuSkin == null) {
            mainMenuSkin = Resources.Load("MainMenuSkin", typeof(GUISkin)) as GUISkin;
        }
    }

    /// <summary>
    /// Must run before the menu is drawn: it builds the resolution list, quality names and overlay
    /// pixel that the tabs index into, and makes the gamma preview object. Calling it again
    /// rebuilds the lists but keeps the existing preview object.
    /// </summary>
    public void Init(GameObject gammaImageRendererPrefab) {
        // With no prefab the error is logged and the gamma renderer stays null, so the gamma
        // dialog and SetGammaImageRenderActive cannot work.
        if (gammaImageRendererPrefab == null) {
            Debug.LogError("Missing reference to gamma image renderer game object! This should reference the prefab 'Gamma Image Renderer'.");
        }
        else if (gammaImageRenderer == null) {
            // The instance starts inactive and is only switched on while the gamma dialog is open;
            // its camera's targetTexture is read once here and drawn later as the preview.
            gammaImageRenderer = Object.Instantiate(gammaImageRendererPrefab);
            secondaryGammaEffect = gammaImageRenderer.GetComponent<GammaCorrectionEffect>();
            gammaImageRenderer.SetActive(false);
            gammaImageRenderTexture = gammaImageRenderer.GetComponent<Camera>().targetTexture;

            // Both capitalisations are searched for; when neither object exists the preview stays
            // unparented at the scene root.
            var gameLogic = GameObject.Find("GameLogic");
            if (gameLogic == null)
            {
                gameLogic = GameObject.Find("Gamelogic");
            }
            if (gameLogic != null)
            {
                gammaImageRenderer.transform.parent = gameLogic.transform;
            }
        }

        validResolutions = new List<Resolution>();
        // Keeps only modes at least 800 pixels wide; for example 640x480 is dropped while 800x600
        // and 1920x1080 stay.
        foreach (Resolution res in Screen.resolutions) {
            if (res.width >= 800)
                validResolutions.Add(res);
        }

        // Fallback in-case there is no valid resolution found
        if (validResolutions.Count == 0) {
            Debug.Log("No valid resolutions found. Using invalid ones. (Ignore this in editor)");
            validResolutions = Screen.resolutions.ToList();
        }

        // Matches on width and height only, so the first listed mode of that size is chosen
        // whatever its refresh rate; without a match selectedResolutionIndex stays -1 and
        // activeResolutionIndex keeps its previous value.
        int selectedWidth = Screen.currentResolution.width;
        int selectedHeight = Screen.currentResolution.height;
        selectedResolutionIndex = -1;
        for (int i = 0; i < validResolutions.Count; i++) {
            Resolution res = validResolutions[i];

            if (res.height == selectedHeight && res.width == selectedWidth) {
                selectedResolutionIndex = i;
                activeResolutionIndex = selectedResolutionIndex;
                break;
            }
        }

        qualitySettingsNames = QualitySettings.names;

        // A 1x1 black texture whose alpha is blackOverlayOpacity; Apply uploads the pixel to the
        // GPU.
        blackPixelWithAlpha = new Texture2D(1, 1);
        blackPixelWithAlpha.name = "SettingsMenu black pixel";
        blackPixelWithAlpha.SetPixel(0, 0, new Color(0f, 0f, 0f, blackOverlayOpacity));
        blackPixelWithAlpha.Apply();

		// [AMAUDIO]
		newUIScale = Settings.UIScale;
		// Every AudioLanguage enum value, in enum order; AudioLanguageSetting indexes this array
		// with currentAudioLanguageIndex.
		audioLanguageList = ConsoleCompilationHelper.GetEnumValues<AudioLanguage>();

        // [OPENGL]
        this.usingOpenGL = SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL");

        // The PS4 platform always reports false here, whatever the graphics device version string
        // says.
        if(Application.platform == RuntimePlatform.PS4) {
            this.usingOpenGL = false;
        }
    }

    /// <summary>
    /// Runs each frame outside OnGUI and polls the legacy Input API while a keyboard binding is
    /// pending, for Shift keys and mouse buttons, alongside the KeyDown capture in
    /// CheckForKeyPress. Escape ends either kind of prompt.
    /// </summary>
    public void Update() {
        // Only check for keyboard input during binding when not using joystick
        if (waitingForKeyboardBinding) {
            if (Input.GetKeyDown(KeyCode.LeftShift)) {
                SetKeyBinding(KeyCode.LeftShift, activeKeyBinding);
            }
            else if (Input.GetKeyDown(KeyCode.RightShift)) {
                SetKeyBinding(KeyCode.RightShift, activeKeyBinding);
            }

            // A joystick button press during a keyboard binding closes the prompt without changing
            // any binding.
            const int firstJoystickButton = (int)KeyCode.JoystickButton0;
            const int lastJoystickButton = (int)KeyCode.JoystickButton19;
            for (int i = firstJoystickButton; i < lastJoystickButton; i++)
            {
                if (Input.GetKeyDown((KeyCode)i))
                {
                    StopWaitingForBindings();
                }
            }

            // Mouse0 through Mouse6 inclusive are bound like keys through SetKeyBinding.
            const int firstMouseButton = (int)KeyCode.Mouse0;
            const int lastMouseButton = (int)KeyCode.Mouse6;
            for (int i = firstMouseButton; i <= lastMouseButton; i++)
            {
                if (Input.GetKeyDown((KeyCode)i))
                {
                    SetKeyBinding((KeyCode)i, activeKeyBinding);
                }
            }
        }

        // Cancel binding when the user presses escape
        if (waitingForJoystickBinding || waitingForKeyboardBinding) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                StopWaitingForBindings();
            }
        }
    }

    /// <summary>
    /// The joystick version is now in the CheckForJoystickInput()
    /// </summary>
    private void SetKeyBinding(KeyCode keyCode, KeybindingsMapper.Action action)
    {
        // Escape key is reserved for panel-closing.

        if (keyCode != KeyCode.Escape)
        {
            // Keyboard bindings reach KeybindingsMapper and are saved at once, unlike joystick
            // bindings, which are only saved when the settings are next saved.
            toggleSound.PlayAll();
            // Update KeybindingsMapper and serialized preferences
            KeybindingsMapper.SetKeybinding(keyCode, action);
            GameFileSerializer.SaveCurrentGameExcludingProgress();
        }
        else
        {
            // Escape never becomes a binding; it only plays the back sound and closes the prompt.
            backSound.PlayAll();
        }

        // Runs on both paths, so the prompt always closes after one key.
        StopWaitingForBindings();
    }

    private void StopWaitingForBindings() {
        waitingForKeyboardBinding = false;
        waitingForJoystickBinding = false;

        activeKeyBinding = KeybindingsMapper.Action.NumActions;
        activeKeyBindingName = string.Empty;

        activeJoystickBinding = KeybindingsMapper.Action.NumActions;
        activeJoystickBindingName = string.Empty;

        // The isOrWasJust flags are cleared 0.1 s later in unscaled real time instead of now, so
        // IsBindingKey stays true for the rest of this frame and a few after; this stops the same
        // press from also navigating rows, switching tabs or closing the menu.
        DelayedExecution.AddDelayedCallback(0.1f, () => { isOrWasJustBindingKey = false; isOrWasJustBindingJoystick = false; }, false, DelayedExecution.Mode.RealTime);
    }

    private void WaitingForKeyPressGUI() {
		// Fixed 200x200 box at 40% of the width and 45% of the height; at 1920x1080 it starts at
		// (768, 486).
		Rect waitingForKeyPressRect = new Rect(Screen.width * 0.4f, Screen.height * 0.45f, 200f, 200f);
		
		string buttonLabel = string.Empty;
		// The localized current button name is only fetched in joystick mode; the keyboard prompt
		// shows activeKeyBindingName instead.
		if (Settings.UseJoystick) {
			buttonLabel = LocalizationManager.GetMenuString(activeJoystickBindingName);
		}

		// Arabic puts the key name before the instruction, so the two format arguments swap
		// places.
		string format = LocalizationManager.IsArabic ? "{1} {0}" : "{0} {1}";

		// isOrWasJustBindingKey picks the keyboard wording; otherwise the gamepad wording is
		// shown.
		string label = isOrWasJustBindingKey ?
									string.Format(format, LocalizationManager.GetMenuString("UnlocalizedEnterKey"), activeKeyBindingName):
									string.Format(format, LocalizationManager.GetMenuString("UnlocalizedPressButton"), buttonLabel);

		// The implicit conversion returns the skin's own GUIStyle object, so the colour is changed
		// on that shared style for this one label and restored right after drawing.
		GUIStyle s = WaitingForKeybindingStyle;
		var old = s.normal.textColor;
		s.normal.textColor = new Color(s.normal.textColor.r, s.normal.textColor.g, s.normal.textColor.g, 3);
		GUI.Label(waitingForKeyPressRect, label, WaitingForKeybindingStyle);
		s.normal.textColor = old;
    }

    /// <summary>
    /// Binds whatever key the current KeyDown event carries, Escape included (SetKeyBinding then
    /// only cancels). Returning true tells DrawOptionsMenus to skip the rest of this event's
    /// drawing.
    /// </summary>
    private bool CheckForKeyPress()
    {
        if (Event.current.type == EventType.KeyDown)
        {
            Debug.Log(Event.current.keyCode);
            SetKeyBinding(Event.current.keyCode, activeKeyBinding);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Walks the device's controls in order and returns the Target of the first one whose
    /// WasPressed is set this frame; null entries are skipped, and InputControlType.Count is the
    /// not-found value returned with false.
    /// </summary>
    private static bool TryFindClickedButton(InputDevice gamepad, out InputControlType pressedButton)
    {
        foreach (var control in gamepad.Controls)
        {
            if (control == null) {
                continue;
            }
            
            if (control.WasPressed) {
                pressedButton = control.Target;
                return true;
            }
        }

        pressedButton = InputControlType.Count;
        return false;
	}

    /// <summary>
    /// Only the active device is searched; true means a button was bound and the prompt closed.
    /// </summary>
    private bool CheckForJoystickInput() {
        InputControlType pressedButton;
        if (TryFindClickedButton(InputManager.ActiveDevice, out pressedButton)) {

            // An ignored control returns false without closing the prompt, so the player can still
            // press another button.
            if (ignoreBindings.Contains(pressedButton.ToString())) {
                return false;
            }
            
			// Only the in-memory mapping changes here; it is written to disk when SaveSettings
			// next runs, for example from HideMenu.
			KeybindingsMapper.SetJoystickKeybinding(pressedButton, activeJoystickBinding);

			StopWaitingForBindings();
            return true;
		}

        return false;
    }

    /// <summary>
    /// Called once per Layout event from DrawOptionsMenus before any row is drawn, so it works with
    /// the row count and editable fields left by the previous draw. It handles cancel, moving
    /// between the tabs, rows and bottom buttons, bumper tab switching, row wrapping and edit-mode
    /// toggling.
    /// </summary>
    private void GamePadNavigationInSettings() {
        InputHandler.RefreshGamepads();
        InputDevice gamepad = InputManager.ActiveDevice;

        // Read once and passed on to SetEditedControl, because the frame guard would make a second
        // read in this frame return false.
        bool cancelButtonPressed = GamepadCancelButtonPressed;

        // Gotta be handled every draw call for responsiveness
        if (cancelButtonPressed && !isOrWasJustBindingJoystick && !IsAdjustingGamma) {
            // In Options, the first cancel leaves edit mode and the next returns focus to the
            // tabs; either way focusedControl is set to -1, which the wrapping below turns into
            // the last row. With focus in EditingValue nothing happens here and SetEditedControl
            // handles the cancel.
            if (currentGamepadFocus == GamepadFocus.Options) {
                if (IsCurrentlyEditingValue) {
                    editingControl = -1;
                    IsCurrentlyEditingValue = false;
                    
					backSound.PlayAll();
                }
                else {
                    backSound.PlayAll();
                    currentGamepadFocus = GamepadFocus.Tabs; 
                }

                focusedControl = -1;
            }
            else if (currentGamepadFocus == GamepadFocus.Tabs) {
                HideMenu();
            }
        }

        bool navigationUpOrDown = NavigationUp() || NavigationDown();

        if (currentGamepadFocus == GamepadFocus.Tabs) {
            // Confirm on the tab strip moves into the tab's rows at row 1; the press is consumed,
            // so no row acts on it in this frame.
            if (GamepadSelectButtonPressed && !isOrWasJustBindingJoystick) {
                currentGamepadFocus = GamepadFocus.Options;
                focusedControl = 1;

                selectSound.PlayAll();
            }

            // Up or down flips focus between the tab strip and the Back/Defaults pair.
            if (navigationUpOrDown) {
                currentGamepadFocus = GamepadFocus.BackAndResetButtons;
            }
        }
        else if (currentGamepadFocus == GamepadFocus.BackAndResetButtons) {
            if (navigationUpOrDown) {
                currentGamepadFocus = GamepadFocus.Tabs; 
            }
        }


        if (gamepad.LeftBumper.WasPressed && !IsBindingKey) {
            // Steps one tab left with wrap-around, 0 to 3, 3 to 2, 2 to 1 and 1 to 0.
            if (currentOptionsMenuSelection == 0) {
                currentOptionsMenuSelection = 3;
            }
            else if (currentOptionsMenuSelection == 1) {
                currentOptionsMenuSelection = 0;
            }
            else if (currentOptionsMenuSelection == 2) {
                currentOptionsMenuSelection = 1;
            }
            else if (currentOptionsMenuSelection == 3) {
                currentOptionsMenuSelection = 2;
            }

            // The tab sound is only played while the left stick is about centred (under 0.05).
            if (Math.Abs(gamepad.LeftStickX.Value) < 0.05f) {
				toggleSound.PlayAll();
            }

            // Changing tabs drops any edit in progress and, if editing, restores the focus held
            // before editing started.
            IsCurrentlyEditingValue = false;
            editingControl = -1;
            if(currentGamepadFocus == GamepadFocus.EditingValue) {
                currentGamepadFocus = previousGamepadFocus;
            }
        }
        if (gamepad.RightBumper.WasPressed && !IsBindingKey) {
            // Steps one tab right with wrap-around, 3 back to 0.
            if (currentOptionsMenuSelection == 0) {
                currentOptionsMenuSelection = 1;
            }
            else if (currentOptionsMenuSelection == 1) {
                currentOptionsMenuSelection = 2;
            }
            else if (currentOptionsMenuSelection == 2) {
                currentOptionsMenuSelection = 3;
            }
            else if (currentOptionsMenuSelection == 3) {
                currentOptionsMenuSelection = 0;
            }

            IsCurrentlyEditingValue = false;
            editingControl = -1;

			toggleSound.PlayAll();

            if (currentGamepadFocus == GamepadFocus.EditingValue) {
                currentGamepadFocus = previousGamepadFocus;
            }
        }


        // Rows move one step per press while no value is being edited and no binding is in
        // progress; this runs whatever the focus, and the wrap below keeps the number in range.
        if (NavigationDown() && !IsCurrentlyEditingValue && !IsBindingKey) {
            dPadMovementInMenu = true;
            focusedControl++;
        }
        if (NavigationUp() && !IsCurrentlyEditingValue && !IsBindingKey) {
            dPadMovementInMenu = true;
            focusedControl--;
        }

        if (StoppedNavigation()) {
            dPadMovementInMenu = false;
        }

        if(currentGamepadFocus == GamepadFocus.BackAndResetButtons) {
            // On the bottom pair, left and right move between Back (1) and Defaults (2).
            if(gamepad.DPadLeft.WasPressed || Input.GetKeyDown(KeyCode.LeftArrow)) {
                focusedControl--;
            }
            if (gamepad.DPadRight.WasPressed || Input.GetKeyDown(KeyCode.RightArrow)) {
                focusedControl++;
            }
        }

        // Keep the selected index within valid range.
        if(focusedControl < 1 && !isOrWasJustBindingJoystick) {
            focusedControl = currentlyDrawingControl;
        }
        if (focusedControl > currentlyDrawingControl && !isOrWasJustBindingJoystick) {
            focusedControl = 1;
        }

        SetEditedControl(cancelButtonPressed);

        // Mouse has priority. If the mouse moved, return the focus to the tabs.
        bool mouseMoved = (Input.mousePosition - previousFrameMousePosition).magnitude > 0.1f;
        // Any mouse movement over 0.1 pixels hands control back to the tab strip, so mouse and
        // gamepad focus do not fight.
        if (mouseMoved) {
            currentGamepadFocus = GamepadFocus.Tabs;
        }

        previousFrameMousePosition = Input.mousePosition;
    }

    private void DrawGammaDialog()
    {
        if (IsAdjustingGamma)
        {
            // DrawOptionsMenus disables GUI while the dialog is open, so it is re-enabled here for
            // the slider and OK button.
            GUI.enabled = true;

            Rect buttonRect = AdjustGamma();
            // The OK button is always shown as focused, since it is the only button in the dialog.
            HighlightRect(buttonRect);

			bool ok = GUI.Button(buttonRect, LocalizationManager.GetMenuString("Ok"));

			// Exit the gamma editing when the player is done
            if (ok || GamepadSelectButtonPressed)
            {
                // Closing hides the preview object and saves at once; Settings.Gamma was already
                // written while the slider moved.
                selectSound.PlayAll();

                IsAdjustingGamma = false;
                gammaImageRenderer.SetActive(false);

                SaveSettings();
            }
        }
    }

    /// <summary>
    /// Panel rect centred on the screen; at 1920x1080 with the default 500x400 it is (710, 340,
    /// 500, 400).
    /// </summary>
    private Rect settingsRect {
        get {
            var center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            return new Rect(center.x - windowWidth * 0.5f, center.y - windowHeight * 0.5f, windowWidth, windowHeight);
        }
    }

    /// <summary>
    /// Stacks a 60-pixel tab strip at the top of the panel, the tab's content area below it and the
    /// Back/Defaults buttons under that. With the default 400 height the content area is 337 pixels
    /// tall, and the 40-pixel buttons extend below the panel into the 20-pixel background border.
    /// </summary>
    private void DrawOptionsMenuTabs() {
        DrawSettingsMenuBackground();

        Rect buttonRect = settingsRect;
        buttonRect.height = 60f;
        GUI.Box(buttonRect, string.Empty, "OptionsMenuBoxTransparent");

        // Gamepad left/right on the tab strip and mouse clicks both arrive through this return
        // value.
        int selectedTab = SelectionGridWithJoystickSupport(buttonRect, currentOptionsMenuSelection, optionsMenuSelection);
        if (selectedTab != currentOptionsMenuSelection) {
            toggleSound.PlayAll();
            currentOptionsMenuSelection = selectedTab;
        }

        tabsFocused = currentGamepadFocus == GamepadFocus.Tabs || currentGamepadFocus == GamepadFocus.BackAndResetButtons;
        
        // Clears the change flag raised by the tab strip so that only edits in the tab's rows make
        // the tab call ApplySettingsToScene.
        GUI.changed = false;
       
        Rect dividerRect = buttonRect;
        dividerRect.height = 3f;
        dividerRect.y = settingsRect.y + buttonRect.height;

        Rect contentBoxRect = dividerRect;
        contentBoxRect.y = dividerRect.y;
        // Height left after the tab strip and divider; for example 400 - 3 - 60 = 337.
        contentBoxRect.height = settingsRect.height - dividerRect.height - buttonRect.height;

        GUILayout.BeginArea(contentBoxRect, string.Empty, "OptionsMenuBoxTransparent");

        switch (currentOptionsMenuSelection) {
            case 0:
                DrawAudioTab();
                break;
            case 1:
                DrawVideoTab();
                break;
            case 2:
                DrawControlsTab();
                break;
            case 3:
                DrawGeneralTab();
                break;
            default:
                break;
        }
        GUILayout.EndArea();

        // Draw BACK and DEFAULTS buttons 
        if (currentGamepadFocus == GamepadFocus.BackAndResetButtons) {
            // On the bottom pair the row counter is overwritten so Back is row 1 and Defaults row
            // 2, which makes the wrapping in GamePadNavigationInSettings use the range 1 to 2 on
            // the next event.
            currentlyDrawingControl = 1; 
        }
        Rect backButtonRect = buttonRect;
        backButtonRect.y = contentBoxRect.height + contentBoxRect.y;
        backButtonRect.height = 40f;
        backButtonRect.width = 120f;

        if (GUI.Button(backButtonRect, 
						LocalizationManager.GetMenuString("Back"),
						"BackButton")) {
			HideMenu();
        }

        if (currentGamepadFocus == GamepadFocus.BackAndResetButtons) {
            currentlyDrawingControl++;
        }

        Rect defaultsButtonRect = buttonRect;
        defaultsButtonRect.y = contentBoxRect.height + contentBoxRect.y;
        defaultsButtonRect.height = 40f;
        defaultsButtonRect.width = 250f;
        // Right-aligns the Defaults button with the panel edge: x = panel x + 500 - 250 with the
        // default width.
        defaultsButtonRect.x = buttonRect.x + buttonRect.width - defaultsButtonRect.width;
        
        if (GUI.Button(defaultsButtonRect, 
					   LocalizationManager.GetMenuString("Defaults"),
					   "OptionsResetToDefaultsButton")) {
            ResetCurrentlySelectedOptions();
        }

        // Gamepad confirm on the focused bottom button does what a click would.
        if (currentGamepadFocus == GamepadFocus.BackAndResetButtons) {
            if (focusedControl == 1) {
                HighlightRect(backButtonRect);

                if (GamepadSelectButtonPressed) {
                    HideMenu();
                }
            }
            else if (focusedControl == 2) {
                HighlightRect(defaultsButtonRect);

                if (GamepadSelectButtonPressed) {
                    ResetCurrentlySelectedOptions();
                }
            }
        }
    }

    private void DrawSettingsMenuBackground() {
        Rect backgroundRect = settingsRect;
        // Grows the panel rect by 20 pixels on every side for the border box.
        backgroundRect.x -= 20f;
        backgroundRect.y -= 20f;
        backgroundRect.width += 40f;
        backgroundRect.height += 40f;

        GUI.Box(backgroundRect, string.Empty, "SettingsBoxBorder");
    }

    /// <summary>
    /// Resets only the visible tab's Settings values; nothing is applied to the scene or saved
    /// here.
    /// </summary>
    private void ResetCurrentlySelectedOptions() {
        switch (currentOptionsMenuSelection) {
            case 0:
                ResetAudioOptions();
                break;
            case 1:
                ResetVideoOptions();
                break;
            case 2:
                ResetControllerOptions();
                break;
            case 3:
                ResetGeneralOptions();
                break;
            default:
                break;
        }
        selectSound.PlayAll();
    }

    /// <summary>
    /// Leaves the menu: focus goes back to the tabs, the main menu flag is cleared and its focus
    /// restored, the in-level renderer is hidden when there is one, and the current Settings are
    /// applied to the scene and saved.
    /// </summary>
    private void HideMenu() {
        currentGamepadFocus = GamepadFocus.Tabs;

		MainMenu.displayOptions = false;

		if(mainMenuReference != null) {
			mainMenuReference.SetOptionsFocus();
		}

		// The main menu has no player; in a level the renderer component itself may be absent.
		var settingsRenderer = AssetManager.Player != null ? AssetManager.Player.GetComponentInChildren<SettingsMenuRenderer>() : null;
		if (settingsRenderer != null) {
			settingsRenderer.HideOptions();
		}

        ApplySettingsToScene();

		SaveSettings();

		backSound.PlayAll();
    }

    /// <summary>
    /// Re-enables GUI so the prompt is not drawn greyed out, then captures input for whichever
    /// prompt is open; true means a binding was captured this event.
    /// </summary>
    private bool WaitForKeyBinding() {
        GUI.enabled = true;
        WaitingForKeyPressGUI();
        
        if (waitingForKeyboardBinding) {
            return CheckForKeyPress();
        }
        if (waitingForJoystickBinding) {
            return CheckForJoystickInput();
        }

        return false;
    }

    /// <summary>
    /// Entry point called from OnGUI, once per GUI event.
    /// </summary>
    public void DrawOptionsMenus() {
        // Every control drawn after this is disabled while a prompt or the gamma dialog is open,
        // except where a method turns GUI back on.
        if (waitingForKeyboardBinding || waitingForJoystickBinding || IsAdjustingGamma) {
            GUI.enabled = false;
        }
        // Navigation reads edge-triggered input, so it runs once per frame on the Layout event
        // rather than on every event.
        if (UnityEngine.Event.current.type == EventType.Layout) {
            GamePadNavigationInSettings();
        }

        // A fresh list each event, refilled as the rows are drawn below.
        validEditableFields = new List<int>();
        if (waitingForKeyboardBinding || waitingForJoystickBinding) {
            // On a captured binding the menu is not drawn for the rest of this event.
            if (WaitForKeyBinding()) {
                return;
            }

            GUI.enabled = false;
        }

        // Rows count up from here during drawing; the total is what navigation wraps against next
        // time.
        currentlyDrawingControl = 0;
        
        UpdateOptionHeaderLanguage();
        if (IsAdjustingGamma) {
            DrawGammaDialog();
        }
        else {
            DrawOptionsMenuTabs();
        }
    }

    /// <summary>
    /// Rebuilds the tab captions once per language change, in the same audio, video, controls,
    /// general order the tab index relies on.
    /// </summary>
    private void UpdateOptionHeaderLanguage() {
        if (lastKnownLanguage.Equals(LocalizationManager.ActiveLanguage.language)) {
            return;
        }

        lastKnownLanguage = LocalizationManager.ActiveLanguage.language;

        string videoString = LocalizationManager.GetMenuString("Video");
        string audioString = LocalizationManager.GetMenuString("Audio");
        string controlsString = LocalizationManager.GetMenuString("Controls");
        string generalString = LocalizationManager.GetMenuString("General");

        optionsMenuSelection = new string[] { audioString, videoString, controlsString, generalString };
    }

    private void ResetVideoOptions()
    {
        // Only Settings values change; the screen is not resized and the Resolution row still
        // shows selectedResolutionIndex until ApplyResolutionSettings next runs.
        Settings.Resolution = new Resolution
        {
            width = 1024,
            height = 768,
            refreshRate = 60,
        };
        Settings.GraphicsQualityLevel = 4;

        Settings.FullScreen = true;
        Settings.UseFXAA = true;
        Settings.UseVsync = true;
        Settings.Gamma = 1f;
        Settings.UseDynamicLightShafts = false;
        Settings.UseDOF = true;
        Settings.UseSSAO = true;
    }

    private void ResetAudioOptions()
    {
        Settings.MasterVolume = 1f;
        Settings.EffectsVolume = 1f;
        Settings.AmbientVolume = 1f;
        Settings.MusicVolume = 1f;
    }

    private void ResetControllerOptions()
    {
        // Clear all keyboard and mouse bindings
        KeybindingsMapper.LoadDefaultConfig();

        Settings.MouseSensitivity = 1f;
        Settings.UseMouseSmoothing = false;
        Settings.InvertMouseY = false;
        Settings.UseJoystick = false;
    }

    private void ResetGeneralOptions() {
        Settings.SelectedLanguage = "English";
        Settings.SelectedAudioLanguage = "English";

        // The text and audio language fields are written to Settings only; LocalizationManager is
        // not switched here.
        Settings.ShowCrosshair = true;
		Settings.ShowCommentary = false;
		Settings.ShowSubtitles = true;

        Settings.PajamasType = 0;
        Settings.FieldOfView = 80f;
    }

    /// <summary>
    /// Draws the subtitle, commentary and crosshair toggles, an optional field-of-view slider, the
    /// text language and outfit selectors and an Apply button, then applies scene settings when
    /// anything changed.
    /// </summary>
    private void DrawGeneralTab() {
        GetMainMenuSkinIfNotSet();

		Settings.ShowSubtitles = LabeledToggle(Settings.ShowSubtitles, "ShowSubtitles");
		Settings.ShowCommentary = LabeledToggle(Settings.ShowCommentary, "ShowCommentary");
		Settings.ShowCrosshair = LabeledToggle(Settings.ShowCrosshair, "ShowCrosshair");

		// The field-of-view row exists only in the first-person camera state, so the row count and
		// row numbers below it depend on the camera.
		if(CameraRigReferences.Instance.State == CameraRigReferences.CameraState.FirstPerson) {
            // Range 60 to 90 shown with no decimals; for example 80.4 shows as "80".
            Settings.FieldOfView = LabeledSlider(Settings.FieldOfView, 60, 90, "FieldOfView", fov => fov.ToString("N0"));
    	}

        GUILayout.BeginHorizontal();
        LocalizationLabel("Language", labelWidth);
		TextLanguageSetting();
        GUILayout.EndHorizontal();
        
        GUILayout.BeginHorizontal();
		LocalizationLabel("Pajamas", labelWidth);

		PajamasSettings();
		GUILayout.EndHorizontal();

		// To place the next button outside the box:
        // In case we got a vertical scroll-bar in the box, add the width to the x but subtract it from the width.
        Rect applyButtonRect = GUILayoutUtility.GetLastRect();
        // Coordinates are inside the GUILayout area, so the button's x is taken from the width of
        // the last row; the width and height set here are replaced by the measured label size
        // below.
        applyButtonRect.x = applyButtonRect.width - 100f;
        applyButtonRect.width = 100f;
        applyButtonRect.y += applyButtonRect.height + 20f;

        // The Apply button counts as a row so gamepad focus can reach it.
        currentlyDrawingControl++;
        bool focused = currentGamepadFocus == GamepadFocus.Options && focusedControl == currentlyDrawingControl;
        InputDevice gamepad = InputManager.ActiveDevice;
		string label = LocalizationManager.GetMenuString("Apply");
        bool applyButtonPressed = focused && gamepad != null && GamepadSelectButtonPressed;
        GUIContent buttonLabel = new GUIContent(label);

        Rect rect = applyButtonRect;
        Vector2 size = GUI.skin.GetStyle("ButtonGroup").CalcSize(buttonLabel);
        rect.width = size.x;
        rect.height = size.y;

        if (currentlyDrawingControl == focusedControl && currentGamepadFocus == GamepadFocus.Options) {
            HighlightRect(rect);
        }

        // Apply reapplies the chosen text language and the audio language held in audioLanguage,
        // copies both into Settings and raises GUI.changed so the scene settings are applied
        // below.
        if (GUI.Button(rect, buttonLabel, "ButtonGroup") || applyButtonPressed) {
            OnScreenLog.Add("Hit Apply Button");
			toggleSound.PlayAll();

            LocalizationManager.SetLanguage(currentLanguageIndex);
            Settings.SelectedLanguage = LocalizationManager.ActiveLanguage.language;

            LocalizationManager.SetAudioLanguage(audioLanguage);
			Settings.SelectedAudioLanguage = LocalizationManager.ActiveAudioLanguage.language;

			GUI.changed = true;
        }

		if (GUI.changed) {
			ApplySettingsToScene();
		}
    }

    /// <summary>
    /// Audio language selector, bound to audioLanguageList through currentAudioLanguageIndex; the
    /// selector may return one past either end, which is wrapped here.
    /// </summary>
    private void AudioLanguageSetting() {
        int lastIndex = currentAudioLanguageIndex;

        // The index is taken from the active audio language only while audioLanguage is still
        // empty, that is, on the first draw.
        if (string.IsNullOrEmpty(audioLanguage)) {
            // Set the current index based on the active audio language
            for (int i = 0; i < audioLanguageList.Length; i++) {
                bool isActiveLanguage = audioLanguageList[i].ToString().Equals(LocalizationManager.ActiveAudioLanguage.language,StringComparison.OrdinalIgnoreCase);

                if (isActiveLanguage) {
                    currentAudioLanguageIndex = i;
                    break;
                }
            }
        }

		// Finds the LanguageList entry whose name equals the enum value's name, ignoring case;
		// audioLanguage is null when there is none.
		audioLanguage = LocalizationManager.LanguageList.Find(l => string.Equals(l, audioLanguageList[currentAudioLanguageIndex].ToString(),StringComparison.OrdinalIgnoreCase));

        bool oldState = GUI.enabled;

        int count = audioLanguageList.Length;
        currentAudioLanguageIndex = LabeledSelectorLocalizedFont(currentAudioLanguageIndex, 0, count, audioLanguage, false);

        GUI.enabled = oldState;

        // Wraps the selector's result: with 3 entries, 3 becomes 0 and -1 becomes 2; a single
        // entry stays at 0.
        if (count == 1) {
            currentAudioLanguageIndex = 0;
        }
        else if (currentAudioLanguageIndex >= count) {
            currentAudioLanguageIndex = 0;
        }
        else if (currentAudioLanguageIndex < 0) {
            currentAudioLanguageIndex = count - 1;
        }

        // Custom implementation required for dirty state detection. (Using UnityEngine.Event.current seems to be very unreliable at times?)
        if (lastIndex != currentAudioLanguageIndex) {
            // When the index moved in this call, LocalizationManager and Settings are updated from
            // audioLanguage and GUI.changed is raised.
            LocalizationManager.SetAudioLanguage(audioLanguage);
			Settings.SelectedAudioLanguage = LocalizationManager.ActiveAudioLanguage.language;
            GUI.changed = true;
        }
    }

    /// <summary>
    /// Text language selector over LocalizationManager.LanguageList; a change is applied at once,
    /// without waiting for Apply.
    /// </summary>
    private void TextLanguageSetting() {
        int lastIndex = currentLanguageIndex;

        // Set the current index based on the active language
        if (string.IsNullOrEmpty(languageLabel)) {
            for (int i = 0; i < LocalizationManager.LanguageList.Count; i++) {
                bool isActiveLanguage = LocalizationManager.LanguageList[i].ToString().Equals(LocalizationManager.ActiveLanguage.language, StringComparison.OrdinalIgnoreCase);

                if (isActiveLanguage) {
                    currentLanguageIndex = i;
                    break;
                }
            }
        }

        languageLabel = LocalizationManager.LanguageList[currentLanguageIndex];

        bool oldState = GUI.enabled;

        int count = LocalizationManager.LanguageList.Count;
        currentLanguageIndex = LabeledSelectorLocalizedFont(currentLanguageIndex, 0, count, languageLabel, true);

        GUI.enabled = oldState;

        // Same wrapping as the audio selector: past the end goes to 0, below 0 to the last entry.
        if (count == 1) {
            currentLanguageIndex = 0;
        }
        else if (currentLanguageIndex >= count) {
            currentLanguageIndex = 0;
        }
        else if (currentLanguageIndex < 0) {
            currentLanguageIndex = count - 1;
        }

        if (lastIndex != currentLanguageIndex) {
            // Switches language by index immediately, so the tab captions are rebuilt on the next
            // DrawOptionsMenus.
            LocalizationManager.SetLanguage(currentLanguageIndex);
            Settings.SelectedLanguage = LocalizationManager.ActiveLanguage.language;
            GUI.changed = true;
        }
    }

    private void PajamasSettings()
    {
        bool oldState = GUI.enabled;

        // With no outfit singleton or list the row shows only its label and the thumbnail is not
        // drawn.
        if (PersistentSingleton<Pajamas>.Instance == null ||
            PersistentSingleton<Pajamas>.Instance.ActivePajamas == null)
        {
            return;
        }

        var count = PersistentSingleton<Pajamas>.Instance.ActivePajamas.Count;
        // Keeps a stored index inside the current list; for example a saved 5 with three outfits
        // becomes 2.
        Settings.PajamasType = Mathf.Clamp(Settings.PajamasType, 0, PersistentSingleton<Pajamas>.Instance.ActivePajamas.Count - 1);
        string labelName = PersistentSingleton<Pajamas>.Instance.ActivePajamas[Settings.PajamasType].name;

        int previousPajamasType = Settings.PajamasType;
        Settings.PajamasType = LabeledSelector(Settings.PajamasType, 0, count, labelName);

        // Wraps the selector's result the same way as the language rows.
        if (Settings.PajamasType >= count)
        {
            Settings.PajamasType = 0;
        }
        else if (Settings.PajamasType < 0)
        {
            Settings.PajamasType = count - 1;
        }

        if (previousPajamasType != Settings.PajamasType)
        {
            // The outfit swap is triggered only when the index actually changed.
            PersistentSingleton<Pajamas>.Instance.ChangePajamas();
        }
        // The thumbnail is drawn as a 64x64 square just below the last laid-out rect, followed by
        // a layout gap of the same size.
        Rect thumbnailRect = GUILayoutUtility.GetLastRect();
        thumbnailRect.y += thumbnailRect.height;
        thumbnailRect.width = 64;
        thumbnailRect.height = 64;

        GUI.DrawTexture(thumbnailRect, PersistentSingleton<Pajamas>.Instance.ActivePajamas[Settings.PajamasType].thumbnail);

        GUILayout.Space(thumbnailRect.height);

        GUI.enabled = oldState;
    }

    private void DrawAudioTab() {
		// Volumes run 0 to 1 and show as percentages; 0.75 reads "75%".
		Settings.MasterVolume = LabeledSlider(Settings.MasterVolume, 0f, 1f, "MasterVolume", RatioPercentageFormatter);
		Settings.EffectsVolume = LabeledSlider(Settings.EffectsVolume, 0f, 1f, "EffectsVolume", RatioPercentageFormatter);
		Settings.AmbientVolume = LabeledSlider(Settings.AmbientVolume, 0f, 1f, "AmbientVolume", RatioPercentageFormatter);
		Settings.MusicVolume = LabeledSlider(Settings.MusicVolume, 0f, 1f, "MusicVolume", RatioPercentageFormatter);

        // The 5.1 toggle is shown only when the loaded scene is _MainMenu, and uses the literal
        // text "5.1" instead of a localized label.
        if (Application.loadedLevelName == "_MainMenu") {
            Settings.UseAudio5_1 = LabeledToggle(Settings.UseAudio5_1, "UseAudio5_1", false, true, "5.1");
        }

		if (GUI.changed) {
			ApplySettingsToScene();
		}
    }

    /// <summary>
    /// Quality button cycles Settings.GraphicsQualityLevel through qualitySettingsNames: left click
    /// steps up, right click steps down, with wrap-around.
    /// </summary>
    private void DisplayQualitySetting() {
        int tempQualityLevel = Settings.GraphicsQualityLevel;

        try {
            // The button text is the key "QualityLevel" plus the level's name; an out-of-range
            // stored level makes this lookup throw, and the catch below logs it and skips the row
            // for this event.
            bool qualityButtonClicked = LabeledButton("QualityLevel", "QualityLevel"+qualitySettingsNames[Settings.GraphicsQualityLevel], false, true, true, false);

            if (qualityButtonClicked) {
                toggleSound.PlayAll();
                if (Event.current.button == 0) {
                    tempQualityLevel++;
                }
                else if (Event.current.button == 1) {
                    tempQualityLevel--;
                }

                GUI.changed = true;
            }

            if (tempQualityLevel != Settings.GraphicsQualityLevel) {
                Settings.GraphicsQualityLevel = tempQualityLevel;
                
                // Wraps against the number of levels: with 6 levels, 6 becomes 0 and -1 becomes 5.
                if (Settings.GraphicsQualityLevel >= qualitySettingsNames.Length) {
                    Settings.GraphicsQualityLevel = 0;
                }
                else if (Settings.GraphicsQualityLevel < 0) {
                    Settings.GraphicsQualityLevel = qualitySettingsNames.Length - 1;
                }
            }
        }
        catch(Exception ex) {
            Debug.LogError(string.Format("An exception occured while displaying quality settings: {0}", ex));
        }
    }

    private void DrawVideoTab() { 
        // Opening the scroll view must not count as a settings change, so the change flag is
        // restored; the view stays open until EndScrollView at the end of this method, so any
        // early return in between would unbalance the GUI layout.
        bool oldState = GUI.changed;
        controlsScroll = ScrollWithJoystickSupport(controlsScroll);
        GUI.changed = oldState;
        
        ResolutionSetting();
		DisplayQualitySetting();
		Settings.FullScreen = LabeledToggle(Settings.FullScreen, "Fullscreen");

		// Opens the gamma dialog; DrawOptionsMenus shows it instead of the tabs from the next
		// event on.
		if (LabeledButton("Gamma", "Adjust", false, true, true, false)) {
            selectSound.PlayAll();

            gammaImageRenderer.SetActive(true);
            IsAdjustingGamma = true;
		}

        Settings.UseSSAO = LabeledToggle(Settings.UseSSAO, "SSAO");
        Settings.UseFXAA = LabeledToggle(Settings.UseFXAA, "FXAA");
        Settings.UseDOF = LabeledToggle(Settings.UseDOF, "DOF");
        Settings.UseVsync = LabeledToggle(Settings.UseVsync, "VSync");
        Settings.UseDynamicLightShafts = LabeledToggle(Settings.UseDynamicLightShafts, "DynLightShafts");

        // The VR rows appear only when VR is on, adding rows to the count that gamepad navigation
        // uses.
        if (Settings.UseVR) {
            float positionScaleX = LabeledSlider(Settings.VRPositionScale.x, 0.0f, 1.0f, "VR Position Scale X");
            float positionScaleY = LabeledSlider(Settings.VRPositionScale.y, 0.0f, 1.0f, "VR Position Scale Y");
            float positionScaleZ = LabeledSlider(Settings.VRPositionScale.z, 0.0f, 1.0f, "VR Position Scale Z");
            Settings.VRPositionScale = new Vector3(positionScaleX, positionScaleY, positionScaleZ);
            Settings.DisableInEvents = LabeledToggle(Settings.DisableInEvents, "VSync");
        }

        // To place the next button outside the box:
        // In case we got a vertical scroll-bar in the box, add the width to the x but subtract it from the width.
        Rect applyButtonRect = GUILayoutUtility.GetLastRect();
        applyButtonRect.x = applyButtonRect.width - 100f;
        applyButtonRect.width = 100f;
        applyButtonRect.y += applyButtonRect.height + 20f;

        currentlyDrawingControl++;
        bool focused = currentGamepadFocus == GamepadFocus.Options && focusedControl == currentlyDrawingControl;
        bool applyButtonPressed = focused && GamepadSelectButtonPressed;
		GUIContent buttonLabel = new GUIContent(LocalizationManager.GetMenuString("Apply"));

        Rect rect = applyButtonRect;
        Vector2 size = GUI.skin.GetStyle("ButtonGroup").CalcSize(buttonLabel);
        rect.width = size.x;
        rect.height = size.y;

        if (currentlyDrawingControl == focusedControl && currentGamepadFocus == GamepadFocus.Options) {
            HighlightRect(rect);
        }

        // The Apply button is only drawn while a different resolution is selected or fullscreen
        // differs from the screen's state.
        bool graphicsSettingChanged = (selectedResolutionIndex != activeResolutionIndex || Settings.FullScreen != Screen.fullScreen);
        if (graphicsSettingChanged) {
            if (GUI.Button(rect, buttonLabel, "ButtonGroup") || applyButtonPressed) {
                toggleSound.PlayAll();

                // ResolutionSetting has already wrapped selectedResolutionIndex into range during
                // this draw, so it is a valid index here; ApplyResolutionSettings then marks it as
                // active, which hides the button again.
                Settings.Resolution = validResolutions[selectedResolutionIndex];
                ApplyResolutionSettings();

                GUI.changed = true;
            }
        }

        // A change in any video row pushes all settings to the camera; the catch logs a warning
        // instead of letting a missing camera component stop the GUI.
        if (GUI.changed) {
            try {
                ApplySettingsToScene();
            }
            catch(Exception ex) {
                Debug.LogWarning("Failed to apply component settings, the camera in the scene is probably missing some post processing scripts. " + ex);
            }
        }

        GUILayout.EndScrollView();
    }

	/// <summary>
	/// Shows the selected mode as width:height@rate with its reduced aspect ratio and cycles it on
	/// click; for 1920x1080 at 60 the divisor is 120 and the text is "1920:1080@60Hz (16:9)", for
	/// 1366x768 it is 2, giving (683:384).
	/// </summary>
	private void ResolutionSetting() {
        // An index of -1, from Init finding no match, shows the first entry until the wrap below
        // moves it into range.
        Resolution selectedResolution = (selectedResolutionIndex < 0) ? validResolutions[0] : validResolutions[selectedResolutionIndex];
		int greatestCommonDivisor = MathUtils.GreatestCommonDivisor(selectedResolution.width, selectedResolution.height);
        string aspectRatioX = (selectedResolution.width / greatestCommonDivisor).ToString();
        string aspectRatioY = (selectedResolution.height / greatestCommonDivisor).ToString();
        string width = selectedResolution.width.ToString();
        string height = selectedResolution.height.ToString();
        string hertz = selectedResolution.refreshRate.ToString();

        string resolutionLabel = string.Format("{0}:{1}@{2}Hz ({3}:{4})",
                                                width, height, hertz,
                                                aspectRatioX, aspectRatioY);

        if (LabeledButton("Resolution", resolutionLabel, false, false, true, false)) {
            toggleSound.PlayAll();

            // Left click - counts as increments the value, wraps around if it exceeds its bounds.
            if (Event.current.button == 0) {
                selectedResolutionIndex++;
            }
            // Right click - decrements the value, wraps around the wrap limit if the value becomes less than zero.
            else if (Event.current.button == 1) {
                selectedResolutionIndex--;
            }
        }

        int resolutionCount = validResolutions.Count;
        // With one mode the index is pinned at 0; otherwise it wraps at both ends.
        if (resolutionCount == 1) {
            selectedResolutionIndex = 0;
        }
        else if (selectedResolutionIndex >= resolutionCount) {
            selectedResolutionIndex = 0;
        }
        else if (selectedResolutionIndex < 0) {
            selectedResolutionIndex = resolutionCount - 1;
        }
    }

	private void JoystickOptions()
    {
        // One row per call; this order is the row order gamepad navigation steps through.
        LabeledJoystickBinding("CrawlStand", KeybindingsMapper.Action.Crawl);
        LabeledJoystickBinding("Sprint", KeybindingsMapper.Action.Sprint);
		LabeledJoystickBinding("Climb", KeybindingsMapper.Action.Jump);
        LabeledJoystickBinding("Menu_Inventory", KeybindingsMapper.Action.InventoryMenu);
        LabeledJoystickBinding("HugTeddy", KeybindingsMapper.Action.TeddyLight);
        LabeledJoystickBinding("Interact", KeybindingsMapper.Action.LeftMouse);
        LabeledJoystickBinding("RotateObject", KeybindingsMapper.Action.ActionKey);
        LabeledJoystickBinding("ThrowObject", KeybindingsMapper.Action.Throw);
		LabeledJoystickBinding("LeanLeft", KeybindingsMapper.Action.LeanLeft);
		LabeledJoystickBinding("LeanRight", KeybindingsMapper.Action.LeanRight);
	}

	private void KeyboardOptions() {
		// One row per call in this order; the shown key name comes from KeybindingsMapper and is
		// replaced with its Arabic form by LocalizedArabicKeyCodes where that applies.
		LabeledKeyBinding("MoveLeft", KeybindingsMapper.Action.MoveLeft);
		LabeledKeyBinding("MoveRight", KeybindingsMapper.Action.MoveRight);
		LabeledKeyBinding("MoveForward", KeybindingsMapper.Action.MoveForward);
		LabeledKeyBinding("MoveBackward", KeybindingsMapper.Action.MoveBackward);
		LabeledKeyBinding("LeanLeft", KeybindingsMapper.Action.LeanLeft);
		LabeledKeyBinding("LeanRight", KeybindingsMapper.Action.LeanRight);

		LabeledKeyBinding("CrawlStand", KeybindingsMapper.Action.Crawl);
        LabeledKeyBinding("Sprint", KeybindingsMapper.Action.Sprint);
        LabeledKeyBinding("Climb", KeybindingsMapper.Action.Jump);
        LabeledKeyBinding("Menu_Inventory", KeybindingsMapper.Action.InventoryMenu);
        LabeledKeyBinding("HugTeddy", KeybindingsMapper.Action.TeddyLight);
        LabeledKeyBinding("Interact", KeybindingsMapper.Action.LeftMouse);
        LabeledKeyBinding("RotateObject", KeybindingsMapper.Action.ActionKey);
        LabeledKeyBinding("ThrowObject", KeybindingsMapper.Action.RightMouse);
        LabeledKeyBinding("Console", KeybindingsMapper.Action.Console);
    }

    private void DrawControlsTab()
    {
        bool oldState = GUI.changed;
        // Same change-flag protection as the video tab; the scroll view closes at the end of this
        // method.
        controlsScroll = ScrollWithJoystickSupport(controlsScroll);
        GUI.changed = oldState;

		// The sensitivity range is 0.1 to 2 with a mouse and 0.1 to 5 with a joystick.
		float mouseMax = Settings.UseJoystick ? 5f : 2f;
		// With a mouse the number shown next to the slider is
		// Settings.MouseSensitivityExponential, not the slider value.
		Settings.MouseSensitivity = MouseSensitivityLabelOverride(Settings.MouseSensitivity, 0.1f, mouseMax, "LookSensitivity", Settings.MouseSensitivityExponential);
		Settings.UseMouseSmoothing = LabeledToggle(Settings.UseMouseSmoothing, "LookSmoothing");
		Settings.InvertMouseY = LabeledToggle(Settings.InvertMouseY,"InvertLookUpDown");
		Settings.UseJoystick = LabeledToggle(Settings.UseJoystick, "UseJoystick");

        // Turning the joystick toggle swaps the binding rows in the same draw, which changes the
        // row count.
        if (Settings.UseJoystick)
        {
            JoystickOptions();
        }
        else
        {
            KeyboardOptions();
        }

        GUILayout.EndScrollView();
	}

	/// <summary>
	/// Saves the whole settings state, not just the visible tab, without game progress.
	/// </summary>
	public void SaveSettings() {
		OnScreenLog.Add("Settings Menu Save");
        GameFileSerializer.SaveCurrentGameExcludingProgress();
    }

    /// <summary>
    /// Pushes stored Settings onto the engine in order: master volume, quality level and fullscreen
    /// first, then the camera and audio settings, then the screen resolution, and saves at the end.
    /// </summary>
    private void LoadSettings() {
        AudioManager.SetMasterVolume(Settings.MasterVolume);
        QualitySettings.SetQualityLevel(Settings.GraphicsQualityLevel);
        Screen.fullScreen = Settings.FullScreen;

        ApplySettingsToScene();
        ApplyResolutionSettings();

        SaveSettings();
    }

    /// <summary>
    /// Applies Settings.Resolution with the current fullscreen choice and records the selected
    /// index as active, which hides the video tab's Apply button.
    /// </summary>
    private void ApplyResolutionSettings() {
        Resolution resolution = Settings.Resolution;
        Debug.Log(Settings.Resolution);
        Screen.SetResolution(resolution.width, resolution.height, Settings.FullScreen, resolution.refreshRate);
        activeResolutionIndex = selectedResolutionIndex;
    }

    /// <summary>
    /// Copies Settings onto the main camera's post effects, field of view, vsync, quality level,
    /// audio volumes and both gamma effects. The camera must carry the antialiasing, SSAO and
    /// depth-of-field components; a missing one throws before the later settings are applied.
    /// </summary>
    public void ApplySettingsToScene() {
		OnScreenLog.Add("Apply Settings To Scene");

		AntialiasingAsPostEffect nfaaEffect = AssetManager.MainCamera.GetComponent<AntialiasingAsPostEffect>();
		nfaaEffect.enabled = Settings.UseFXAA;
		
		SSAOEffect ssaoEffect = AssetManager.MainCamera.GetComponent<SSAOEffect>();
		var dofEffect = AssetManager.MainCamera.GetComponent<DepthOfFieldScatter>();

		dofEffect.enabled = Settings.UseDOF;
		ssaoEffect.enabled = Settings.UseSSAO;

        AssetManager.MainCamera.fieldOfView = Settings.FieldOfView;
        
		// Vsync on means one vertical blank per frame; off means none.
		QualitySettings.vSyncCount = Settings.UseVsync ? 1 : 0;
		// The second argument applies expensive changes such as antialiasing along with the level.
		QualitySettings.SetQualityLevel(Settings.GraphicsQualityLevel, true);

		// Master volume is left alone during the first second after a level loads; the other
		// volumes are always set.
		if (Time.timeSinceLevelLoad > 1.0f) {
			AudioManager.SetMasterVolume(Settings.MasterVolume);
		}

		AudioManager.VolumeManager.Get(AudioType.Effect).SetVolume(Settings.EffectsVolume);
		AudioManager.VolumeManager.Get(AudioType.Ambient).SetVolume(Settings.AmbientVolume);
		AudioManager.VolumeManager.Get(AudioType.Music).SetVolume(Settings.MusicVolume);

		// A missing gamma effect on the main camera is ignored, so the preview's effect below is
		// still updated.
		try {
			AssetManager.MainCamera.GetComponent<GammaCorrectionEffect>().gamma = Settings.Gamma;
		}
		catch (Exception) {
		}

		if (secondaryGammaEffect != null) {
			secondaryGammaEffect.gamma = Settings.Gamma;
		}

		OnScreenLog.Add("Apply Settings Done");
    }

    /// <summary>
    /// Draws the gamma preview, a slider under it and returns where the OK button goes. At
    /// 1920x1080 the preview is at (533.76, 324) and 852.48x432, the slider at y 761 and 20 high,
    /// and the returned rect is (945, 791, 50, 20).
    /// </summary>
    public Rect AdjustGamma() {
        float previewXRatio = 0.278f;
        float previewYRatio = 0.3f;
        float scaledScreenWidth = Screen.width * 1.11f;

        Rect gammaRect = new Rect(previewXRatio * Screen.width, previewYRatio * Screen.height, 0.4f * scaledScreenWidth, 0.4f * Screen.height);
        GUI.DrawTexture(gammaRect, gammaImageRenderTexture);

        gammaRect.y += gammaRect.height + 5f;
        gammaRect.height = 20f;

        float oldGamma = Settings.Gamma;
        // Gamma runs from 0.25 to 1.75; PostProcessSliderResult adds gamepad and arrow-key
        // movement on top of mouse dragging.
        float newGamma = GUI.HorizontalSlider(gammaRect, oldGamma, 0.25f, 1.75f);
        newGamma = PostProcessSliderResult(newGamma, 0.25f, 1.75f);

        // A change is written to Settings and to both gamma effects at once, so the preview and
        // the scene update while dragging.
        if (newGamma != oldGamma) {
            sliderSound.PlayAll();
            Settings.Gamma = newGamma;
            AssetManager.MainCamera.GetComponent<GammaCorrectionEffect>().gamma = newGamma;
            secondaryGammaEffect.gamma = newGamma;
        }

        gammaRect.x += gammaRect.width * 0.5f - 15f;
        gammaRect.y += gammaRect.height + 10f;
        gammaRect.width = 50f;

        return gammaRect;
    }

    /// <summary>
    /// Needs the renderer Init made from the prefab; without it this throws.
    /// </summary>
    public void SetGammaImageRenderActive(bool value) {
        gammaImageRenderer.SetActive(value);
    }

    #region HELPER METHODS
    #region Controls
    /// <summary>
    /// Convenience method for creating a label next to some field.
    /// </summary>
    /// <param name="label">Label text</param>
    /// <param name="value">Whether the toggle is checked</param>
    /// <returns>Returns the provided value or the value modified by the user during the frame</returns>
    private bool LabeledToggle(bool value, string label, bool playSound = true, bool textLabel = false, string textOverride = "") {
        // Compared before the label bumps the row counter, so focusedControl - 1 equals this row's
        // counter value here, matching this row's number once the label has counted it.
        bool unfocused = !tabsFocused && (focusedControl - 1 != currentlyDrawingControl);

        GUILayout.BeginHorizontal();
        if (textLabel) {
            TextLabel(textOverride, labelWidth);
        }
        else {
            LocalizationLabel(label, labelWidth);
        }

        Color oldColor = GUI.color;
        if (unfocused) {
            GUI.color = greyedOutColor;
        }
        bool result = GUILayout.Toggle(value, string.Empty, toggleWidth);
        GUI.color = oldColor;

        GUILayout.EndHorizontal();

        // Gamepad confirm on the focused row flips the value when the mouse did not change it; the
        // press is consumed for the frame.
        if (result == value && focusedControl == currentlyDrawingControl && currentGamepadFocus == GamepadFocus.Options) {
            if (GamepadSelectButtonPressed) {
                result = !value;
            }
        }
        
        if (result != value && playSound)
        {
            toggleSound.PlayAll();
        }

        return result;
    } 

    /// <summary>
    /// Convenience method for creating a label next to some a slider.
    /// </summary>
    /// <param name="label">Label text</param>
    /// <param name="value">The initial value to display in the slider and label</param>
    /// <param name="min">The slider's minimum range value</param>
    /// <param name="max">The slider's maximum range value</param>
    /// <returns>Returns the provided value or the value modified by the user during the frame</returns>
    private float LabeledSlider(float value, float min, float max, string label, Func<float, string> labelFormatter = null) {
        // Added before the label bumps the counter, so the stored index is the row number minus
        // one, which is the form SetEditedControl looks up.
        validEditableFields.Add(currentlyDrawingControl);

        // editingControl holds a row number, so subtracting one puts it on the same footing as the
        // counter before the label.
        int editControlIndex = editingControl - 1;
        bool valueIsEditable = (currentlyDrawingControl == editControlIndex) && IsCurrentlyEditingValue;
        bool unfocused = !tabsFocused && !valueIsEditable;
        bool thisControlIsFocused = !tabsFocused && !valueIsEditable && (focusedControl - 1 == currentlyDrawingControl);

        GUILayout.BeginHorizontal();
        LocalizationLabel(label, labelWidth);

        Color oldColor = GUI.color;
        if (thisControlIsFocused) {
            // Focused but not editing draws at 0.75 white (alpha included), dimmed rows at 0.6 and
            // the row being edited at full colour.
            GUI.color = Color.white * 0.75f;
        }
        else if (unfocused) {
            GUI.color = greyedOutColor;
        }
        float result = GUILayout.HorizontalSlider(value, min, max, sliderWidth);
        GUI.color = oldColor;

        float offset = 10f;
		GUILayout.Space(offset);

        // Only the row in edit mode is moved by gamepad or arrow keys, and only when the mouse did
        // not move the slider in this event; the slider sound plays when that movement changed the
        // value.
        if (result == value && focusedControl == currentlyDrawingControl &&
            currentGamepadFocus == GamepadFocus.EditingValue && valueIsEditable) {
            // Just apply voodoo when using a keyboard for more snappy slider control
            float sliderValueBeforeChange = result;
            result = PostProcessSliderResult(result, min, max);

            if (sliderValueBeforeChange != result) {
                sliderSound.PlayAll();
            }
        }

        // A copy of the skin style, so dimming its text does not change the shared style.
        GUIStyle s = new GUIStyle(DisabledSliderLabelGroup);
        if (unfocused) {
            s.normal.textColor = greyedOutColor;
        }

        string actualSliderValue;
        if (labelFormatter == null) {
            // Without a formatter the value shows with two decimals, e.g. 0.5 as "0.50".
            actualSliderValue = DefaultRatioFormatter(result);
        }
        else {
            actualSliderValue = labelFormatter.Invoke(result);
        }

        LocalizationManager.FixArabic(ref actualSliderValue);

        // The value is drawn as a button only for its styling; its click result is not used.
        if (valueIsEditable) {
            GUILayout.Button(actualSliderValue, SliderLabelGroup, sliderLabelWidth);
        }
        else {
            GUILayout.Button(actualSliderValue, s, sliderLabelWidth);
        }

        GUILayout.EndHorizontal();

        return result;
    }

    /// <summary>
    /// Same row logic as LabeledSlider, except for the number shown beside the slider.
    /// </summary>
    private float MouseSensitivityLabelOverride(float value, float min, float max, string label, float overrideDisplayValue) {
        validEditableFields.Add(currentlyDrawingControl);

        int editControlIndex = editingControl - 1;
        bool valueIsEditable = (currentlyDrawingControl == editControlIndex) && IsCurrentlyEditingValue;
        bool unfocused = !tabsFocused && !valueIsEditable;
        bool thisControlIsFocused = !tabsFocused && !valueIsEditable && (focusedControl - 1 == currentlyDrawingControl);

        GUILayout.BeginHorizontal();
        LocalizationLabel(label, labelWidth);

        Color oldColor = GUI.color;
        if (thisControlIsFocused) {
            GUI.color = Color.white * 0.75f;
        }
        else if (unfocused) {
            GUI.color = greyedOutColor;
        }
        float result = GUILayout.HorizontalSlider(value, min, max, sliderWidth);
        GUI.color = oldColor;

        float offset = 10f;
        GUILayout.Space(offset);

        if (result == value && focusedControl == currentlyDrawingControl &&
            currentGamepadFocus == GamepadFocus.EditingValue && valueIsEditable) {
            // Just apply voodoo when using a keyboard for more snappy slider control
            float sliderValueBeforeChange = result;
            result = PostProcessSliderResult(result, min, max);

            if (sliderValueBeforeChange != result) {
                sliderSound.PlayAll();
            }
        }

        GUIStyle s = new GUIStyle(DisabledSliderLabelGroup);
        if (unfocused) {
            s.normal.textColor = greyedOutColor; 
        }

        string actualSliderValue;

        // Joystick shows the slider value with two decimals (2.5 as "2.50"); mouse shows
        // overrideDisplayValue with three.
        if (Settings.UseJoystick) {
            actualSliderValue = result.ToString("F2");
        }
        else {
            actualSliderValue = overrideDisplayValue.ToString("F3");
        }

        LocalizationManager.FixArabic(ref actualSliderValue);

        if (valueIsEditable) {
            GUILayout.Button(actualSliderValue, SliderLabelGroup, sliderLabelWidth);
        }
        else {
            GUILayout.Button(actualSliderValue, s, sliderLabelWidth);
        }

        GUILayout.EndHorizontal();

        return result;
    }

    /// <summary>
    /// Moves a slider by gamepad or arrow keys at half the range per second of unscaled time; for
    /// gamma, range 1.5 at 0.016 s per frame gives 0.012 per step. A held d-pad keeps moving, arrow
    /// keys move once per key press, and both sticks add in proportion to their tilt before the
    /// clamp to min and max.
    /// </summary>
    public static float PostProcessSliderResult(float value, float min, float max) {
        float range = max - min;
        float sliderMovementSpeed = range * TimeUtility.UnscaledDeltaTime * 0.5f;

        var gamepad = InputManager.ActiveDevice;

        if (gamepad.DPadLeft.IsPressed || Input.GetKeyDown(KeyCode.LeftArrow)) {
            value -= sliderMovementSpeed;
        }
        if (gamepad.DPadRight.IsPressed || Input.GetKeyDown(KeyCode.RightArrow)) {
            value += sliderMovementSpeed;
        }

        value += gamepad.LeftStick.X * sliderMovementSpeed;
        value += gamepad.RightStick.X * sliderMovementSpeed;

        value = Mathf.Clamp(value, min, max);
        return value;
    }

    /// <summary>
    /// Steps an index with d-pad or arrows on Layout events only, with wrap-around where max is
    /// exclusive: with min 0 and max 3, 3 becomes 0 and -1 becomes 2.
    /// </summary>
    public static int LeftRightSelection(int value, int min, int max) {
        if (UnityEngine.Event.current.type == EventType.Layout) {
            var gamepad = InputManager.ActiveDevice;

            if (gamepad.DPadLeft.WasPressed || Input.GetKeyDown(KeyCode.LeftArrow)) {
                value--;
            }
            if (gamepad.DPadRight.WasPressed || Input.GetKeyDown(KeyCode.RightArrow)) {
                value++;
            }

            value = (value >= max) ? 0 : value;
            value = (value < min) ? max - 1 : value;
        }
        return value;
    }

	/// <summary>
	/// Draws a labelled button row and returns true on a click or on gamepad confirm while the row
	/// is focused. In icon mode with a controller connected no clickable button is drawn, so only
	/// the gamepad confirm can trigger the row.
	/// </summary>
	private bool LabeledButton(string textLabel, string buttonLabel, bool useIcon = false, bool useLocalization = true, bool useLabel = true, bool editable = false) {
		if (editable) {
			validEditableFields.Add(currentlyDrawingControl);
		}

		GUILayout.BeginHorizontal();

		if (useLabel) {
			LocalizationLabel(textLabel, labelWidth);
		}

		// Compared after the label has counted this row, so the row number and focusedControl are
		// on the same footing.
		bool unfocused = !tabsFocused && (focusedControl != currentlyDrawingControl); 
		GUIStyle s = new GUIStyle(ButtonGroup);
		if (unfocused) {
            s.normal.textColor = greyedOutColor;
        }

		bool result = false;
		if (useIcon && Settings.ConnectedController != Settings.ControllerType.NONE) {
            // The default UV cell at (0.5, 0.75) is used when the label is not a known handle
            // name.
            Rect uvRect = new Rect(0.5f, iconStepY * 3, iconStepX, iconStepY);

            if (iconCoordinates.ContainsKey(buttonLabel)) {
                Vector2 coordinates = iconCoordinates[buttonLabel];
                uvRect.x = coordinates.x;
                uvRect.y = coordinates.y;
            }

            Texture iconTexture = null;
            if (Settings.ConnectedController == Settings.ControllerType.PS4) {
                iconTexture = AssetManager.getInstance.PS4Icons[1].mainTexture;
            }
            if (Settings.ConnectedController == Settings.ControllerType.XBOX) {
                iconTexture = AssetManager.getInstance.PS4Icons[2].mainTexture;
            }

            // The icon is a square as tall as the last laid-out rect, at a fixed x of 298 inside
            // the row.
            Rect rect = GUILayoutUtility.GetLastRect();
            rect.width = rect.height;
            rect.x = 298;
            
            // The icon is hidden while any binding is in progress or has just finished.
            bool isSettingJoystick = isOrWasJustBindingJoystick || isOrWasJustBindingKey;
            if (!isSettingJoystick) {
                GUI.DrawTextureWithTexCoords(rect, iconTexture, uvRect);
            }
        }
        else {
            result = GUILayout.Button(useLocalization ? LocalizationManager.GetMenuString(buttonLabel) : buttonLabel, s);
        }

		GUILayout.EndHorizontal();

		// Gamepad confirm on the focused row counts as a click; the toggle sound then plays for
		// both.
		if (!result && focusedControl == currentlyDrawingControl && currentGamepadFocus == GamepadFocus.Options) {
			bool buttonPressed = GamepadSelectButtonPressed;
			if (buttonPressed) {
				result = true;
			}
		}

		if (result == true) {
			toggleSound.PlayAll();
		}

		return result;
	}

	/// <summary>
	/// Selector row drawn after its label, so currentlyDrawingControl already includes this row and
	/// minus one gives the zero-based index that SetEditedControl expects. The returned value may
	/// be one past either end; callers wrap it.
	/// </summary>
	private int LabeledSelector(int value, int min, int max, string label, Func<float, string> labelFormatter = null) {
		validEditableFields.Add(currentlyDrawingControl - 1);

		// No minus one here, because the label has already counted this row.
		int editControlIndex = editingControl;
		bool valueIsEditable = (currentlyDrawingControl == editControlIndex) && IsCurrentlyEditingValue;
		bool unfocused = !tabsFocused && !valueIsEditable;

        GUILayout.BeginHorizontal();

		GUIStyle s = new GUIStyle(LabelGroup);
		if (unfocused) {
            s.normal.textColor = greyedOutColor;
        }

		int cameFromValue = value;
		// In edit mode d-pad and arrows step the value with wrap-around.
		if(currentGamepadFocus == GamepadFocus.EditingValue && valueIsEditable) {
			value = LeftRightSelection(value, min, max);
		}

		GUIContent textLabel = new GUIContent(label);
		int selectorChange = 0;

        // The three branches differ only in style; a left mouse release adds one and a right
        // release subtracts one.
        if (tabsFocused) {
            bool valueWasChanged = GUILayout.Button(textLabel, s, labelWidth);

            if (valueWasChanged) {
                if (Input.GetMouseButtonUp(0)) {
                    selectorChange = 1;
                }
                else if (Input.GetMouseButtonUp(1)) {
                    selectorChange = -1;
                }
            }
        }
        else if (currentlyDrawingControl != focusedControl || !valueIsEditable) {
            bool valueWasChanged = GUILayout.Button(textLabel, DisabledLabelGroup, labelWidth);

            if (valueWasChanged) {
                if (Input.GetMouseButtonUp(0)) {
                    selectorChange = 1;
                }
                else if (Input.GetMouseButtonUp(1)) {
                    selectorChange = -1;
                }
            }
            
        }
        else {
            bool valueWasChanged = GUILayout.Button(textLabel, s, labelWidth);

            if (valueWasChanged) {
                if (Input.GetMouseButtonUp(0)) {
                    selectorChange = 1;
                }
                else if (Input.GetMouseButtonUp(1)) {
                    selectorChange = -1;
                }
            }
        }

		// A mouse step starts from the incoming value and replaces any gamepad step made above in
		// this call.
		if (selectorChange != 0) {
			value = cameFromValue + selectorChange;
		}		

		GUILayout.EndHorizontal();

		return value;
	}

	/// <summary>
	/// Same selector logic as LabeledSelector, but the label is a language name drawn in that
	/// language's font, with its English name added when requested.
	/// </summary>
	private int LabeledSelectorLocalizedFont(int value, int min, int max, string label, bool showNameInEnglishToo) {
		validEditableFields.Add(currentlyDrawingControl - 1);

		int editControlIndex = editingControl;
		bool valueIsEditable = (currentlyDrawingControl == editControlIndex) && IsCurrentlyEditingValue;
		bool unfocused = !tabsFocused && !valueIsEditable;

        GUILayout.BeginHorizontal();

		GUIStyle s = new GUIStyle(LabelGroupLocalizedOverride);
        GUIStyle sDisabled = new GUIStyle(DisabledLabelGroupLocalizedOverride);
		if (unfocused) {
            s.normal.textColor = greyedOutColor;
        }

		int cameFromValue = value;
		if(currentGamepadFocus == GamepadFocus.EditingValue && valueIsEditable) {
			value = LeftRightSelection(value, min, max);
		}

		s.font = LocalizationManager.GetLanguageFont(label);
        sDisabled.font = LocalizationManager.GetLanguageFont(label);

        string language = string.Empty;
	    
        if (showNameInEnglishToo) {
            language = LocalizationManager.GetLocalizedLanguageLabelWithEnglish(label);
        } 
        else {
            language = LocalizationManager.GetLocalizedLanguageLabel(label);
        }
		
        GUIContent textLabel = new GUIContent(language);
		int selectorChange = 0;

        if (tabsFocused) {
            bool valueWasChanged = GUILayout.Button(textLabel, s, labelWidth);

            if (valueWasChanged) {
                if (Input.GetMouseButtonUp(0)) {
                    selectorChange = 1;
                }
                else if (Input.GetMouseButtonUp(1)) {
                    selectorChange = -1;
                }
            }
        }
        else if (currentlyDrawingControl != focusedControl || !valueIsEditable) {
            bool valueWasChanged = GUILayout.Button(textLabel, sDisabled, labelWidth);

            if (valueWasChanged) {
                if (Input.GetMouseButtonUp(0)) {
                    selectorChange = 1;
                }
                else if (Input.GetMouseButtonUp(1)) {
                    selectorChange = -1;
                }
            }
            
        }
        else {
            bool valueWasChanged = GUILayout.Button(textLabel, s, labelWidth);

            if (valueWasChanged) {
                if (Input.GetMouseButtonUp(0)) {
                    selectorChange = 1;
                }
                else if (Input.GetMouseButtonUp(1)) {
                    selectorChange = -1;
                }
            }
        }

		if (selectorChange != 0) {
			value = cameFromValue + selectorChange;
		}		

		GUILayout.EndHorizontal();

		return value;
	}

	/// <summary>
	/// Shows the action's current key and starts a keyboard binding prompt when pressed; Update or
	/// CheckForKeyPress then captures the new key.
	/// </summary>
	private void LabeledKeyBinding(string label, KeybindingsMapper.Action action) {
		string boundKey = KeybindingsMapper.GetKeyCodeFromAction(action).ToString();
		boundKey = LocalizedArabicKeyCodes.Get(boundKey);

        if (LabeledButton(label, boundKey, false, false)) {
            activeKeyBinding = action;
            activeKeyBindingName = boundKey;
			waitingForKeyboardBinding = true;
			waitingForJoystickBinding = false;
            isOrWasJustBindingKey = true;
			toggleSound.PlayAll();
        }
    }

    private void LabeledJoystickBinding(string label, KeybindingsMapper.Action action) {
        InputControlType buttonOnDevice = KeybindingsMapper.GetJoystickButtonForAction(action);
        InputDevice gamepad = InputManager.ActiveDevice;
        // The label is the bound control's Handle, or the localized text for no binding when the
        // device has no such control; only that fallback text goes through localization.
        var boundButton = gamepad.GetControl(buttonOnDevice);
        
        string translationString = null;
        if (boundButton != null) {
            translationString = boundButton.Handle;
        }
        else {
            translationString = "UnlocalizedNone";
        }

        if (LabeledButton(label, translationString, true, boundButton == null)) {
            activeJoystickBinding = action;
            activeJoystickBindingName = translationString;

            // The prompt opens 0.05 s later in real time; opened at once, the button press that
            // selected this row would still read as pressed and be captured as the new binding.
            DelayedExecution.AddDelayedCallback(0.05f, () => {
                waitingForJoystickBinding = true;
                waitingForKeyboardBinding = false;
                isOrWasJustBindingJoystick = true;
            }, false, DelayedExecution.Mode.RealTime);

			toggleSound.PlayAll();
        }
    }

    /// <summary>
    /// Draws one row label from literal text and counts it as a row, so the row number is one-based
    /// and already includes this row when the field next to it is drawn.
    /// </summary>
    private void TextLabel(string text, params GUILayoutOption[] options) {
        currentlyDrawingControl++; 

        GUIContent textLabel = new GUIContent(text);

        if (tabsFocused) {
            GUILayout.Button(textLabel, LabelGroup, options);
        }
        else if (currentlyDrawingControl != focusedControl) {
            GUILayout.Button(textLabel, DisabledLabelGroup, options);
        }
        else {
            GUILayout.Button(textLabel, LabelGroup, options);
        }

        // The highlight is sized to the text, not the whole row.
        if (focusedControl == currentlyDrawingControl && currentGamepadFocus == GamepadFocus.Options) {
            Vector2 size = GUI.skin.GetStyle("LabelGroup").CalcSize(textLabel);
            Rect rect = GUILayoutUtility.GetLastRect();
            rect.width = size.x;
            rect.height = size.y;
            HighlightRect(rect);
        }
    }

    /// <summary>
    /// Same as TextLabel, but looks the key up through LocalizationManager first and keeps the
    /// translation in cachedStrings.
    /// </summary>
    private void LocalizationLabel(string text, params GUILayoutOption[] options) {
        currentlyDrawingControl++; 

        string translation = LocalizationManager.GetMenuString(text);
        cachedStrings[text] = translation;
        GUIContent textLabel = new GUIContent(translation);

        if (tabsFocused) {
            GUILayout.Button(textLabel, LabelGroup, options);
        }
        else if (currentlyDrawingControl != focusedControl) {
            GUILayout.Button(textLabel, DisabledLabelGroup, options);
        }
        else {
            GUILayout.Button(textLabel, LabelGroup, options);
        }

        if (focusedControl == currentlyDrawingControl && currentGamepadFocus == GamepadFocus.Options) {
            Vector2 size = GUI.skin.GetStyle("LabelGroup").CalcSize(textLabel);
            Rect rect = GUILayoutUtility.GetLastRect();
            rect.width = size.x;
            rect.height = size.y;
            HighlightRect(rect);
        }
    }
    #endregion Controls

    #region Labels
	private static string DefaultRatioFormatter(float ratio) {
		return ratio.ToString("N2");
	}

	private static string RatioPercentageFormatter(float ratio) {
		// Invariant culture keeps the same digits in every locale; 0.756 shows as "76%".
		return string.Format(CultureInfo.InvariantCulture, "{0:N0}%", ratio * 100);
	}
    #endregion Labels

    #region Scroll and Tabs
    /// <summary>
    /// Opens a GUILayout scroll view that the caller must close with EndScrollView. When the mouse
    /// did not scroll, the right stick scrolls at up to 200 pixels per second, with pushing up
    /// scrolling towards the top.
    /// </summary>
    public static Vector2 ScrollWithJoystickSupport(Vector2 scroll, bool allowShowHorizontal = false, bool alawysShowVertical = false) {
        Vector2 newScroll = GUILayout.BeginScrollView(scroll, allowShowHorizontal, alawysShowVertical);

        var gamepad = InputManager.ActiveDevice;
        if (newScroll == scroll) {
            float rightJoystickYAxis = gamepad.RightStickY.Value;
            newScroll.y -= rightJoystickYAxis * TimeUtility.UnscaledDeltaTime * 200f;
        }

        return newScroll;
    }

    /// <summary>
    /// Loaded from Resources on first use and kept for all instances.
    /// </summary>
    private static Texture2D highlightTexture;

	public static void HighlightRect(Rect rect, bool highlightRegardlessOfGamepadDetected = false) {
		if (highlightTexture == null) {
			highlightTexture = Resources.Load("button-bg-bottomwhiteline") as Texture2D;
		}

		// Highlights are drawn only when InControl reports at least one device, unless forced.
		if (InputManager.Devices.Count > 0 || highlightRegardlessOfGamepadDetected) {
			GUI.DrawTexture(rect, highlightTexture, ScaleMode.StretchToFill);
		}
	}

    /// <summary>
    /// Draws all tabs in one row and adds gamepad left/right stepping with wrap-around while focus
    /// is on the tab strip.
    /// </summary>
    private int SelectionGridWithJoystickSupport(Rect rect, int currentIndex, string[] contents) {
        int selectedIndex = GUI.SelectionGrid(rect, currentIndex, contents, contents.Length, "OptionsMenuTabs");

        var newSelectionRect = rect;
        // Highlight cell is one tab wide; with a 500-pixel strip and 4 tabs, tab 2 starts 250
        // pixels in.
        newSelectionRect.width = newSelectionRect.width / contents.Length;
        newSelectionRect.x += newSelectionRect.width * selectedIndex;
        
        if (currentGamepadFocus == GamepadFocus.Tabs) {
            HighlightRect(newSelectionRect);
        }

        if (currentGamepadFocus == GamepadFocus.Tabs && UnityEngine.Event.current.type == EventType.Layout) {
            // Gamepad stepping is skipped when the mouse already changed the selection in this
            // event.
            if (selectedIndex == currentIndex) {
                if (NavigationRight()) {
                    selectedIndex++;
                    dPadMovementInMenu = true;
                }
                else if (NavigationLeft()) {
                    selectedIndex--;
                    dPadMovementInMenu = true;
                }

                int maxIndex = contents.Length - 1;
                if (selectedIndex > maxIndex) {
                    selectedIndex = 0;
                }
                if(selectedIndex < 0) {
                    selectedIndex = maxIndex;
                }
            }

            if (StoppedNavigation()) {
                dPadMovementInMenu = false;
            }
        }

        return selectedIndex;
    }
    #endregion Scroll and Tabs
    #endregion

    #region Editing value logic
    /// <summary>
    /// Focus to return to when editing ends; SetEditedControl never lets it be EditingValue itself.
    /// </summary>
    private GamepadFocus previousGamepadFocus;
    /// <summary>
    /// Enters or leaves edit mode on the focused row. It runs from gamepad navigation before
    /// drawing, so it tests the editable rows recorded during the previous draw.
    /// </summary>
    private void SetEditedControl(bool cancelButtonPressed) {
        int focusedIndex = focusedControl - 1;

        // Gotta come back here if we are in the tabs menu
        if (currentGamepadFocus == GamepadFocus.Tabs || 
            currentGamepadFocus == GamepadFocus.BackAndResetButtons) {
            // Editing is only possible from the Options rows.
            return;
        }

        // Only certain fields control can edit values, since not all are toggles
        if (!validEditableFields.Contains(focusedIndex)) {
            return;
        }

        // Confirm both enters and leaves edit mode; a single read, since a second read in this
        // frame would return false.
        bool edit = GamepadSelectButtonPressed;

        if (edit && !IsCurrentlyEditingValue) {
            previousGamepadFocus = currentGamepadFocus;
            currentGamepadFocus = GamepadFocus.EditingValue;
            
            editingControl = focusedControl;
            IsCurrentlyEditingValue = true;

            if(Debug.isDebugBuild) {
                Debug.Log("ACTIVATING EDIT NOW");
            }

            selectSound.PlayAll(false);
        }
        else if (edit && IsCurrentlyEditingValue) {
            // Guards against returning to EditingValue when the stored focus was itself
            // EditingValue; Options is used instead.
            if (previousGamepadFocus == GamepadFocus.EditingValue) {
                previousGamepadFocus = GamepadFocus.Options;
            }

            currentGamepadFocus = previousGamepadFocus;
            editingControl = -1;
            IsCurrentlyEditingValue = false;
            selectSound.PlayAll(false);

            if (Debug.isDebugBuild) {
                Debug.Log("CONFIRMED EDIT NOW");
            }
        }
        else if(currentGamepadFocus == GamepadFocus.EditingValue && cancelButtonPressed) {
            if (Debug.isDebugBuild) {
                Debug.Log("CANCEL EDIT NOW");
            }
            if (previousGamepadFocus == GamepadFocus.EditingValue) {
                previousGamepadFocus = GamepadFocus.Options;
            }

            currentGamepadFocus = previousGamepadFocus;
            editingControl = -1;
            IsCurrentlyEditingValue = false;
            backSound.PlayAll(false);
        }
    }

    /// <summary>
    /// The four Navigation methods report nothing while a prompt is open, so prompt input is not
    /// read as movement. D-pad and keys count once per press; a stick past 0.5 counts only while
    /// not already debounced.
    /// </summary>
    private bool NavigationRight() {
        if (waitingForJoystickBinding || waitingForKeyboardBinding) {
            return false;
        }

        InputDevice gamepad = InputManager.ActiveDevice;
        return gamepad.DPadRight.WasPressed || Input.GetKeyDown(KeyCode.RightArrow) ||
               (!dPadMovementInMenu && gamepad.LeftStickX.Value > 0.5f);
    }

    private bool NavigationLeft() {
        if (waitingForJoystickBinding || waitingForKeyboardBinding) {
            return false;
        }

        InputDevice gamepad = InputManager.ActiveDevice;
        return gamepad.DPadLeft.WasPressed || Input.GetKeyDown(KeyCode.LeftArrow) ||
               (!dPadMovementInMenu && (gamepad.LeftStickX.Value < -0.5f));
    }

    private bool NavigationUp() {
        if (waitingForJoystickBinding || waitingForKeyboardBinding) {
            return false;
        }

        InputDevice gamepad = InputManager.ActiveDevice;
        // W and S count as up and down, but A and D are not used for left and right.
        return gamepad.DPadUp.WasPressed || Input.GetKeyDown(KeyCode.W) 
                                         || Input.GetKeyDown(KeyCode.UpArrow) ||
               (!dPadMovementInMenu && (gamepad.LeftStickY.Value > 0.5f));
    }

    private bool NavigationDown() {
        if (waitingForJoystickBinding || waitingForKeyboardBinding) {
            return false;
        }

        InputDevice gamepad = InputManager.ActiveDevice;
        return gamepad.DPadDown.WasPressed || Input.GetKeyDown(KeyCode.S)
                                           || Input.GetKeyDown(KeyCode.DownArrow) ||
               (!dPadMovementInMenu && (gamepad.LeftStickY.Value < -0.5f));
    }

    /// <summary>
    /// Both stick axes under 0.09 count as centred, which re-arms stick navigation.
    /// </summary>
    private bool StoppedNavigation() {
        InputDevice gamepad = InputManager.ActiveDevice;

        return Math.Abs(gamepad.LeftStickX.Value) < 0.09f && 
               Math.Abs(gamepad.LeftStickY.Value) < 0.09f;
    }
    #endregion Editing value logic
}
