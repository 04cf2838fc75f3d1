/*
 * Picks one per-level CameraSetup in Awake and pushes it onto the cameras. Background and clip
 * planes go to both main and secondary cameras, and fog and color correction to the main camera's
 * Fog and ColorCorrectionEffect. Then the field values of every MonoBehaviour on the setup's
 * GameObject are copied onto matching components of the main camera. The setup comes from
 * overrideLevel when useLevelSelectionOverride is set, else from the loaded scene name when it
 * appears in levels, else from customSetupLevel's enum name. SetOverrideLevel switches to a named
 * level and re-runs that selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelCameraController : MonoBehaviour 
{
    [Serializable]
    public class CameraSettings
    {
        public bool foldout = true;
        public Color backgroundColor = new Color(0.41f, 0.7f, 0.76f, 255f);
        public float nearClipPlane = 0.01f;
        public float farClipPlane = 116.0f;
    }

    [Serializable]
    public class FogSettings
    {
        public bool foldout = true;
        public bool useFog = false;
        public Color fogColor = new Color(1f, 1f, 1f);
        public Color fogEndColor = new Color(1f, 1f, 1f);
        public Fog.FogMode fogMode = Fog.FogMode.Linear;
        /// <summary>
        /// Left at zero in an exponential mode, FogFarClipSetter skips its density formula and
        /// keeps its own maximum far clip.
        /// </summary>
        public float fogDensity = 0f;
        public float fogStartDistance = 1f;
        public float fogEndDistance = 10f;
    }

    [Serializable]
    public class ColorCorrectionSettings
    {
        public bool foldout = true;
        public float lerp = 0f;
        public Texture textureRamp;
        public Texture textureRamp2;
    }

	[Serializable]
	public class CameraSetup
	{
		public GameObject gameObject;
        public CameraSettings camera = new CameraSettings();
        public FogSettings fog = new FogSettings();
        public ColorCorrectionSettings colorCorrection = new ColorCorrectionSettings();
	}

	public LevelNames showSetup = LevelNames.None;
	/// <summary>
	/// Used only when the loaded scene is not in levels; its enum name goes to GetSetup, where None
	/// falls through to the custom setup.
	/// </summary>
	public LevelNames customSetupLevel = LevelNames.None;

	[SerializeField] private CameraSetup level00 = new CameraSetup();
	[SerializeField] private CameraSetup level01 = new CameraSetup();
	[SerializeField] private CameraSetup level02 = new CameraSetup();
	[SerializeField] private CameraSetup level03 = new CameraSetup();
	[SerializeField] private CameraSetup level04 = new CameraSetup();
    [SerializeField] private CameraSetup level06Pre = new CameraSetup();
    [SerializeField] private CameraSetup levelHub = new CameraSetup();

    [SerializeField] private CameraSetup levelDLC = new CameraSetup();

    [SerializeField] private CameraSetup mainMenu = new CameraSetup();
    [SerializeField] private CameraSetup levelMuseum = new CameraSetup();
    [SerializeField] private CameraSetup custom = new CameraSetup();

	public bool useLevelSelectionOverride;
	public string overrideLevel;

	public enum LevelNames
	{
		Level00,
		Level01,
		Level02,
		Level03,
		Level04,
		Level06_pre,
		LevelHub,
        LevelDLC,
		_MainMenu,
		Custom,
		None,
		LevelMuseum
	}

	/// <summary>
	/// Scene names that select their own setup directly; LevelMuseum is absent, so a scene with
	/// that name takes the customSetupLevel path.
	/// </summary>
	public static string[] levels = 
	{
		"Level00",
		"Level01",
		"Level02",
		"Level03",
		"Level04",
		"Level06_pre",
		"LevelHub",
		"_MainMenu",
        "LevelDLC",
	};

	void Awake()
	{
		// Always replaced, since every branch of GetSetup assigns setup.
		CameraSetup setup = new CameraSetup();

		if (useLevelSelectionOverride)
		{
			GetSetup(overrideLevel, ref setup);
		} 
		else if (levels.Any(level=>level == Application.loadedLevelName))
		{
			GetSetup(Application.loadedLevelName, ref setup);
		} 
		else
		{
			GetSetup(customSetupLevel.ToString(), ref setup);
		}

		SetCameraValues(setup);
	}

	/// <summary>
	/// Exact, case-sensitive match of the name. The field's CameraSetup reference is handed out, so
	/// edits through it change the serialized setup. Any unknown name yields custom.
	/// </summary>
	public void GetSetup(string name, ref CameraSetup setup)
	{
		switch (name)
		{
		case "Level00":
			setup = level00;
			break;
		case "Level01":
			setup = level01;
			break;
		case "Level02":
			setup = level02;
			break;
		case "Level03":
			setup = level03;
			break;
		case "Level04":
			setup = level04;
			break;
        case "Level06_pre":
            setup = level06Pre;
            break;
        case "LevelHub":
            setup = levelHub;
            break;
		case "_MainMenu":
			setup = mainMenu;
			break;
        case "LevelDLC":
            setup = levelDLC;
            break;
        case "LevelMuseum":
            setup = levelMuseum;
            break;
		case "Custom":
			setup = custom;
			break;
		default:
			setup = custom;
			break;
		}
	}

	public void SetCameraValues(CameraSetup setup)
	{
        AssetManager.MainCamera.backgroundColor = setup.camera.backgroundColor;
        AssetManager.MainCamera.nearClipPlane = setup.camera.nearClipPlane;
        AssetManager.MainCamera.farClipPlane = setup.camera.farClipPlane;
        
        AssetManager.SecondaryCamera.backgroundColor = setup.camera.backgroundColor;
        AssetManager.SecondaryCamera.nearClipPlane = setup.camera.nearClipPlane;
        AssetManager.SecondaryCamera.farClipPlane = setup.camera.farClipPlane;
        
        // Unity's built-in fog is switched off; fog comes only from the Fog component, whose
        // values are written only when useFog is set, so a disabled component keeps its earlier
        // settings.
        RenderSettings.fog = false;
        Fog fog = AssetManager.MainCamera.GetComponent<Fog>();
        fog.enabled = setup.fog.useFog;
        if(setup.fog.useFog)
        {
            fog.fogMode = setup.fog.fogMode;
            fog.fogStartColor = setup.fog.fogColor;
            fog.fogEndColor = setup.fog.fogEndColor;
            fog.fogDensity = setup.fog.fogDensity;
            fog.fogStart = setup.fog.fogStartDistance;
            fog.fogEnd = setup.fog.fogEndDistance;
        }
        
        ColorCorrectionEffect colorCorrection = AssetManager.MainCamera.GetComponent<ColorCorrectionEffect>();
        colorCorrection.ccLerp = setup.colorCorrection.lerp;
        colorCorrection.textureRamp = setup.colorCorrection.textureRamp;
        colorCorrection.textureRamp2 = setup.colorCorrection.textureRamp2;

		if(setup.gameObject == null)
			return;

		List<MonoBehaviour> scripts = new List<MonoBehaviour>();

		scripts.AddRange(setup.gameObject.GetComponents<MonoBehaviour>());

		// For each MonoBehaviour's type, GetComponent takes the first component of that type on
		// both objects, so duplicates of one type repeat the same copy. Every instance field,
		// public or not, that reflection returns for that type is copied from source to target.
		for (int i = 0; i < scripts.Count; i++)
		{
			Type scriptType = scripts[i].GetType();

			if (scriptType == typeof(Camera))
				return;

			Component source = setup.gameObject.GetComponent(scriptType);
			Component target = AssetManager.MainCamera.GetComponent(scriptType);

			var fields = source.GetType().GetFields(System.Reflection.BindingFlags.Public
				| System.Reflection.BindingFlags.NonPublic
				| System.Reflection.BindingFlags.Instance);

			foreach (var field in fields)
			{
				object fieldValue = field.GetValue(source);
				field.SetValue(target, fieldValue);
			}
		}
	}

	public void SetOverrideLevel(string level)
	{
		useLevelSelectionOverride = true;
		overrideLevel = level;
		// Re-runs the full selection and apply; the override flag stays set for later Awake calls.
		Awake();
	}
}
