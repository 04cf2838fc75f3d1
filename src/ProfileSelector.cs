using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InControl;
using SampleClassLibrary;


/// <summary>
/// Full-screen profile menu drawn through both OnGUI and OnVRGUI. The row index runs from
/// NewProfileIndex (-1, the "New Profile" row drawn first) to profiles.Count - 1.
/// </summary>
public class ProfileSelector : VRGUI
{
	/// <summary>
	/// Serializable so the levelIcons list can be filled in the inspector.
	/// </summary>
	[Serializable]
	private class LevelIcon
	{
		public GameLevel level;
		public Texture2D texture;
	}

	/// <summary>
	/// One listed save. The display strings are built once in FetchProfiles, so the time since the
	/// last save does not advance while the menu stays open.
	/// </summary>
	public class Profile
	{
		public GameFileSerializer.Profile serializedProfile;
		public DateTime lastSavedLocalTime;

		public string humanReadableLastSavedLocalTime;
		public string humanReadableTimeSinceLastSavedLocalTime;
	}

	private enum GamepadFocus
	{
		Profiles,
		Buttons
	}

	/// <summary>
	/// A one pixel black texture with blackOverlayOpacity for alpha.
	/// Used for covering the screen glow occlusion style.
	/// </summary>
	private Texture2D blackPixelWithAlpha;
	[SerializeField]
	private Texture2D newProfileIcon;
	/// <summary>
	/// Row index of the "New Profile" entry. It sits above index 0 in the list and in gamepad
	/// wrap-around.
	/// </summary>
	private const int NewProfileIndex = -1;

	/// <summary>
	/// Is the delete profile dialog shown? If so, don't take input or highlight from the previous menu.
	/// </summary>
	private bool showDeleteProfileDialog;
	
	/// <summary>
	/// Second stage of deletion. It is only set once showDeleteProfileDialog is already true, and
	/// both flags are cleared together.
	/// </summary>
	private bool showDeleteProfileDialogConfirmation;

	/// <summary>
	/// Stays false until SelectProfile runs, so SelectedProfile returns null before any explicit or
	/// automatic choice.
	/// </summary>
	private bool profileHasBeenSelected;

	/// <summary>
	/// The profile whose progress was last loaded by SelectProfile.
	/// </summary>
	private Profile loadedProfile;

	/// <summary>
	/// Frame in which GamepadNavigation last ran, so it runs once per frame.
	/// </summary>
	private int lastNavigationFrame = -1;

	/// <summary>
	/// This is set to 0.5 in the inspector.
	/// The black overlay that's drawn over the screen when this menu is shown has this as its alpha value.
	/// </summary>
	[SerializeField]
	private float blackOverlayOpacity = 0.5f;

	[SerializeField]
	private GUISkin skin;
	private SettingsMenu settingsMenu;

	/// <summary>
	/// This is a list as I need a serializable list of LevelIcons
	/// </summary>
	[SerializeField]
	private List<LevelIcon> levelIcons = new List<LevelIcon>();

	/// <summary>
	/// Width of the bottom Select and Delete buttons.
	/// This is set to 80 in the inspector.
	/// </summary>
	[SerializeField]
	private float SelectButtonWidth = 80f;
	/// <summary>
	/// Height of the bottom Select and Delete buttons.
	/// This is set to 22 in the inspector.
	/// </summary>
	[SerializeField]
	private float SelectButtonHeight = 22f;

	/// <summary>
	/// Width of the gui window.
	/// This is set to 400 in the inspector.
	/// </summary>
	[SerializeField]
	private float windowWidth = 400f;
	/// <summary>
	/// Height of the gui window.
	/// This is set to 300 in the inspector.
	/// </summary>
	[SerializeField]
	private float windowHeight = 300f;

	/// <summary>
	/// The spacing between the edges of the gui window and individual items
	/// This is set to 5 in the inspector
	/// </summary>
	[SerializeField]
	private float profileSpacing = 5f;

	/// <summary>
	/// The spacing between the edges of the gui window and Select and Delete buttons
	/// This is set to 5 in the inspector
	/// </summary>
	[SerializeField]
	private float buttonSpacing = 5f;

	/// <summary>
	/// The size of the image for each profile item.
	/// This is set to 64 in the inspector
	/// </summary>
	[SerializeField]
	private float levelIconSize = 64f;

	/// <summary>
	/// The size of the right part of the profile gui window which contains the modified date.
	/// This is set to 150 in the inspector
	/// </summary>
	[SerializeField]
	private float dateRectWidth = 150f;

	[SerializeField]
	private int maxProfileCount = 5;

	List<Profile> profiles = new List<Profile>();


	/// <summary>
	/// Reset to 0 by every FetchProfiles, so after a reload the newest profile is highlighted, or
	/// to NewProfileIndex when there is no profile.
	/// </summary>
	private int currentlySelectedProfileIndex = NewProfileIndex;

	Vector2 windowScroll = Vector2.zero;
	Color guiRed = new Color(0.9f, 0.3f, 0.3f);

	public bool IsShowingDeleteProfileDialog { get { return showDeleteProfileDialog; } }
	public GameStateSerializer SelectedProfile 
	{ 
		get 
		{
			// A null result means nothing is picked yet or the picked profile was deleted.
			if (!profileHasBeenSelected || loadedProfile == null)
				return null;
			return loadedProfile.serializedProfile.loadedSerializer;
		}
	}

	/// <summary>
	/// Indexes profiles directly, so callers must first make sure the index is not NewProfileIndex.
	/// </summary>
	private Profile CurrentlySelectedProfile { get { return profiles[currentlySelectedProfileIndex]; } }

	/// <summary>
	/// 1-based number of the gamepad-focused button, in the order ButtonGamepadPressed is called
	/// during a frame.
	/// </summary>
	private int focusedControl = 1;
	private GamepadFocus currentGamepadFocus = GamepadFocus.Profiles;
	private bool hasAutoSelectedProfile = false;
	private bool dPadMovementInMenu = false;

	/// <summary>
	/// Reset every frame and counted up by each ButtonGamepadPressed. GamepadNavigation runs before
	/// the reset, so its wrap-around uses the previous frame's button count.
	/// </summary>
	private int currentlyDrawingControl = 0;

	public bool NewProfileSelected { get { return currentlySelectedProfileIndex == NewProfileIndex; } }

	void Start()
	{
		LocalizationManager.SetMenu("Menu");
	}

	void OnEnable()
	{
		// OnEnable hides the base method rather than overriding it, so the VRGUI setup has to be
		// called explicitly.
		base.OnEnable();

		// The overlay texture is rebuilt on every enable, so a changed blackOverlayOpacity takes
		// effect the next time the menu opens.
		this.blackPixelWithAlpha = new Texture2D(1, 1);
		this.blackPixelWithAlpha.name = "SettingsMenu black pixel";
		this.blackPixelWithAlpha.SetPixel(0, 0, new Color(0, 0, 0, blackOverlayOpacity));
		this.blackPixelWithAlpha.Apply();

		settingsMenu = Find.FirstInScene<MainMenu>().SettingsMenu;

		FetchProfiles();

		// Only the first enable picks a profile automatically. Later openings keep whatever the
		// player chose.
		if (profiles.Count != 0 && !hasAutoSelectedProfile)
		{
			hasAutoSelectedProfile = true;
			// The profile with the latest local save time becomes active, for example 18:00 today
			// over 09:00 yesterday.
			var profile = profiles.OrderByDescending(profile2 => profile2.lastSavedLocalTime).First();
			SelectProfile(profile);
		}
		
	}

	/// <summary>
	/// Builds text such as 1 day 2 h 5 min -&gt; "1d 2h 5m ". Each part is skipped when zero, and
	/// the trailing space is kept so ShowGUI can append "ago" directly.
	/// </summary>
	public static string ToReadableString(TimeSpan span)
	{
		string formatted = string.Format("{0}{1}{2}",
						span.Duration().Days > 0 ? string.Format("{0:0}d ", span.Days) : string.Empty,
						span.Duration().Hours > 0 ? string.Format("{0:0}h ", span.Hours) : string.Empty,
						span.Duration().Minutes > 0 ? string.Format("{0:0}m ", span.Minutes) : string.Empty);
		
		if (formatted.EndsWith(", ")) formatted = formatted.Substring(0, formatted.Length - 2);
		
		// Spans under a minute produce no part at all, so a placeholder is shown instead of an
		// empty string.
		if (string.IsNullOrEmpty(formatted)) formatted = "<1 m ";
		return formatted;
	}

	/// <summary>
	/// Reloads only valid profiles from disk, newest save first, and resets the highlight to the
	/// first row.
	/// </summary>
	private void FetchProfiles()
	{
		// Read once so every profile's "time since" text is measured from the same instant.
		DateTime now = DateTime.Now;
		
		profiles = GameFileSerializer.GetAllProfiles().Where(profile => profile.isValid).Select(p => new Profile
			                                                                                 {
				serializedProfile = p,
				lastSavedLocalTime =  p.loadedSerializer.dataToSerialize.gameProgress.lastSavedUtc.ToLocalTime(),
				humanReadableLastSavedLocalTime = String.Format("{0} {1}", p.loadedSerializer.dataToSerialize.gameProgress.lastSavedUtc.ToLocalTime().ToString("t"), p.loadedSerializer.dataToSerialize.gameProgress.lastSavedUtc.ToLocalTime().ToString("d")),
				humanReadableTimeSinceLastSavedLocalTime = ToReadableString(now - p.loadedSerializer.dataToSerialize.gameProgress.lastSavedUtc.ToLocalTime())
			})
				.OrderByDescending(profile => profile.lastSavedLocalTime)
				.ToList();
		currentlySelectedProfileIndex = profiles.Count > 0 ? 0 : NewProfileIndex;
	}


	private void OnGUI()
	{
		DrawGUI();
	}

	public override void OnVRGUI()
	{
		// Rebuilds the VR render plane when the UI scale setting changes, so the menu follows the
		// new size.
		if (guiSize != Settings.UIScale)
		{
			guiSize = Settings.UIScale;
			Initialize(guiRenderPlane.transform.parent);
		}

		DrawGUI();
	}

	private void DrawGUI()
	{
		// Navigation runs before currentlyDrawingControl is cleared, because its wrap-around needs
		// the count from the last drawn frame.
		GamepadNavigation();

		currentlyDrawingControl = 0;
		GUI.skin = skin;

		BlackScreenOverlay();

		var buttonRowMid = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

		var rect = new Rect(buttonRowMid.x - (windowWidth * 0.5f), 
		                    buttonRowMid.y - (windowHeight * 0.5f), 
		                    windowWidth, 
		                    windowHeight);

		// The delete dialog replaces the whole menu for this frame, and the rest of the drawing is
		// skipped.
		if (showDeleteProfileDialog && currentlySelectedProfileIndex != NewProfileIndex)
		{
			DrawDeleteProfileGUI(rect);
			return;
		}

		GUI.Box(rect, string.Empty, "ProfileBackground");

		DrawProfileWindow(rect);

		// Placed below the window, right-aligned, one button height under the bottom edge.
		var selectButtonRect = new Rect(rect.x + rect.width - SelectButtonWidth,
                                        rect.y + rect.height + SelectButtonHeight,
                                        SelectButtonWidth, SelectButtonHeight);

		var label = LocalizationManager.GetMenuString("Select");
		// Holding Return or Enter counts as a click on every frame it is held, but is ignored
		// while the delete dialog is open. The gamepad check comes last, so the Select button
		// always gets focus number 1.
		var buttonClicked = ((GUI.Button(selectButtonRect, label, "buttonAlignCenter") || 
                             Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter)) && 
                             !showDeleteProfileDialog) ||
                             ButtonGamepadPressed(selectButtonRect);

		if (buttonClicked)
		{
			if (currentlySelectedProfileIndex == NewProfileIndex)
			{
				// At the profile limit, choosing the New row creates nothing, but the select sound
				// still plays.
				if (profiles.Count < maxProfileCount)
				{
					CreateNewProfile();
					// FetchProfiles put the new, most recently saved profile at index 0, so
					// CurrentlySelectedProfile is that new profile.
					SelectProfile(CurrentlySelectedProfile);
				}
			}
			else
				SelectProfile(CurrentlySelectedProfile);

			settingsMenu.selectSound.PlayAll();
		}

		// Nothing can be deleted on the New row. GUI.enabled is restored after the Delete button.
		if (currentlySelectedProfileIndex == NewProfileIndex)
			GUI.enabled = false;

		var deleteButtonRect = selectButtonRect;
		// Delete sits left of Select, one button width plus buttonSpacing over.
		deleteButtonRect.x -= deleteButtonRect.width + buttonSpacing;
		
		label = LocalizationManager.GetMenuString("Delete");
		// Delete is the second gamepad-focusable button, so it gets focus number 2.
		buttonClicked = GUI.Button(deleteButtonRect, label, "buttonAlignCenter") || ButtonGamepadPressed(deleteButtonRect);

		if (buttonClicked && currentlySelectedProfileIndex != NewProfileIndex)
		{
			settingsMenu.selectSound.PlayAll();
			showDeleteProfileDialog = true;
		}

		GUI.enabled = true;
	}

	private void GamepadNavigation()
	{
		var device = InputManager.ActiveDevice;

		// Skipping the layout event keeps one key press from being handled twice in the same
		// frame.
		if (device == null || Event.current.type == EventType.layout)
			return;

		if (lastNavigationFrame == Time.frameCount)
			return;
		lastNavigationFrame = Time.frameCount;

		if (SettingsMenu.GamepadSelectButtonPressed)
			if (currentGamepadFocus == GamepadFocus.Profiles)
				currentGamepadFocus = GamepadFocus.Buttons;

		if (SettingsMenu.GamepadCancelButtonPressed)
		{
			if (currentGamepadFocus == GamepadFocus.Buttons)
				currentGamepadFocus = GamepadFocus.Profiles;
		}

		if (device.DPadRight.WasPressed || device.DPadLeft.WasPressed)
		{
			focusedControl++;
		}

		// Up and down move the highlighted row only while no delete dialog stage is open.
		// Otherwise they move button focus.
		bool noDeleteDialogShown = (!showDeleteProfileDialog && !showDeleteProfileDialogConfirmation);

		// The stick moves one step per push. dPadMovementInMenu blocks repeats until the stick
		// returns inside the 0.09 dead zone.
		if (device.DPadDown.WasPressed || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow) ||
                    !dPadMovementInMenu && (device.LeftStickY.Value < -0.1f || device.LeftStickX.Value < -0.1f))
		{
			dPadMovementInMenu = true;

			if (currentGamepadFocus == GamepadFocus.Profiles && noDeleteDialogShown)
			{
				currentlySelectedProfileIndex++;
				ChangedProfileSelection();
			}
			else
				focusedControl++;
		}

		if (device.DPadUp.WasPressed || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow) ||
                    !dPadMovementInMenu && (device.LeftStickY.Value > 0.1f || device.LeftStickX.Value > 0.1f))
		{
			dPadMovementInMenu = true;

			if (currentGamepadFocus == GamepadFocus.Profiles && noDeleteDialogShown)
			{
				currentlySelectedProfileIndex--;
				ChangedProfileSelection();
			}
			else
				focusedControl--;
		}

		if (Math.Abs(device.LeftStickY.Value) < 0.09f && Math.Abs(device.LeftStickX.Value) < 0.09f)
			dPadMovementInMenu = false;

		// Button focus wraps around, so past the last button it goes to 1, and below 1 it goes to
		// the last button.
		if (focusedControl > currentlyDrawingControl)
			focusedControl = 1;
		else if (focusedControl < 1)
			focusedControl = currentlyDrawingControl;

		// Row selection wraps too, so past the last profile it goes to the New row (-1), and above
		// -1 it goes to the last profile.
		if (currentlySelectedProfileIndex >= profiles.Count)
			currentlySelectedProfileIndex = NewProfileIndex;
		else if (currentlySelectedProfileIndex < NewProfileIndex)
			currentlySelectedProfileIndex = profiles.Count - 1;
	}

	/// <summary>
	/// Registers one focusable button. It returns true only when that button holds gamepad focus
	/// and the select button is pressed.
	/// </summary>
	private bool ButtonGamepadPressed(Rect rect)
	{
		currentlyDrawingControl++;
		if (focusedControl == currentlyDrawingControl)
		{
			SettingsMenu.HighlightRect(rect);
			return SettingsMenu.GamepadSelectButtonPressed;
		}
		return false;
	}

	private bool GamepadBackButtonPressed { get { return SettingsMenu.GamepadCancelButtonPressed; } }

	/// <summary>
	/// Returns the first unused name, for example when profilePrefix + "0" exists it gives
	/// profilePrefix + "1". It throws once all 1000 names are taken.
	/// </summary>
	private static string GenerateNewProfileName()
	{
		for (int i = 0; i < 1000; i++)
		{
			string trialName = GameFileSerializer.profilePrefix + i;

			if (!GameFileSerializer.ProfileFileExists(trialName))
				return trialName;
		}
		
		throw new InvalidOperationException("Unable to generate profile name, max profile count has probably been reached.");
	}

	/// <summary>
	/// The profile is saved straight away so that FetchProfiles finds it on disk and lists it.
	/// </summary>
	private void CreateNewProfile()
	{
		string profileName = GenerateNewProfileName();
		GameFileSerializer.Profile profile = GameFileSerializer.CreateNewProfile(profileName);
		GameFileSerializer.SaveGame(profile.loadedSerializer, true, false);
		FetchProfiles();
	}

	private void DrawDeleteProfileGUI(Rect rect)
	{
		// The gamepad back button leaves both dialog stages at once.
		if (GamepadBackButtonPressed)
		{
			showDeleteProfileDialog = false;
			showDeleteProfileDialogConfirmation = false;
		}

		var deleteMessage = LocalizationManager.GetMenuString("DeleteProfile");
		var deleteMessage1 = string.Format("{0}", deleteMessage);
		var deleteMessage2 = string.Format("\"{0}\"", CurrentlySelectedProfile.serializedProfile.profileName);

		// Shrink that GUI, Weird scaling issue, *don't think about it*.
		rect.height *= 0.5f;
		// Bump it back down to where it was, this needs to be here or else the GUI moves upwards after the first Confirm/Cancel occurs.
		rect.y += rect.height * 0.5f;
		// Begin Area
		GUILayout.BeginArea(rect);

		if (!showDeleteProfileDialogConfirmation)
		{
			GUILayout.Label(deleteMessage1, "DeleteProfileLabel");
			GUI.color = guiRed;
			GUILayout.Space(-10);
			GUILayout.Label(deleteMessage2, "DeleteProfileLabel");
			GUI.color = Color.white;

			// Begin Horizontal Layout.
			GUILayout.BeginHorizontal();
			var label = LocalizationManager.GetMenuString("Delete");
			var clicked = GUILayout.Button(label, "CenteredButton") || 
				EnterKeyPressedThisEvent();
			// Each dialog button is registered right after it is drawn, so focus 1 is the confirm
			// button and focus 2 is Cancel.
			clicked |= ButtonGamepadPressed(GUILayoutUtility.GetLastRect());
			if (clicked)
			{
				settingsMenu.selectSound.PlayAll();
				showDeleteProfileDialogConfirmation = true;
			}
			
			label = LocalizationManager.GetMenuString("Cancel");
			clicked = GUILayout.Button(label, "CenteredButton") || Input.GetKey(KeyCode.Escape);
			clicked |= ButtonGamepadPressed(GUILayoutUtility.GetLastRect());
			if (clicked)
			{
				settingsMenu.backSound.PlayAll();
				showDeleteProfileDialog = false;
			}
			
			GUILayout.EndHorizontal();
			// End Horizontal Layout.
		}
		else
		{
			var label = LocalizationManager.GetMenuString("AreYouSure");
			GUILayout.Label(label, "DeleteProfileLabel");
			
			label = LocalizationManager.GetMenuString("DeleteProfile");
			// Begin Horizontal Layout.
			GUILayout.BeginHorizontal();
			GUI.color = guiRed;
			var clicked = GUILayout.Button(label, "CenteredButton") || EnterKeyPressedThisEvent();
			clicked |= ButtonGamepadPressed(GUILayoutUtility.GetLastRect());
			if (clicked)
			{	
				settingsMenu.selectSound.PlayAll();
				
				// The name is read before FetchProfiles, which resets the selection to index 0.
				if (loadedProfile != null && loadedProfile.serializedProfile.profileName == CurrentlySelectedProfile.serializedProfile.profileName)
					loadedProfile = null;
				GameFileSerializer.DestroyProfile(CurrentlySelectedProfile.serializedProfile.profileName);
				FetchProfiles();
				
				showDeleteProfileDialogConfirmation = false;
				showDeleteProfileDialog = false;
			}
			
			GUI.color = Color.white;
			
			label = LocalizationManager.GetMenuString("Cancel");
			clicked = GUILayout.Button(label, "CenteredButton") || Input.GetKey(KeyCode.Escape);
			clicked |= ButtonGamepadPressed(GUILayoutUtility.GetLastRect());
			if (clicked)
			{
				settingsMenu.backSound.PlayAll();
				showDeleteProfileDialogConfirmation = false;
				showDeleteProfileDialog = false;
			}
			
			GUILayout.EndHorizontal();
			// End Horizontal Layout.
		}
		// End Area.
		GUILayout.EndArea();
	}

	private static bool EnterKeyPressedThisEvent()
	{
		return Event.current.type == EventType.KeyDown &&
			((Event.current.keyCode == KeyCode.Return && Input.GetKeyDown(KeyCode.Return)) ||
			 (Event.current.keyCode == KeyCode.KeypadEnter && Input.GetKeyDown(KeyCode.KeypadEnter)));
	}

	private void BlackScreenOverlay()
	{

		var screenRect = new Rect(0, 0, Screen.width, Screen.height);
		GUI.DrawTexture(screenRect, this.blackPixelWithAlpha, ScaleMode.StretchToFill);
	}

	private void DrawProfileWindow(Rect rect)
	{	
		// Insets the content area by profileSpacing on every side, so 400x300 with spacing 5
		// becomes 390x290.
		rect.x += profileSpacing;
		rect.y += profileSpacing;
		rect.width -= 2f * profileSpacing;
		rect.height -= 2f * profileSpacing;

		GUILayout.BeginArea(rect);


		windowScroll = SettingsMenu.ScrollWithJoystickSupport(this.windowScroll);

		GUILayout.Space(profileSpacing);

		// The loop starts at NewProfileIndex so the New Profile row is always drawn first.
		for (var i = NewProfileIndex; i < profiles.Count; ++i)
		{	// Placing (-1 -> n) where -1 is the "New Profile menu" controls into a y range.
			// Row width leaves room for the spacing and the vertical scrollbar, and row height
			// equals the icon size.
			Rect itemRect = GUILayoutUtility.GetRect(windowWidth - profileSpacing * 3 - this.skin.verticalScrollbar.fixedWidth, levelIconSize , "ProfileBox");
			// Vertical spacing between the profile boxes.
			GUILayout.Space(profileSpacing);

			if (i == NewProfileIndex)
				DrawEmptyProfile(itemRect, i);
			else
				ShowGUI(itemRect, profiles[i], i);

			if (currentlySelectedProfileIndex == i)
				SettingsMenu.HighlightRect(itemRect, true);
		}

		GUILayout.EndScrollView();

		GUILayout.EndArea();
	}

	// Returns the union of the given rects
	public static Rect Union(Rect a, Rect b)
	{
		float x0 = Mathf.Min(a.x, b.x);
		float x1 = Mathf.Max(a.x + a.width, b.x + b.width);
		float y0 = Mathf.Min(a.y, b.y);
		float y1 = Mathf.Max(a.y + a.height, b.y + b.height);
		return new Rect(x0, y0, x1 - x0, y1 - y0);
	}

	private void ShowGUI(Rect rect, Profile profile, int index)
	{
		// levelIcons needs an entry for every level a profile can be on, because the found entry's
		// texture is read without a check.
		var currentLevel = profile.serializedProfile.loadedSerializer.dataToSerialize.gameProgress.currentLevel;

		var levelIcon = levelIcons.Find(icon => icon.level == currentLevel);

		bool currentSelected = index == currentlySelectedProfileIndex;
		// Draw Level Icon.
		var levelIconRect = rect;
		levelIconRect.width = levelIconSize;
		levelIconRect.height = levelIconSize;
		levelIconRect.center = new Vector2(levelIconRect.center.x, rect.center.y);
		var prevColor = GUI.color;
		// Rows that are not selected are drawn at 60% brightness.
		if (!currentSelected)
			GUI.color = Color.white * 0.6f;
		GUI.DrawTexture(levelIconRect, levelIcon.texture);

		// Draw Level GUIText.
		var textRect = levelIconRect;
		textRect.x = levelIconRect.width + profileSpacing;
		textRect.width = rect.width - levelIconRect.width - dateRectWidth;

		GUI.Label(textRect, profile.serializedProfile.profileName, "ProfileNameLabel");

		// Draw Date & Time Last Modified GUI Label.
		var dateRect = textRect;
		dateRect.x = rect.width - dateRectWidth;
		dateRect.width = dateRectWidth;
		GUI.Label(dateRect, string.Format("{0}\n{1}ago", profile.humanReadableLastSavedLocalTime, profile.humanReadableTimeSinceLastSavedLocalTime), "ProfileTimestamp");

		GUI.color = prevColor;

		// This triggers on mouse down, and only while GUI is enabled.
		var clickedOnBox = Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition) && GUI.enabled;


		if (clickedOnBox)
		{
			ChangedProfileSelection();
			currentlySelectedProfileIndex = index;
		}

		// On a double click the profile is activated at once, and the event is consumed so later
		// controls ignore it.
		var doubleClickedOnBox = clickedOnBox && Event.current.clickCount == 2;
		if (doubleClickedOnBox)
		{
			// Activates the profile.
			SelectProfile(profile);
			
			if (doubleClickedOnBox)
				Event.current.Use();
		}
	}

	/// <summary>
	/// Draws the New Profile row. Its label switches once maxProfileCount is reached, and a double
	/// click then creates nothing.
	/// </summary>
	private void DrawEmptyProfile(Rect rect, int index)
	{
		bool currentSelected = index == currentlySelectedProfileIndex;

		// Draw Icon.
		var levelIconRect = rect;
		levelIconRect.width = levelIconSize;
		levelIconRect.height = levelIconSize;
		levelIconRect.center = new Vector2(levelIconRect.center.x, rect.center.y);
		var prevColor = GUI.color;
		if (!currentSelected)
			GUI.color = Color.white * 0.6f;
		GUI.DrawTexture(levelIconRect, this.newProfileIcon);
		
		// Draw GUIText.
		var textRect = levelIconRect;
		textRect.x = levelIconRect.width + profileSpacing;
		textRect.width = rect.width - levelIconRect.width - dateRectWidth;
		
		if (profiles.Count < maxProfileCount)
			GUI.Label(textRect, "New Profile", "ProfileNameLabel");
		else
			GUI.Label(textRect, "Max Profiles Reached", "ProfileNameLabel");

		GUI.color = prevColor;
		
		var clickedOnBox = Event.current.type == EventType.MouseDown && rect.Contains(Event.current.mousePosition) && GUI.enabled;
		
		if (clickedOnBox)
		{	// Play a menu button select sound.
			settingsMenu.selectSound.PlayAll();
			currentlySelectedProfileIndex = NewProfileIndex;
		}
		
		var doubleClickedOnBox = clickedOnBox && Event.current.clickCount == 2;
		if (doubleClickedOnBox)
		{
			if (profiles.Count < maxProfileCount)
			{
				CreateNewProfile();
				Event.current.Use();
			}
		}
	}
	
	private void ChangedProfileSelection()
	{
		settingsMenu.selectSound.PlayAll();
	}

	/// <summary>
	/// Makes the profile's progress the current game progress and applies its stored settings.
	/// </summary>
	private void SelectProfile(Profile profile)
	{
		GameProgress.currentProgress = profile.serializedProfile.loadedSerializer.dataToSerialize.gameProgress;
		profile.serializedProfile.loadedSerializer.LoadSettings();

		this.loadedProfile = profile;
		this.profileHasBeenSelected = true;
	}

	/// <summary>
	/// Focus 0 is below the valid range, so the next navigation pass wraps it to the last button.
	/// </summary>
	public void Reset()
	{
		profileHasBeenSelected = false;
		currentGamepadFocus = GamepadFocus.Profiles;

		this.focusedControl = 0;
		this.currentlySelectedProfileIndex = 0;
	}
}
