/*
 * Holds player options as fields of one Settings object reached through the static Instance, which
 * the static constructor creates before logging system details. Every static property reads or
 * writes that instance, so replacing Instance swaps all options together. The constructor picks
 * the highest-ranked screen mode as the starting resolution, and ResolutionProxy converts to and
 * from Unity's Resolution struct. A few values are derived or routed elsewhere: mouse sensitivity
 * is reshaped on read, the controller type is worked out from the platform or joystick names, and
 * UseVR lives on UnsavedSettings.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.Text;
using System.Linq;
using Obvaria;

public class Settings {
	/// <summary>
	/// Plain class copy of Resolution with public fields and a parameterless constructor, so it can
	/// be built empty and filled field by field or via Set.
	/// </summary>
	public class ResolutionProxy {
		public int width, height, refreshRate;

		public ResolutionProxy () { }

		public ResolutionProxy (Resolution res) {
			Set (res);
		}

		public void Set (Resolution res) {
			width = res.width;
			height = res.height;
			refreshRate = res.refreshRate;
		}

		/// <summary>
		/// Copies the three fields into a new struct; res must not be null, since its fields are
		/// read directly.
		/// </summary>
		public static implicit operator Resolution (ResolutionProxy res) {
			Resolution native = new Resolution ();
			native.width = res.width;
			native.height = res.height;
			native.refreshRate = res.refreshRate;
			return native;
		}

		/// <summary>
		/// Returns a formatted string for a resolution (used for debug)
		/// </summary>
		public override string ToString () {
			return string.Format ("Resolution<w={0}, h={1}, refresh={2}>", width, height, refreshRate);
		}
	}


	public const string Version = "3.0.1";

	/// <summary>
	/// Field initializers set the defaults a new Settings starts from; useJoystick and
	/// gammaAdjustedAtMainMenu start false unless the constructor changes them.
	/// </summary>
	private float masterVolume = 1f;
	private float effectsVolume = 1f;
	private float ambientVolume = 1f;
	private float musicVolume = 1f;
	private bool useAudio5_1 = false;
	private Resolution resolution;
	private int graphicsQualityLevel = 4;
	private bool fullScreen = true;
	private bool useFXAA = true;
	private bool useVsync = true;
	private bool useSSAO = true;
	private bool useDOF = true;
	private float gamma = 1f;
	private float fieldOfView = 80f;
	private bool useDynamicLightShafts = true;

	private float mouseSensitivity = 1f;
	private float mouseSmoothing = .075f;
	private bool useMouseSmoothing = false;
	private bool invertMouseY = false;

	private bool useJoystick;

	private Vector3 _VRPositionScale = new Vector3 (0.6f, 0.5f, 0.3f);
	private bool _DisableVRInEvents = true;
	private bool useAnalytics = false;

	private bool gammaAdjustedAtMainMenu;

	private string selectedLanguage = "English";
	private string selectedAudioLanguage = "English";
	private bool showSubtitles = true;

	private float uiScale = 1.2f;
	private bool showCrosshair = true;

	#region Debug

	/// <summary>
	/// Instance is assigned first, outside the try, so a failure while gathering system details is
	/// only logged and never leaves Instance unset; the text goes to the Unity log once, on first
	/// use of the class.
	/// </summary>
	static Settings () {
		Instance = new Settings ();
		try {
			StringBuilder builder = new StringBuilder ();
			builder.AppendFormat ("Among the Sleep version {0}\n", Version);
			builder.AppendFormat ("OS: {0}\n", SystemInfo.operatingSystem);
			builder.AppendFormat ("CPU: {0}\n", SystemInfo.processorType);
			builder.AppendFormat ("RAM: {0} MB\n", SystemInfo.systemMemorySize);
			builder.AppendFormat ("GPU: {0} ({1} MB)\n", SystemInfo.graphicsDeviceName, SystemInfo.graphicsMemorySize);
			builder.AppendFormat ("Time: {0:yyyy-MM-dd HH:mm:ss}\n", DateTime.Now);
			Debug.Log (builder.ToString ());
		} catch (Exception e) {
			Debug.LogException (e);
		}

	}

	#endregion

	public enum ControllerType {
		NONE,
		XBOX,
		PS4,
	}

	/// <summary>
	/// Consoles answer from the platform alone; elsewhere the first joystick name decides, matched
	/// case-insensitively.
	/// </summary>
	public static ControllerType ConnectedController {
		get {
			if (Application.platform == RuntimePlatform.PS4)
				return ControllerType.PS4;
			else if (Application.platform == RuntimePlatform.XboxOne)
				return ControllerType.XBOX;
			else {
				string[] allDevices = Input.GetJoystickNames ();

				if (allDevices.Length == 0) {
					return ControllerType.NONE;
				} else if (allDevices [0].ToLower ().Contains ("xbox")) {
					return ControllerType.XBOX;
				} else if (allDevices [0].ToLower ().Contains ("wireless controller")) {
					return ControllerType.PS4;
				} else {
					// Any other non-empty device list falls back to XBOX, so NONE means no
					// joystick names at all.
					return ControllerType.XBOX;
				}
			}
		}
	}

	static Resolution FindNativeResolution () {
		Resolution[] resolutions = Screen.resolutions;
		// Fallback when the platform reports no modes.
		if (resolutions.Length == 0) {
			return new Resolution { width = 1024, height = 768, refreshRate = 60 };
		}
		// Ranks modes by width × height × refresh rate: 1920×1080 at 60 (124,416,000) beats
		// 2560×1440 at 30 (110,592,000); on a tie the earliest listed mode wins.
		return resolutions.OrderByDescending (res => res.height * res.width * res.refreshRate).First ();
	}

	/// <summary>
	/// Set by the static constructor; all static properties dereference it, so assigning null makes
	/// them throw.
	/// </summary>
	public static Settings Instance;

	/// <summary>
	/// Outside play mode the InControl device list is not read and useJoystick keeps its default of
	/// false.
	/// </summary>
	public Settings () {
		resolution = FindNativeResolution ();
		if (Application.isPlaying) {
			useJoystick = InControl.InputManager.Devices.Count > 0;
		}
	}

	/// <summary>
	/// Each property below stores the value as given, with no clamping, in the matching field of
	/// Instance.
	/// </summary>
	public static float MasterVolume {
		get { return Instance.masterVolume; }
		set { Instance.masterVolume = value; }
	}

	public static float EffectsVolume {
		get { return Instance.effectsVolume; }
		set { Instance.effectsVolume = value; }
	}

	public static float AmbientVolume {
		get { return Instance.ambientVolume; }
		set { Instance.ambientVolume = value; }
	}

	public static float MusicVolume {
		get { return Instance.musicVolume; }
		set { Instance.musicVolume = value; }
	}

	public static bool UseAudio5_1 {
		get { return Instance.useAudio5_1; }
		set { Instance.useAudio5_1 = value; }
	}

	public static Resolution Resolution {
		get { return Instance.resolution; }
		set { Instance.resolution = value; }
	}

	public static int GraphicsQualityLevel {
		get {
			return Instance.graphicsQualityLevel;
		}
		set { Instance.graphicsQualityLevel = value; }
	}

	public static bool FullScreen {
		get { return Instance.fullScreen; }
		set { Instance.fullScreen = value; }
	}

	public static bool UseSSAO {
		get { return Instance.useSSAO; }
		set { Instance.useSSAO = value; }
	}

	public static bool UseFXAA {
		get { return Instance.useFXAA; }
		set { Instance.useFXAA = value; }
	}

	public static bool UseVsync {
		get { return Instance.useVsync; }
		set { Instance.useVsync = value; }
	}

	public static bool UseDOF {
		get { return Instance.useDOF; }
		set { Instance.useDOF = value; }
	}

	public static float Gamma {
		get { return Instance.gamma; }
		set { Instance.gamma = value; }
	}

	public static float FieldOfView {
		get { return Instance.fieldOfView; }
		set { Instance.fieldOfView = value; }
	}

	public static bool UseDynamicLightShafts {
		get { return Instance.useDynamicLightShafts; }
		set { Instance.useDynamicLightShafts = value; }
	}

	public static float MouseSensitivity {
		get { return Instance.mouseSensitivity; }
		set { Instance.mouseSensitivity = value; }
	}

	public static float MouseSensitivityExponential {
		get {
			// Whatever ConvertRange returns, x, becomes (x⁵ × 0.0001)²: x = 5 gives 0.3125² ≈
			// 0.098, and x = 8 gives 3.2768² ≈ 10.74, which the clamp cuts to 10.
			float val = Mathf.Pow (Mathf.Pow (MathUtils.ConvertRange (0.1f, 2f, 4.7f, 8f, MouseSensitivity), 5f) * 0.0001f, 2f);
			// Bounds the result to 0.05–10, also lifting tiny values from small x.
			val = Mathf.Clamp (val, 0.05f, 10f);
			return val;
		}
	}

	public static float MouseSmoothing {
		get { return Instance.mouseSmoothing; }
		set { Instance.mouseSmoothing = value; }
	}

	public static bool UseMouseSmoothing {
		get { return Instance.useMouseSmoothing; }
		set { Instance.useMouseSmoothing = value; }
	}

	public static bool InvertMouseY {
		get { return Instance.invertMouseY; }
		set { Instance.invertMouseY = value; }
	}

	public static bool UseJoystick {
		get { return Instance.useJoystick; }
		set { Instance.useJoystick = value; }
	}

	/// <summary>
	/// Kept on UnsavedSettings rather than on Instance, so replacing Instance does not change it.
	/// </summary>
	public static bool UseVR {
		get { return UnsavedSettings.UseVR; }
		set { UnsavedSettings.UseVR = value; }
	}

	public static Vector3 VRPositionScale {
		get { return Instance._VRPositionScale; }
		set { Instance._VRPositionScale = value; }
	}

	public static bool DisableInEvents {
		get { return Instance._DisableVRInEvents; }
		set { Instance._DisableVRInEvents = value; }
	}

	public static bool UseAnalytics {
		get { return Instance.useAnalytics; }
		set { Instance.useAnalytics = value; }
	}

	public static bool GammaAdjustedAtMainMenu {
		get { return Instance.gammaAdjustedAtMainMenu; }
		set { Instance.gammaAdjustedAtMainMenu = value; }
	}

	public static string SelectedLanguage {
		get { return Instance.selectedLanguage; }
		set { Instance.selectedLanguage = value; }
	}

	public static string SelectedAudioLanguage {
		get { return Instance.selectedAudioLanguage; }
		set { Instance.selectedAudioLanguage = value; }
	}

	public static bool ShowSubtitles {
		get { return Instance.showSubtitles; }
		set { Instance.showSubtitles = value; }
	}

	public static float UIScale {
		get { return Instance.uiScale; }
		set { Instance.uiScale = value; }
	}

	public static bool ShowCrosshair {
		get { return Instance.showCrosshair; }
		set { Instance.showCrosshair = value; }
	}

	private bool showCommentary;
	public static bool ShowCommentary {
		get { return Instance.showCommentary; }
		set { Instance.showCommentary = value; }
	}

	private int pajamasType;
	public static int PajamasType {
		get { return Instance.pajamasType; }
		set { Instance.pajamasType = value; }
	}
}
