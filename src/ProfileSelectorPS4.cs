/*
 * A PS4 save menu built with immediate-mode GUI. Each OnGUI pass first moves gamepad focus, then
 * draws three stacked buttons; each button fires on a mouse click or, when its draw-order number
 * equals focusedControl, on the gamepad select button. "Load Game" loads the "Default" save
 * through a callback that sets state and SelectedProfile, while "New Save" creates a "Default"
 * profile and sets SelectedProfile directly.
 */
using System;
using UnityEngine;

using InControl;

using SampleClassLibrary;

public class ProfileSelectorPS4 : MonoBehaviour 
{
	enum State
	{
		None,
		InProgress,
		Success,
		Failure
	}

	public GameStateSerializer SelectedProfile { get; private set; }

	/// <summary>
	/// SelectProfile sets InProgress; the load callback then sets Failure when given a null
	/// serializer and Success otherwise.
	/// </summary>
	private State state = State.None;

	private bool acceptInput = false;
	/// <summary>
	/// One-based draw-order number of the focused button; 0 until navigation first wraps it into
	/// range.
	/// </summary>
	private int focusedControl = 0;

	private bool dPadMovementInMenu = false;

	/// <summary>
	/// Counts selectable buttons drawn in the current pass, so after a full pass it is 3 and
	/// GamepadNavigation uses it as the wrap bound.
	/// </summary>
	private int currentlyDrawingControl = 1;

	void Start()
	{
		LocalizationManager.SetMenu("Menu");
	}

	void OnEnable()
	{
		this.acceptInput = false;
		// Gamepad activation stays off until this callback runs 0.1 seconds after enabling; mouse
		// clicks are unaffected.
		DelayedExecution.AddDelayedCallback(0.1f, () => 
		                                    {
			acceptInput = true;
		});
	}

	private void MakeNewProfile()
	{
		string profileName = "Default";
		GameFileSerializer.Profile profile = GameFileSerializer.CreateNewProfile(profileName);
		GameFileSerializer.SaveCurrentGame();

		SelectedProfile = profile.loadedSerializer;
	}

	private void SelectProfile()
	{
		state = State.InProgress;

		// Cleared first so SelectedProfile stays null until the load succeeds, and remains null on
		// failure.
		this.SelectedProfile = null;

		try
		{
			Debug.Log("1");
			GameFileSerializer.LoadGameFromDisk("Default", serializer =>
			                                    {
				if (serializer == null)
					state = State.Failure;
				else
				{
					Debug.Log(string.Format("LOAD level={0} | checkpoint={1}", serializer.dataToSerialize.gameProgress.currentLevel, serializer.dataToSerialize.gameProgress.currentCheckpoint));
					state = State.Success;
					this.SelectedProfile = serializer;
					GameProgress.currentProgress = this.SelectedProfile.dataToSerialize.gameProgress;
				}
			}, true);
		}
		catch(Exception e)
		{
			Debug.Log(String.Format("frosk\n"+e));
		}
	}

	void OnGUI()
	{
		InputHandler.RefreshGamepads();
		GamepadNavigation();

		// Reset before drawing so the buttons number themselves 1, 2, 3 in the order they are
		// drawn.
		currentlyDrawingControl = 0;

		var buttonRect = new Rect(Screen.width * 0.5f, Screen.height * 0.5f, 200, 200);
		buttonRect.x -= buttonRect.width * 0.5f;
		buttonRect.y -= buttonRect.height * 0.5f;

		GUI.skin = Find.FirstInScene<MainMenu>().skin;

		var style = GUI.skin.GetStyle("buttonAlignLeft");

		if (MenuButton(buttonRect, "Load Game", style, false))
			SelectProfile();


		buttonRect.y += 30;
		if (MenuButton(buttonRect, "New Save", style, false))
			MakeNewProfile();

		buttonRect.y += 30;
		if (MenuButton(buttonRect, "Delete Save", style, false))
		{
		}
	}

	private bool CheckForGamepadButtonActivation(Rect rect, bool selectableButton = true)
	{
		// With selectableButton false the counter is not advanced, so the check uses the previous
		// button's number.
		if (selectableButton)
			currentlyDrawingControl++;

		if (!acceptInput || currentlyDrawingControl != focusedControl)
			return false;

		SettingsMenu.HighlightRect(rect);

		if (SettingsMenu.GamepadSelectButtonPressed && GUI.enabled)
		{
			return true;
		}
		return false;
	}

	private bool MenuButton(Rect rect, string labelID, GUIStyle style, bool localizeLabel = true)
	{
		var content = new GUIContent(localizeLabel ? LocalizationManager.GetMenuString(labelID) : labelID);

		var labelRect = rect;
		// The rect is shrunk to the label's measured size, so the click area and highlight fit the
		// text rather than the 200x200 box.
		var size = style.CalcSize(content);
		labelRect.width = size.x;
		labelRect.height = size.y;

		var pressed = GUI.Button(labelRect, content, style);
		return pressed || CheckForGamepadButtonActivation(labelRect);
	}

	private void GamepadNavigation()
	{
		// Navigation runs only on the Layout event, so each press moves focus once rather than
		// once per GUI event.
		if (Event.current.type != EventType.layout)
			return;

		var device = InputManager.ActiveDevice;

		// The stick moves focus one step and then latches dPadMovementInMenu until both axes
		// return within 0.09 of centre.
		if (device.DPadDown.WasPressed || (!dPadMovementInMenu && device.LeftStickY.Value < -0.1f))
		{
			dPadMovementInMenu = true;
			focusedControl++;
		}

		if (device.DPadUp.WasPressed || (!dPadMovementInMenu && device.LeftStickY.Value > 0.1f))
		{
			dPadMovementInMenu = true;
			focusedControl--;
		}

		if (Math.Abs(device.LeftStickY.Value) < 0.09f && Math.Abs(device.LeftStickX.Value) < 0.09f)
			dPadMovementInMenu = false;
		
		// Wraps focus using the previous pass's count: with three buttons, 4 becomes 1 and 0
		// becomes 3.
		if (focusedControl > currentlyDrawingControl)
			focusedControl = 1;
		else if (focusedControl < 1)
			focusedControl = currentlyDrawingControl;
	}

	private void Update()
	{

	}

	private static string GenerateNewProfileName()
	{
		// Tries Save_0 to Save_999 and returns the first name with no file; throws if all 1000
		// exist.
		for (int i = 0; i < 1000; i++)
		{
			string trialName = "Save_" + i;
			
			if (!GameFileSerializer.ProfileFileExists(trialName))
				return trialName;
		}
		
		throw new InvalidOperationException("Unable to generate profile name, max profile count has probably been reached.");
	}

	private void CreateNewProfile()
	{
		string profileName = GenerateNewProfileName();
		GameFileSerializer.Profile profile = GameFileSerializer.CreateNewProfile(profileName);
		GameFileSerializer.SaveGame(profile.loadedSerializer, true, false);
		SelectProfile();
	}

	private void ActivateProfile(GameStateSerializer serializer)
	{
		GameProgress.currentProgress = serializer.dataToSerialize.gameProgress;
		serializer.LoadSettings();


	}

	public void Reset()
	{
		SelectedProfile = null;
	}
}
