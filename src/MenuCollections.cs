/// <summary>
/// A flat set of string constants for menu and settings entries, covering story flow, profile
/// handling, audio, video, VR, controls, input bindings and general options. Every value equals its
/// field name except Inventory. Since these are const fields, C# copies each value into the calling
/// code at compile time, so changing a value means recompiling whatever uses it. Being constants
/// also lets callers use them as switch case labels and attribute arguments.
/// </summary>
public class MenuCollections
{
	public const string NewStory = "NewStory";

	public const string ContinueStory = "ContinueStory";

	public const string ChangeSave = "ChangeSave";

	public const string LoadFromCheckpoint = "LoadFromCheckpoint";

	public const string Start = "Start";

	public const string Resume = "Resume";

	public const string Options = "Options";

	public const string Quit = "Quit";

	public const string MainMenu = "MainMenu";

	public const string Exit = "Exit";

	public const string Saving = "Saving";

	public const string Audio = "Audio";

	public const string Video = "Video";

	public const string Controls = "Controls";

	public const string General = "General";

	public const string Back = "Back";

	public const string Ok = "Ok";

	public const string Defaults = "Defaults";

	public const string Select = "Select";

	public const string Apply = "Apply";

	public const string Delete = "Delete";

	public const string Create = "Create";

	public const string CreateProfile = "CreateProfile";

	public const string NewProfile = "NewProfile";

	public const string DeleteProfile = "DeleteProfile";

	public const string Cancel = "Cancel";

	public const string AreYouSure = "AreYouSure";

	public const string ConfirmResetProgress = "ConfirmResetProgress";

	public const string ShowLevelSelection = "ShowLevelSelection";

	public const string MasterVolume = "MasterVolume";

	public const string EffectsVolume = "EffectsVolume";

	public const string AmbientVolume = "AmbientVolume";

	public const string MusicVolume = "MusicVolume";

	/// <summary>
	/// The value keeps the underscore exactly as it is written in the field name.
	/// </summary>
	public const string UseAudio5_1 = "UseAudio5_1";

	public const string Resolution = "Resolution";

	public const string QualityLevel = "QualityLevel";

	public const string Gamma = "Gamma";

	public const string Adjust = "Adjust";

	public const string Fullscreen = "Fullscreen";

	public const string SSAO = "SSAO";

	public const string FXAA = "FXAA";

	public const string DOF = "DOF";

	public const string DynLightShafts = "DynLightShafts";

	public const string VSync = "VSync";

	public const string VirtualReality = "VirtualReality";

	public const string VRPositionScaleX = "VRPositionScaleX";

	public const string VRPositionScaleY = "VRPositionScaleY";

	public const string VRPositionScaleZ = "VRPositionScaleZ";

	public const string VRDisableInEvents = "VRDisableInEvents";

	/// <summary>
	/// The three Unlocalized entries follow the same pattern as the rest: each value equals its
	/// field name.
	/// </summary>
	public const string UnlocalizedNone = "UnlocalizedNone";

	public const string UnlocalizedEnterKey = "UnlocalizedEnterKey";

	public const string UnlocalizedPressButton = "UnlocalizedPressButton";

	public const string LookSensitivity = "LookSensitivity";

	public const string LookSmoothing = "LookSmoothing";

	public const string InvertLookUpDown = "InvertLookUpDown";

	public const string UseJoystick = "UseJoystick";

	public const string JoystickDeadzone = "JoystickDeadzone";

	public const string MoveLeft = "MoveLeft";

	public const string MoveRight = "MoveRight";

	public const string MoveForward = "MoveForward";

	public const string MoveBackward = "MoveBackward";

	public const string LookLeft = "LookLeft";

	public const string LookRight = "LookRight";

	public const string LookUp = "LookUp";

	public const string LookDown = "LookDown";

	public const string UseXbox360cfg = "UseXbox360cfg";

	public const string LeanLeft = "LeanLeft";

	public const string LeanRight = "LeanRight";

	public const string CrawlStand = "CrawlStand";

	public const string Sprint = "Sprint";

	public const string Climb = "Climb";

	/// <summary>
	/// The value is "Menu_Inventory", not "Inventory", so searching the values for "Inventory" will
	/// not find this entry.
	/// </summary>
	public const string Inventory = "Menu_Inventory";

	public const string HugTeddy = "HugTeddy";

	public const string Interact = "Interact";

	public const string RotateObject = "RotateObject";

	public const string ThrowObject = "ThrowObject";

	public const string Console = "Console";

	public const string VRResetOrientation = "VRResetOrientation";

	public const string WarnNoLogin = "WarnNoLogin";

	public const string WarnProgressNotSaved = "WarnProgressNotSaved";

	public const string Pajamas = "Pajamas";

	public const string UseAnalytics = "UseAnalytics";

	public const string FieldOfView = "FieldOfView";

	public const string UIScale = "UIScale";

	public const string ShowSubtitles = "ShowSubtitles";

	public const string ShowCrosshair = "ShowCrosshair";

	/// <summary>
	/// This constant has the same name as the Language class. Inside MenuCollections, the simple
	/// name Language refers to this string, so the type has to be qualified here. From outside, it
	/// is reached as MenuCollections.Language.
	/// </summary>
	public const string Language = "Language";

	public const string AudioLanguage = "AudioLanguage";

	public const string ShowCommentary = "ShowCommentary";

	public const string SaveIndicator = "SaveIndicator";

	public const string Unlock = "Unlock";

	public const string UnlockDLCWarning = "UnlockDLCWarning";
}
