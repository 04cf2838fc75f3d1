/*
 * Loads localized subtitle, hint, menu and audio text from JSON resources and serves it through
 * static accessors backed by one component that is found or created on demand. Language and level
 * lists come from two settings assets. The Set methods change the active Language or Level
 * objects, and each Get call first runs CheckForChanges, which reloads only the data arrays whose
 * language or level differs from the last load. Loaded arrays are cached by resource path in a
 * persistent store, so switching back reuses them. Each text-language switch also changes fonts
 * and menu styles, and FixArabic reorders Arabic strings around tags and bracket markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ArabicSupport;
using UnityEngine;

/// <summary>
/// The static API forwards to private Local* methods on the single instance, while fonts,
/// commentary data and the found-flags are static and shared.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
	/// <summary>
	/// Set by SetInstance in Start or by the first GetInstance lookup; it stays null until then,
	/// which is what Exist reports.
	/// </summary>
	private static LocalizationManager instance = null;

	/// <summary>
	/// Cleared by LocalLoadLanguageInformation when the settings asset is absent or holds only
	/// "[]"; LocalSetAudioLanguage refuses to run while it is false.
	/// </summary>
	private static bool couldFindLanguage = true;

	/// <summary>
	/// Cleared by LocalLoadLevelInformation under the same rule; together with couldFindLanguage it
	/// forms LanguageDirectoryExist.
	/// </summary>
	private static bool couldFindLevels = true;

	/// <summary>
	/// Its name "Commentary" is used only to build the resource path for commentary audio data.
	/// </summary>
	private static Level commentaryLevel = new Level("Commentary");

	[SerializeField]
	private List<string> levelList = new List<string>();

	[SerializeField]
	private List<string> languageList = new List<string>();

	/// <summary>
	/// Language used for text data; the fallback in LoadLevelDataCollection may overwrite it with
	/// the first listed language.
	/// </summary>
	[SerializeField]
	private Language activeLanguage;

	/// <summary>
	/// Language used when loading audio data (isAudioLanguage true); it is chosen separately from
	/// the text language.
	/// </summary>
	[SerializeField]
	private Language activeAudioLanguage;

	/// <summary>
	/// The "N/A" placeholders make the first LoadText comparison differ from real level names, so
	/// each data set loads on first use.
	/// </summary>
	private Level lastActiveLevel = new Level("N/A");

	private Level lastActiveLevelAudio = new Level("N/A");

	private Level lastActiveHint = new Level("N/A");

	/// <summary>
	/// LoadText compares this to activeMenu as an object, while the other last-active levels are
	/// compared by level name.
	/// </summary>
	private Level lastActiveMenu = new Level("N/A");

	[SerializeField]
	private List<Language> languageInformationList = new List<Language>();

	[SerializeField]
	private List<Level> levelInformationList = new List<Level>();

	[SerializeField]
	private Level activeLevel;

	[SerializeField]
	private Level activeLevelAudio;

	[SerializeField]
	private Level activeHint;

	[SerializeField]
	private Level activeMenu;

	/// <summary>
	/// Null at start, so once a language is chosen the first CheckForChanges always calls LoadText.
	/// </summary>
	private Language lastActiveLanguage;

	private Language lastActiveAudioLanguage;

	/// <summary>
	/// Text collections for the current language and level; the int Get methods treat id 1 as
	/// element 0.
	/// </summary>
	private SubtitleDataCollection[] activeLanguageData;

	private SubtitleDataCollection[] activeAudioLanguageData;

	/// <summary>
	/// Hint and menu arrays are loaded for activeHint and activeMenu, which are Level entries
	/// chosen by the names "Hint" and "Menu" at startup.
	/// </summary>
	private SubtitleDataCollection[] activeHintData;

	private SubtitleDataCollection[] activeMenuData;

	/// <summary>
	/// Static, filled on demand by GetCommentaryAudioClip and reused on later calls.
	/// </summary>
	private static SubtitleDataCollection[] commentaryData;

	/// <summary>
	/// Only a sink for Start's preloading loop; each call overwrites it, and the effect that
	/// matters is the filled persistent cache.
	/// </summary>
	private SubtitleDataCollection[] tempContainer;

	/// <summary>
	/// Fonts are static and loaded by LocalLoadFontsIfMissing; until then GetLanguageFont returns
	/// null.
	/// </summary>
	private static Font defaultFont;

	private static Font eastEuropeanFont;

	private static Font ukrainianFont;

	private static Font arabicFont;

	private static Font chineseFont;

	/// <summary>
	/// Styles taken from the GameManager menu skin in Start; ChangeMenuLayoutSettings edits these
	/// style objects, so the changes show wherever the skin uses them.
	/// </summary>
	private GUIStyle optionsMenuTabs, labelGroup, disabledLabelGroup, buttonAlignLeft, mainMenuStyle, backButton, optionsResetToDefaultsButton;

	public const string ResourceFolder = "Language Scripts";

	private ScreenTextManager screenTextManager;

	/// <summary>
	/// Returns the cached instance, else searches the scene for one, else creates a new GameObject
	/// with the component and warns. Any static member that goes through here can therefore create
	/// the object.
	/// </summary>
	public static LocalizationManager GetInstance
	{
		get
		{
			{
				if (!instance)
				{
					instance = (LocalizationManager)UnityEngine.Object.FindObjectOfType(typeof(LocalizationManager));
					if (!instance)
					{
						GameObject gameObject = new GameObject();
						instance = gameObject.AddComponent<LocalizationManager>();
						gameObject.name = "LocalizationManagerSingleton";
						Debug.LogWarning("Instantiated the \"LocalizationManager\" on an empty stage object.");
					}
				}
				return instance;
			}
		}
	}

	/// <summary>
	/// Unlike GetInstance, this never searches or creates; it only reports whether an instance is
	/// cached.
	/// </summary>
	public static bool Exist
	{
		get
		{
			return instance != null;
		}
	}

	public static Language ActiveLanguage
	{
		get
		{
			return GetInstance.activeLanguage;
		}
	}

	public static Language ActiveAudioLanguage
	{
		get
		{
			return GetInstance.activeAudioLanguage;
		}
	}

	public static Level ActiveLevel
	{
		get
		{
			return GetInstance.activeLevel;
		}
	}

	public static Level ActiveHint
	{
		get
		{
			return GetInstance.activeHint;
		}
	}

	public static Level ActiveMenu
	{
		get
		{
			return GetInstance.activeMenu;
		}
	}

	public static List<string> LevelList
	{
		get
		{
			return GetInstance.levelList;
		}
	}

	public static List<string> LanguageList
	{
		get
		{
			return GetInstance.languageList;
		}
	}

	public static bool LanguageDirectoryExist
	{
		get
		{
			return couldFindLanguage && couldFindLevels;
		}
	}

	/// <summary>
	/// Chooses by the active language name, using the same grouping that CheckAndChangeFont applies
	/// to the skins.
	/// </summary>
	public static Font ActiveLanguageFont
	{
		get
		{
			return GetLanguageFont(ActiveLanguage.language);
		}
	}

	public static List<Level> Levels
	{
		get
		{
			return GetInstance.levelInformationList;
		}
	}

	/// <summary>
	/// Compares the exact language name; FixArabic does nothing unless this is true.
	/// </summary>
	public static bool IsArabic
	{
		get
		{
			return ActiveLanguage.language == "Arabic";
		}
	}

	public static bool IsJapanese
	{
		get
		{
			return ActiveLanguage.language == "Japanese";
		}
	}

	/// <summary>
	/// The first instance to claim the slot keeps it; a later component's Start leaves it in place.
	/// </summary>
	private void SetInstance()
	{
		if (!Exist)
		{
			instance = this;
		}
	}

	/// <summary>
	/// The style lookups must come before any language change, because CheckAndChangeFont writes
	/// into those styles. Language info and fonts load before the settings coroutine starts.
	/// </summary>
	private void Start()
	{
		SetInstance();
		optionsMenuTabs = Singleton<GameManager>.Instance.menuSkin.GetStyle("OptionsMenuTabs");
		labelGroup = Singleton<GameManager>.Instance.menuSkin.GetStyle("LabelGroup");
		buttonAlignLeft = Singleton<GameManager>.Instance.menuSkin.GetStyle("buttonAlignLeft");
		mainMenuStyle = Singleton<GameManager>.Instance.menuSkin.GetStyle("MainMenu");
		disabledLabelGroup = Singleton<GameManager>.Instance.menuSkin.GetStyle("DisabledLabelGroup");
		backButton = Singleton<GameManager>.Instance.menuSkin.GetStyle("BackButton");
		optionsResetToDefaultsButton = Singleton<GameManager>.Instance.menuSkin.GetStyle("OptionsResetToDefaultsButton");
		screenTextManager = GetComponent<ScreenTextManager>();
		LoadLanguageInformation();
		LocalLoadFontsIfMissing();
		StartCoroutine(WaitForLoadSettings());
		// Reads every level's text and audio file under whatever language is active now, so later
		// switches hit the persistent cache. A missing file here can already trigger the fallback
		// to the first language.
		for (int i = 0; i < LevelList.Count; i++)
		{
			string level = LevelList[i];
			LoadLevelDataCollection(level, ref tempContainer, 0);
			LoadLevelDataCollection(level, ref tempContainer, 0, true);
		}
	}

	/// <summary>
	/// Waits until the end of the first frame, then applies the saved settings. Calls that pass
	/// true defer loading to the final CheckForChanges. SetLanguage and the audio-language call
	/// load at once. An empty saved language selects index 0.
	/// </summary>
	private IEnumerator<WaitForEndOfFrame> WaitForLoadSettings()
	{
		yield return new WaitForEndOfFrame();
		if (!string.IsNullOrEmpty(Settings.SelectedLanguage))
		{
			SetLanguage(Settings.SelectedLanguage);
		}
		else
		{
			LocalSetLanguage(0, true);
		}
		LocalSetAudioLanguage(Settings.SelectedAudioLanguage);
		// Picks the first level only when none is set, so a level chosen earlier is kept.
		if (activeLevel == null || string.IsNullOrEmpty(activeLevel.level))
		{
			LocalSetLevel(0, true);
		}
		LocalSetHint("Hint", true);
		LocalSetMenu("Menu", true);
		CheckForChanges();
	}

	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset; clearing the
	/// serialized name lists makes them rebuild from the settings assets.
	/// </summary>
	private void Reset()
	{
		levelList.Clear();
		languageList.Clear();
	}

	public static SubtitleDataCollection GetLevelData(int id)
	{
		return GetInstance.LocalGetLevelData(id);
	}

	/// <summary>
	/// Loads the Commentary level's audio data in the active audio language, or takes it from the
	/// cache. It searches collections by exact name and loads the clip named by the first entry's
	/// audio field. If several collections share the id, the last one wins because the loop does
	/// not stop.
	/// </summary>
	public static AudioClip GetCommentaryAudioClip(string commentaryId)
	{
		GetInstance.LoadLevelDataCollection(commentaryLevel.level, ref commentaryData, 0, true);
		int collectionIndex = -1;
		for (int i = 0; i < commentaryData.Length; i++)
		{
			if (commentaryData[i].collectionName == commentaryId)
			{
				collectionIndex = i;
			}
		}
		if (collectionIndex == -1)
		{
			Debug.LogError("Could not find a collection for commentary id: " + commentaryId);
			return null;
		}
		// Resources.Load gives null for a missing path, and the as cast gives null for an asset
		// that is not a clip.
		AudioClip result = Resources.Load(commentaryData[collectionIndex].collection[0].audio) as AudioClip;
		return result;
	}

	/// <summary>
	/// SingleOrDefault in the lookup throws when two collections share the name, ignoring case, and
	/// it throws on a null array; both cases end here as a logged null.
	/// </summary>
	public static SubtitleDataCollection GetLevelData(string idName)
	{
		try
		{
			return GetInstance.LocalGetLevelData(idName);
		}
		catch (Exception ex)
		{
			Debug.LogError("Could not find any collection with the name: " + idName + "\n" + ex.Message);
			return null;
		}
	}

	public static SubtitleDataCollection GetLevelAudioData(string idName)
	{
		try
		{
			return GetInstance.LocalGetLevelAudioData(idName);
		}
		catch (Exception ex)
		{
			Debug.LogError("Could not find any collection with the name: " + idName + "\n" + ex.Message);
			return null;
		}
	}

	/// <summary>
	/// Unlike the level and menu name lookups, the hint overloads have no try/catch, so an
	/// exception from the lookup reaches the caller.
	/// </summary>
	public static SubtitleDataCollection GetHintData(int id)
	{
		return GetInstance.LocalGetHintData(id);
	}

	public static SubtitleDataCollection GetHintData(string idName)
	{
		return GetInstance.LocalGetHintData(idName);
	}

	public static SubtitleDataCollection GetMenuData(int id)
	{
		return GetInstance.LocalGetMenuData(id);
	}

	public static SubtitleDataCollection GetMenuData(string idName)
	{
		try
		{
			return GetInstance.LocalGetMenuData(idName);
		}
		catch (Exception ex)
		{
			Debug.LogError("Could not find any collection with the name: " + idName + "\n" + ex);
			return null;
		}
	}

	/// <summary>
	/// Temporarily switches the whole manager to languageOverride, which reloads data and changes
	/// fonts. It reads the first entry of the named menu collection and then switches back to the
	/// remembered language. FixArabic runs while the override is active, so reshaping follows the
	/// override language.
	/// </summary>
	public static string GetMenuString(string item, string languageOverride = null)
	{
		string language = ActiveLanguage.language;
		if (languageOverride != null)
		{
			SetLanguage(languageOverride);
		}
		// A missing name already falls back to the first menu collection inside LocalGetMenuData,
		// so null here means the lookup threw.
		SubtitleDataCollection menuData = GetMenuData(item);
		if (menuData == null)
		{
			return "DATA NOT FOUND: " + item;
		}
		string text = menuData.collection[0].text;
		FixArabic(ref text);
		if (languageOverride != null)
		{
			SetLanguage(language);
		}
		return text;
	}

	public static bool SetAudioLanguage(string language)
	{
		return GetInstance.LocalSetAudioLanguage(language);
	}

	public static bool SetLanguage(string language)
	{
		return GetInstance.LocalSetLanguage(language);
	}

	public static bool SetLanguage(int language)
	{
		return GetInstance.LocalSetLanguage(language);
	}

	public static bool SetLevel(string level)
	{
		return GetInstance.LocalSetLevel(level);
	}

	public static bool SetLevel(int level)
	{
		return GetInstance.LocalSetLevel(level);
	}

	public static bool SetHint(string hint)
	{
		return GetInstance.LocalSetHint(hint);
	}

	public static bool SetHint(int hint)
	{
		return GetInstance.LocalSetHint(hint);
	}

	public static bool SetMenu(string menu)
	{
		return GetInstance.LocalSetMenu(menu);
	}

	public static bool SetMenu(int menu)
	{
		return GetInstance.LocalSetMenu(menu);
	}

	public static void LoadLanguageInformation()
	{
		GetInstance.LocalLoadLanguageInformation();
	}

	public static void LoadLevelInformation()
	{
		GetInstance.LocalLoadLevelInformation();
	}

	public static void LoadFontsIfMissing()
	{
		GetInstance.LocalLoadFontsIfMissing();
	}

	/// <summary>
	/// Ids are 1-based. With 5 collections, id 5 returns element 4, while id 0 or id 6 logs a
	/// warning and returns element 0. CheckForChanges first brings the array in line with the
	/// current language and level.
	/// </summary>
	private SubtitleDataCollection LocalGetLevelData(int id)
	{
		CheckForChanges();
		if (activeLanguageData.Length < id || id < 1)
		{
			Debug.LogWarning(Time.time + ": The desired ID is out of bounds with the Language Data Collection: '" + id + "'.");
			return activeLanguageData[0];
		}
		return activeLanguageData[id - 1];
	}

	private SubtitleDataCollection LocalGetLevelData(string idName)
	{
		CheckForChanges();
		// The name match ignores case under the current culture. No match falls back to the first
		// collection with a warning, and duplicate names throw from SingleOrDefault.
		SubtitleDataCollection subtitleDataCollection = activeLanguageData.SingleOrDefault((SubtitleDataCollection col) => string.Equals(col.collectionName, idName, StringComparison.CurrentCultureIgnoreCase));
		if (subtitleDataCollection == null)
		{
			Debug.LogWarning(Time.time + ": Collection by the name: '" + idName + "' was not found. (Localization level: " + activeLevel + " Current game level: " + Application.loadedLevel + ". These should be the same)");
			subtitleDataCollection = activeLanguageData[0];
		}
		return subtitleDataCollection;
	}

	private SubtitleDataCollection LocalGetLevelAudioData(string idName)
	{
		CheckForChanges();
		// A null or empty name selects the first collection. Otherwise a missing name returns
		// null, with no fallback to element 0 as in the other name lookups.
		SubtitleDataCollection subtitleDataCollection = (!string.IsNullOrEmpty(idName)) ? activeAudioLanguageData.SingleOrDefault((SubtitleDataCollection col) => string.Equals(col.collectionName, idName, StringComparison.CurrentCultureIgnoreCase)) : activeAudioLanguageData[0];
		if (subtitleDataCollection == null)
		{
			Debug.LogWarning(Time.time + ": Collection by the name: '" + idName + "' was not found.");
		}
		return subtitleDataCollection;
	}

	/// <summary>
	/// Same 1-based id rule as the level lookup, applied to the hint array.
	/// </summary>
	private SubtitleDataCollection LocalGetHintData(int id)
	{
		CheckForChanges();
		if (activeHintData.Length < id || id < 1)
		{
			Debug.LogWarning(Time.time + ": The desired ID is out of bounds with the Language Data Collection: '" + id + "'.");
			return activeHintData[0];
		}
		return activeHintData[id - 1];
	}

	private SubtitleDataCollection LocalGetHintData(string idName)
	{
		CheckForChanges();
		SubtitleDataCollection subtitleDataCollection = activeHintData.SingleOrDefault((SubtitleDataCollection col) => string.Equals(col.collectionName, idName, StringComparison.CurrentCultureIgnoreCase));
		if (subtitleDataCollection == null)
		{
			Debug.LogWarning(Time.time + ": Collection by the name: '" + idName + "' was not found.");
			subtitleDataCollection = activeHintData[0];
		}
		return subtitleDataCollection;
	}

	/// <summary>
	/// Same 1-based id rule, applied to the menu array.
	/// </summary>
	private SubtitleDataCollection LocalGetMenuData(int id)
	{
		CheckForChanges();
		if (activeMenuData.Length < id || id < 1)
		{
			Debug.LogWarning(Time.time + ": The desired ID is out of bounds with the Language Data Collection: '" + id + "'.");
			return activeMenuData[0];
		}
		return activeMenuData[id - 1];
	}

	private SubtitleDataCollection LocalGetMenuData(string idName)
	{
		CheckForChanges();
		SubtitleDataCollection subtitleDataCollection = activeMenuData.SingleOrDefault((SubtitleDataCollection col) => string.Equals(col.collectionName, idName, StringComparison.CurrentCultureIgnoreCase));
		// The not-found warning is logged only in debug builds, but the fallback to the first
		// collection always applies.
		if (subtitleDataCollection == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("Collection by the name: '" + idName + "' was not found.");
			}
			subtitleDataCollection = activeMenuData[0];
		}
		return subtitleDataCollection;
	}

	/// <summary>
	/// Calls LoadText if any active language or level object differs from the one recorded at the
	/// last load; LoadText then decides which arrays need reloading.
	/// </summary>
	private void CheckForChanges()
	{
		if (activeLanguage != lastActiveLanguage || activeAudioLanguage != lastActiveAudioLanguage || activeLevel != lastActiveLevel || activeHint != lastActiveHint || activeMenu != lastActiveMenu)
		{
			LoadText();
		}
	}

	/// <summary>
	/// Skipped when this object has no ScreenTextManager, since SetSkinFonts writes through it.
	/// Each case pairs a font with layout arguments: tab size, label size, bold, alignment, Arabic
	/// fixed widths and left-aligned button size. For Russian that gives 22, 20, bold, left, no
	/// fixed widths and 30.
	/// </summary>
	private void CheckAndChangeFont(Language changeToLanguage)
	{
		if (!(screenTextManager == null))
		{
			switch (changeToLanguage.language)
			{
			case "Russian":
			case "Ukrainian":
				SetSkinFonts(ukrainianFont);
				ChangeMenuLayoutSettings(22, 20, true, TextAnchor.MiddleLeft, false, 30);
				break;
			case "Arabic":
				SetSkinFonts(arabicFont);
				ChangeMenuLayoutSettings(30, 24, false, TextAnchor.MiddleRight, true, 40);
				break;
			case "Chinese Simplified":
			case "Traditional Chinese":
				SetSkinFonts(chineseFont);
				ChangeMenuLayoutSettings(30, 22, false, TextAnchor.MiddleLeft, false, 30);
				break;
			case "Hungarian":
			case "Czech":
			case "Turkish":
			case "Polish":
				SetSkinFonts(eastEuropeanFont);
				ChangeMenuLayoutSettings(26, 20, true, TextAnchor.MiddleLeft, false, 30);
				break;
			default:
				SetSkinFonts(defaultFont);
				ChangeMenuLayoutSettings();
				break;
			}
		}
	}

	/// <summary>
	/// Applies one font to the hint and subtitle skins and to the GameManager menu and
	/// saving-indicator skins.
	/// </summary>
	private void SetSkinFonts(Font font)
	{
		screenTextManager.Hint.skin.font = font;
		screenTextManager.Subtitle.skin.font = font;
		Singleton<GameManager>.Instance.menuSkin.font = font;
		Singleton<GameManager>.Instance.SavingIndicator.skin.font = font;
	}

	/// <summary>
	/// The defaults are the layout for languages without special handling. Font size and boldness
	/// go only to some styles, while alignment goes to all four text styles.
	/// </summary>
	private void ChangeMenuLayoutSettings(int tabTextSize = 30, int labelTextSize = 22, bool bold = true, TextAnchor alignment = TextAnchor.MiddleLeft, bool arabicFixedWidthOverride = false, int buttonAlignLeftTextSize = 30)
	{
		optionsMenuTabs.fontSize = tabTextSize;
		labelGroup.fontSize = labelTextSize;
		disabledLabelGroup.fontSize = labelTextSize;
		buttonAlignLeft.fontSize = buttonAlignLeftTextSize;
		optionsMenuTabs.fontStyle = ((!bold) ? FontStyle.Normal : FontStyle.Bold);
		backButton.fontStyle = ((!bold) ? FontStyle.Normal : FontStyle.Bold);
		optionsResetToDefaultsButton.fontStyle = ((!bold) ? FontStyle.Normal : FontStyle.Bold);
		labelGroup.alignment = alignment;
		disabledLabelGroup.alignment = alignment;
		buttonAlignLeft.alignment = alignment;
		mainMenuStyle.alignment = alignment;
		// A fixedWidth of 0 lets GUIStyle size the element freely; the Arabic case instead sets
		// fixed widths together with right alignment.
		if (!arabicFixedWidthOverride)
		{
			labelGroup.fixedWidth = 0f;
			disabledLabelGroup.fixedWidth = 0f;
			buttonAlignLeft.fixedWidth = 0f;
			mainMenuStyle.fixedWidth = 0f;
		}
		else
		{
			labelGroup.fixedWidth = 275f;
			disabledLabelGroup.fixedWidth = 275f;
			buttonAlignLeft.fixedWidth = 100f;
			mainMenuStyle.fixedWidth = 350f;
		}
	}

	/// <summary>
	/// language is an index into languageList. On success the method records the index in
	/// selectedID, switches fonts and layout, notifies SpawnManager, and reloads data unless
	/// initiate is true.
	/// </summary>
	private bool LocalSetLanguage(int language, bool initiate = false)
	{
		if (languageInformationList.Count < 1)
		{
			LoadLanguageInformation();
		}
		// The two language lists are built together in the same order, so the entry found matches
		// the list position.
		Language newLanguage = languageInformationList.Find((Language lang) => lang.language == languageList[language]);
		if (newLanguage != null)
		{
			newLanguage.selectedID = language;
			activeLanguage = newLanguage;
			CheckAndChangeFont(newLanguage);
			SpawnManager.UpdateLocalization();
			if (!initiate)
			{
				CheckForChanges();
			}
			return true;
		}
		Debug.LogWarning("Desired language was not found. Language: " + language);
		return false;
	}

	/// <summary>
	/// Maps the name to its languageList index and calls the int overload without initiate, so data
	/// reloads immediately.
	/// </summary>
	private bool LocalSetLanguage(string language)
	{
		if (languageInformationList.Count < 1)
		{
			LoadLanguageInformation();
		}
		Language changeToLanguage = languageInformationList.Find((Language lang) => lang.language == language);
		if (changeToLanguage != null)
		{
			return LocalSetLanguage(languageList.FindIndex((string lang) => lang == changeToLanguage.language));
		}
		Debug.LogWarning("Desired language was not found. Language: " + language);
		return false;
	}

	/// <summary>
	/// A null or empty name selects the first language with selectedID 0; otherwise it takes the
	/// named entry and its index in languageList. Fonts are left untouched, and the language list
	/// is not reloaded here.
	/// </summary>
	private bool LocalSetAudioLanguage(string language, bool initiate = false)
	{
		if (!couldFindLanguage)
		{
			Debug.LogError(string.Format("Could not set audio language as the languages haven't been loaded in."));
			return false;
		}
		bool hasLanguageName = !string.IsNullOrEmpty(language);
		Language newLanguage = (!hasLanguageName) ? languageInformationList[0] : languageInformationList.Find((Language lang) => lang.language == language);
		if (newLanguage != null)
		{
			newLanguage.selectedID = (hasLanguageName ? languageList.FindIndex((string lang) => lang == newLanguage.language) : 0);
			activeAudioLanguage = newLanguage;
			if (!initiate)
			{
				CheckForChanges();
			}
			return true;
		}
		Debug.LogWarning("Desired Audio language was not found. Language: " + language);
		return false;
	}

	/// <summary>
	/// Same pattern as the language setter, but over levelList; initiate true leaves the reload to
	/// a later CheckForChanges.
	/// </summary>
	private bool LocalSetLevel(int level, bool initiate = false)
	{
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		Level newLevel = levelInformationList.Find((Level lev) => lev.level == levelList[level]);
		if (newLevel != null)
		{
			newLevel.selectedID = level;
			activeLevel = newLevel;
			if (!initiate)
			{
				CheckForChanges();
			}
			return true;
		}
		Debug.LogWarning("Desired level was not found. Level: " + level);
		return false;
	}

	private bool LocalSetLevel(string level)
	{
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		Level changeToLevel = levelInformationList.Find((Level lev) => lev.level == level);
		if (changeToLevel != null)
		{
			// No initiate flag is passed, so a level chosen by name reloads at once.
			return LocalSetLevel(levelList.FindIndex((string lev) => lev == changeToLevel.level));
		}
		Debug.LogWarning("Desired level was not found. Level: " + level);
		return false;
	}

	/// <summary>
	/// Hints are entries of the level list, so index 0 selects the first level; LoadText falls back
	/// to that when no hint is set.
	/// </summary>
	private bool LocalSetHint(int hint, bool initiate = false)
	{
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		Level level = levelInformationList.Find((Level lev) => lev.level == levelList[hint]);
		if (level != null)
		{
			level.selectedID = hint;
			activeHint = level;
			if (!initiate)
			{
				CheckForChanges();
			}
			return true;
		}
		Debug.LogWarning("Desired hint was not found. Hint: " + hint);
		return false;
	}

	private bool LocalSetHint(string hint, bool initiate = false)
	{
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		Level changeToLevel = levelInformationList.Find((Level lev) => lev.level == hint);
		if (changeToLevel != null)
		{
			// Forwards initiate, so the startup call with true defers loading.
			return LocalSetHint(levelList.FindIndex((string lev) => lev == changeToLevel.level), initiate);
		}
		Debug.LogWarning("Desired hint was not found. Hint: " + hint);
		return false;
	}

	/// <summary>
	/// Menus are also entries of the level list, chosen by index in the same way as hints.
	/// </summary>
	private bool LocalSetMenu(int menu, bool initiate = false)
	{
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		Level level = levelInformationList.Find((Level lev) => lev.level == levelList[menu]);
		if (level != null)
		{
			level.selectedID = menu;
			activeMenu = level;
			if (!initiate)
			{
				CheckForChanges();
			}
			return true;
		}
		Debug.LogWarning("Desired hint was not found. Hint: " + menu);
		return false;
	}

	private bool LocalSetMenu(string menu, bool initiate = false)
	{
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		Level changeToLevel = levelInformationList.Find((Level lev) => lev.level == menu);
		if (changeToLevel != null)
		{
			return LocalSetMenu(levelList.FindIndex((string lev) => lev == changeToLevel.level), initiate);
		}
		Debug.LogWarning("Desired menu was not found. Menu: " + menu);
		return false;
	}

	/// <summary>
	/// Rebuilds both language lists from the Language_Settings JSON. A missing asset or the literal
	/// "[]" counts as not found; anything else is deserialized as a Language array.
	/// </summary>
	private void LocalLoadLanguageInformation()
	{
		languageInformationList.Clear();
		languageList.Clear();
		string resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + "Language_Settings";
		TextAsset textAsset = (TextAsset)Resources.Load(resourcePath);
		if (textAsset != null && textAsset.text != "[]")
		{
			couldFindLanguage = true;
			languageInformationList.AddRange(global::Newtonsoft.Json.JsonConvert.DeserializeObject<Language[]>(textAsset.ToString()));
			foreach (Language languageInformation in languageInformationList)
			{
				languageList.Add(languageInformation.language);
			}
			// With only one language, activeLanguage is left as it was, even if it is not in the
			// new list.
			if (languageInformationList.Count > 1 && (activeLanguage == null || !languageInformationList.Contains(activeLanguage)))
			{
				activeLanguage = languageInformationList[0];
			}
		}
		else
		{
			couldFindLanguage = false;
		}
	}

	/// <summary>
	/// Same as the language loader, but for Level_Settings. Unlike the language loader, it resets
	/// activeLevel to the first entry whenever the level is missing from the new list, whatever the
	/// count.
	/// </summary>
	private void LocalLoadLevelInformation()
	{
		levelInformationList.Clear();
		levelList.Clear();
		string resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + "Level_Settings";
		TextAsset textAsset = (TextAsset)Resources.Load(resourcePath);
		if (textAsset != null && textAsset.text != "[]")
		{
			couldFindLevels = true;
			levelInformationList.AddRange(global::Newtonsoft.Json.JsonConvert.DeserializeObject<Level[]>(textAsset.ToString()));
			foreach (Level levelInformation in levelInformationList)
			{
				levelList.Add(levelInformation.level);
			}
			if (activeLevel == null || !levelInformationList.Contains(activeLevel))
			{
				activeLevel = levelInformationList[0];
			}
		}
		else
		{
			couldFindLevels = false;
		}
	}

	/// <summary>
	/// Makes sure the lists are loaded and every active selection has a default. It then reloads
	/// each of the four arrays only when its own level or language changed since the last load.
	/// errorID 1 marks the retry after a fallback, so a second failure only logs.
	/// </summary>
	private void LoadText(int errorID = 0)
	{
		if (languageInformationList.Count < 1)
		{
			LoadLanguageInformation();
		}
		if (levelInformationList.Count < 1)
		{
			LoadLevelInformation();
		}
		if (activeAudioLanguage == null || string.IsNullOrEmpty(activeAudioLanguage.language))
		{
			GetInstance.LocalSetAudioLanguage(Settings.SelectedAudioLanguage, true);
		}
		if (activeLevel == null || string.IsNullOrEmpty(activeLevel.level))
		{
			GetInstance.LocalSetLevel(0, true);
		}
		if (activeHint == null || string.IsNullOrEmpty(activeHint.level))
		{
			GetInstance.LocalSetHint(0, true);
		}
		if (activeMenu == null || string.IsNullOrEmpty(activeMenu.level))
		{
			GetInstance.LocalSetMenu(0, true);
		}
		// Text data depends on the level name and the text language; audio data depends on the
		// level name and the audio language.
		if (lastActiveLevel.level != activeLevel.level || lastActiveLanguage != activeLanguage)
		{
			lastActiveLevel = activeLevel;
			LoadLevelDataCollection(activeLevel.level, ref activeLanguageData, errorID);
		}
		if (lastActiveLevelAudio.level != activeLevel.level || lastActiveAudioLanguage != activeAudioLanguage)
		{
			lastActiveLevelAudio = activeLevel;
			LoadLevelDataCollection(activeLevel.level, ref activeAudioLanguageData, errorID, true);
		}
		if (lastActiveHint.level != activeHint.level || lastActiveLanguage != activeLanguage)
		{
			lastActiveHint = activeHint;
			LoadLevelDataCollection(activeHint.level, ref activeHintData, errorID);
		}
		if (lastActiveMenu != activeMenu || lastActiveLanguage != activeLanguage)
		{
			lastActiveMenu = activeMenu;
			LoadLevelDataCollection(activeMenu.level, ref activeMenuData, errorID);
		}
		// Recorded last so the checks above compare against the previous languages; a nested
		// LoadText(1) sets them first, and the outer call writes the same values again.
		lastActiveAudioLanguage = activeAudioLanguage;
		lastActiveLanguage = activeLanguage;
	}

	/// <summary>
	/// Builds the path Language Scripts/&lt;language&gt;/Language_&lt;level&gt;_&lt;postfix&gt;,
	/// using the first language or level when either is null. For example, French with postfix "FR"
	/// and level "Hint" gives "Language Scripts/French/Language_Hint_FR". A cached array for that
	/// path is reused; otherwise the TextAsset is deserialized and stored under the path.
	/// </summary>
	private void LoadLevelDataCollection(string level, ref SubtitleDataCollection[] activeData, int errorID, bool isAudioLanguage = false)
	{
		string resourcePath;
		Language language = (!isAudioLanguage) ? activeLanguage : activeAudioLanguage;
		if (language != null && level != null)
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + language.language + "/Language_" + level + "_" + language.postfix;
		}
		else if (language != null)
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + language.language + "/Language_" + levelInformationList[0].level + "_" + language.postfix;
		}
		else if (level != null)
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + languageInformationList[0].language + "/Language_" + level + "_" + languageInformationList[0].postfix;
		}
		else
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + languageInformationList[0].language + "/Language_" + levelInformationList[0].level + "_" + languageInformationList[0].postfix;
		}
		if (string.IsNullOrEmpty(resourcePath))
		{
			return;
		}
		if (PersistentSingleton<LocalizationDataPersistent>.Instance.dataCollections.ContainsKey(resourcePath))
		{
			activeData = PersistentSingleton<LocalizationDataPersistent>.Instance.dataCollections[resourcePath];
			return;
		}
		try
		{
			// A missing asset makes Resources.Load return null, so ToString throws and lands in
			// the catch along with JSON errors.
			TextAsset textAsset = (TextAsset)Resources.Load(resourcePath);
			activeData = global::Newtonsoft.Json.JsonConvert.DeserializeObject<SubtitleDataCollection[]>(textAsset.ToString());
			PersistentSingleton<LocalizationDataPersistent>.Instance.dataCollections[resourcePath] = activeData;
		}
		catch (Exception)
		{
			// The fallback happens only on the first attempt (errorID 0) and only if the failing
			// language is not already the first one. Example: the menu text is missing in some
			// language. lastActiveMenu is already set, the text language becomes the first one,
			// and LoadText(1) runs. There lastActiveLanguage still holds the old language, so
			// every text array reloads, and any failure is only logged.
			if (errorID == 0 && languageInformationList != null && language != languageInformationList[0])
			{
				if (!isAudioLanguage)
				{
					Debug.LogWarning("Language path was not found(" + resourcePath + "), trying " + languageInformationList[0].language);
					activeLanguage = languageInformationList[0];
				}
				else
				{
					Debug.LogWarning("Audio-Language path was not found(" + resourcePath + "), trying " + languageInformationList[0].language);
					activeAudioLanguage = languageInformationList[0];
				}
				LoadText(1);
			}
			else
			{
				Debug.LogError("Language file at path: " + resourcePath + " was not found.", base.gameObject);
			}
		}
	}

	/// <summary>
	/// Static twin of LoadLevelDataCollection working on the singleton's fields. It returns null on
	/// every path, so callers get the data only through activeData.
	/// </summary>
	public static SubtitleDataCollection[] ExternalLoadLevelDataCollection(string level, ref SubtitleDataCollection[] activeData, int errorID, bool isAudioLanguage = false)
	{
		string resourcePath;
		Language language = (!isAudioLanguage) ? GetInstance.activeLanguage : GetInstance.activeAudioLanguage;
		if (language != null && level != null)
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + language.language + "/Language_" + level + "_" + language.postfix;
		}
		else if (language != null)
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + language.language + "/Language_" + GetInstance.levelInformationList[0].level + "_" + language.postfix;
		}
		else if (level != null)
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + GetInstance.languageInformationList[0].language + "/Language_" + level + "_" + GetInstance.languageInformationList[0].postfix;
		}
		else
		{
			resourcePath = ((!string.IsNullOrEmpty(ResourceFolder)) ? "Language Scripts/" : string.Empty) + GetInstance.languageInformationList[0].language + "/Language_" + GetInstance.levelInformationList[0].level + "_" + GetInstance.languageInformationList[0].postfix;
		}
		if (string.IsNullOrEmpty(resourcePath))
		{
			return null;
		}
		if (PersistentSingleton<LocalizationDataPersistent>.Instance.dataCollections.ContainsKey(resourcePath))
		{
			activeData = PersistentSingleton<LocalizationDataPersistent>.Instance.dataCollections[resourcePath];
			return null;
		}
		try
		{
			TextAsset textAsset = (TextAsset)Resources.Load(resourcePath);
			activeData = global::Newtonsoft.Json.JsonConvert.DeserializeObject<SubtitleDataCollection[]>(textAsset.ToString());
			PersistentSingleton<LocalizationDataPersistent>.Instance.dataCollections[resourcePath] = activeData;
		}
		catch (Exception)
		{
			if (errorID == 0 && (GetInstance.languageInformationList != null) && language != GetInstance.languageInformationList[0])
			{
				if (!isAudioLanguage)
				{
					Debug.LogWarning("Language path was not found(" + resourcePath + "), trying " + GetInstance.languageInformationList[0].language);
					GetInstance.activeLanguage = GetInstance.languageInformationList[0];
				}
				else
				{
					Debug.LogWarning("Audio-Language path was not found(" + resourcePath + "), trying " + GetInstance.languageInformationList[0].language);
					GetInstance.activeAudioLanguage = GetInstance.languageInformationList[0];
				}
				GetInstance.LoadText(1);
			}
			else
			{
				Debug.LogError("Language file at path: " + resourcePath + " was not found.", GetInstance.gameObject);
			}
		}
		return null;
	}

	/// <summary>
	/// Unity's bool test also treats a destroyed font as missing. A resource that fails to load
	/// leaves its field null, so the next call tries again.
	/// </summary>
	private void LocalLoadFontsIfMissing()
	{
		if (!defaultFont)
		{
			defaultFont = (Resources.Load("littletroublegirl") as Font);
		}
		if (!eastEuropeanFont)
		{
			eastEuropeanFont = (Resources.Load("Signika-Regular") as Font);
		}
		if (!ukrainianFont)
		{
			ukrainianFont = (Resources.Load("NotoSans-Regular") as Font);
		}
		if (!arabicFont)
		{
			arabicFont = (Resources.Load("NotoNaskhArabic-Regular") as Font);
		}
		if (!chineseFont)
		{
			chineseFont = (Resources.Load("NotoSansCJKsc-Regular") as Font);
		}
	}

	/// <summary>
	/// Keep this grouping in step with CheckAndChangeFont, which applies the same language-to-font
	/// mapping to the skins.
	/// </summary>
	public static Font GetLanguageFont(string language)
	{
		switch (language)
		{
		case "Russian":
		case "Ukrainian":
			return ukrainianFont;
		case "Arabic":
			return arabicFont;
		case "Chinese Simplified":
		case "Traditional Chinese":
			return chineseFont;
		case "Hungarian":
		case "Czech":
		case "Turkish":
		case "Polish":
			return eastEuropeanFont;
		default:
			return defaultFont;
		}
	}

	/// <summary>
	/// Maps an internal language name to its label in that language; unknown names give "ERROR".
	/// The Arabic label goes through ArabicFixer.Fix like other Arabic text.
	/// </summary>
	public static string GetLocalizedLanguageLabel(string language)
	{
		switch (language)
		{
		case "English":
			return "English";
		case "Neo-Norwegian":
			return "Nynorsk";
		case "Norwegian":
			return "Norsk Bokmål";
		case "German":
			return "Deutsch";
		case "Spanish":
			return "Español";
		case "French":
			return "François";
		case "Russian":
			return "Русский";
		case "Italian":
			return "Italiano";
		case "Turkish":
			return "Türkçe";
		case "Czech":
			return "Čeština";
		case "Polish":
			return "Polski";
		case "Hungarian":
			return "Magyar";
		case "Ukrainian":
			return "Українська";
		case "Arabic":
			return ArabicFixer.Fix("العَرَبِية");
		case "Chinese Simplified":
			return "中文(简体)";
		case "Traditional Chinese":
			return "繁體中文";
		case "Japanese":
			return "日本人";
		case "Dutch":
			return "Nederlands";
		case "Brazilian Portuguese":
			return "Português do Brasil";
		default:
			return "ERROR";
		}
	}

	/// <summary>
	/// Same mapping with the English name appended. The Arabic part is fixed before the suffix is
	/// added, so the suffix is not reshaped.
	/// </summary>
	public static string GetLocalizedLanguageLabelWithEnglish(string language)
	{
		switch (language)
		{
		case "English":
			return "English";
		case "Neo-Norwegian":
			return "Nynorsk (Neo-Norwegian)";
		case "Norwegian":
			return "Norsk Bokmål (Norwegian)";
		case "German":
			return "Deutsch (German)";
		case "Spanish":
			return "Español (Spanish)";
		case "French":
			return "François (French)";
		case "Russian":
			return "Русский (Russian)";
		case "Italian":
			return "Italiano (Italian)";
		case "Turkish":
			return "Türkçe (Turkish)";
		case "Czech":
			return "Čeština (Czech)";
		case "Polish":
			return "Polski (Polish)";
		case "Hungarian":
			return "Magyar (Hungarian)";
		case "Ukrainian":
			return "Українська (Ukrainian)";
		case "Arabic":
			return ArabicFixer.Fix("العَرَبِية") + " (Arabic)";
		case "Chinese Simplified":
			return "中文(简体) (Chinese S.)";
		case "Traditional Chinese":
			return "繁體中文 (Chinese T.)";
		case "Japanese":
			return "日本人 (Japanese)";
		case "Dutch":
			return "Nederlands (Dutch)";
		case "Brazilian Portuguese":
			return "Português do Brasil (Brz. Port.)";
		default:
			return "ERROR";
		}
	}

	/// <summary>
	/// Does nothing unless the active language is Arabic. Text without angle tags or square markers
	/// goes straight to ArabicFixer.Fix. Otherwise the string is split at up to two tags or
	/// markers, and the text pieces are fixed recursively. The pieces are then joined in reverse
	/// order, with tags and markers kept verbatim.
	/// </summary>
	public static void FixArabic(ref string s, bool convertNumbers = false)
	{
		if (!IsArabic)
		{
			return;
		}
		if (!s.Contains('[') && !s.Contains(']') && !s.Contains('<') && !s.Contains('>'))
		{
			s = ArabicFixer.Fix(s, true, convertNumbers);
			return;
		}
		// Angle tags take precedence, so a string with both kinds is split only on '<' and '>'.
		if (s.Contains('<') || s.Contains('>'))
		{
			List<int> tagPositions = new List<int>();
			// Records positions in the fixed sequence '<', '>', '<', '>' and skips brackets out of
			// that sequence, so at most two complete tags are taken. Any count other than 2 or 4
			// leaves s as it was.
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '<' && tagPositions.Count == 0)
				{
					tagPositions.Add(i);
				}
				else if (s[i] == '>' && tagPositions.Count == 1)
				{
					tagPositions.Add(i);
				}
				else if (s[i] == '<' && tagPositions.Count == 2)
				{
					tagPositions.Add(i);
				}
				else if (s[i] == '>' && tagPositions.Count == 3)
				{
					tagPositions.Add(i);
				}
			}
			// Example: "A <b> B" gives before "A", tag "<b>" and after "B", and the result is "B'
			// <b> A'", where the primes mark fixed text. Trim drops the spaces around each piece,
			// and single spaces join them again.
			if (tagPositions.Count == 2)
			{
				string before = s.Substring(0, tagPositions[0]).Trim();
				string tag = s.Substring(tagPositions[0], tagPositions[1] - tagPositions[0] + 1).Trim();
				string after = s.Substring(tagPositions[1] + 1, s.Length - tagPositions[1] - 1).Trim();
				FixArabic(ref before);
				FixArabic(ref after);
				s = $"{after} {tag} {before}";
			}
			// With two tags, "A <i> B </i> C" becomes "C' </i> B' <i> A'".
			if (tagPositions.Count == 4)
			{
				string first = s.Substring(0, tagPositions[0]).Trim();
				string firstTag = s.Substring(tagPositions[0], tagPositions[1] - tagPositions[0] + 1).Trim();
				string middle = s.Substring(tagPositions[1] + 1, tagPositions[2] - tagPositions[1] - 1).Trim();
				string secondTag = s.Substring(tagPositions[2], tagPositions[3] - tagPositions[2] + 1).Trim();
				string last = s.Substring(tagPositions[3] + 1, s.Length - tagPositions[3] - 1).Trim();
				FixArabic(ref first);
				FixArabic(ref middle);
				FixArabic(ref last);
				s = $"{last} {secondTag} {middle} {firstTag} {first}";
			}
		}
		else
		{
			if (!s.Contains('[') && !s.Contains(']'))
			{
				return;
			}
			// Square markers follow the same sequence rule as tags, with at most two pairs.
			List<int> markerPositions = new List<int>();
			for (int j = 0; j < s.Length; j++)
			{
				if (s[j] == '[' && markerPositions.Count == 0)
				{
					markerPositions.Add(j);
				}
				else if (s[j] == ']' && markerPositions.Count == 1)
				{
					markerPositions.Add(j);
				}
				else if (s[j] == '[' && markerPositions.Count == 2)
				{
					markerPositions.Add(j);
				}
				else if (s[j] == ']' && markerPositions.Count == 3)
				{
					markerPositions.Add(j);
				}
			}
			// Example: "A [x] B" becomes "B' [x] A'", with the marker kept verbatim.
			if (markerPositions.Count == 2)
			{
				string before = s.Substring(0, markerPositions[0]).Trim();
				string marker = s.Substring(markerPositions[0], markerPositions[1] - markerPositions[0] + 1).Trim();
				string after = s.Substring(markerPositions[1] + 1, s.Length - markerPositions[1] - 1).Trim();
				FixArabic(ref before);
				FixArabic(ref after);
				s = $"{after} {marker} {before}";
			}
			// With two markers, "A [x] B [y] C" becomes "C' [y] B' [x] A'".
			if (markerPositions.Count == 4)
			{
				string first = s.Substring(0, markerPositions[0]).Trim();
				string firstMarker = s.Substring(markerPositions[0], markerPositions[1] - markerPositions[0] + 1).Trim();
				string middle = s.Substring(markerPositions[1] + 1, markerPositions[2] - markerPositions[1] - 1).Trim();
				string secondMarker = s.Substring(markerPositions[2], markerPositions[3] - markerPositions[2] + 1).Trim();
				string last = s.Substring(markerPositions[3] + 1, s.Length - markerPositions[3] - 1).Trim();
				FixArabic(ref first);
				FixArabic(ref middle);
				FixArabic(ref last);
				s = $"{last} {secondMarker} {middle} {firstMarker} {first}";
			}
		}
	}
}
