using System;
using System.Collections.Generic;
using System.Reflection;
using InControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

// All variables that needs to be saved gets collected into this class
// Note that in the end it will be converted to json which will use it's naming convention for fields
// So keep a consistent naming by always naming it with camelCase 
// and keep a natural naming convention for variables.
// Only public and serializable variables are stored this way
public class GameStateSerializer
{
	const Formatting JsonFormatting = Newtonsoft.Json.Formatting.Indented;

	private static readonly string ModificationWarning =
	String.Format(
		"/* Modifying this file might result in a corrupt settings/save file!{0}" +
		"If you modify this file and it isn't showing up in-game, you can check the game log for errors" +
		" (for Windows this can be found in the game's Data folder/output_log.txt, for Mac it's located at ~/Library/Logs/Unity/Player.log, and for Linux it's located at ~/.config/unity3d/Obvaria Studio/Among The Sleep/Player.log)" +
		" */{0}" +
		"/* version:2 */{0}"
	, Environment.NewLine
	);

	readonly JsonSerializerSettings settings;

	public Data dataToSerialize = new Data();

	public static bool IsCurrentlyLoading { get; private set; }

	public static GameStateSerializer CurrentlyLoadingSerializer { get; private set; }

	public GameStateSerializer()
	{
		settings = new JsonSerializerSettings();
		var resolver = new ContractResolver();

		// Needed for inventory item which has get only properties. 
		// there is an alternative here http://stackoverflow.com/questions/11790469/json-deserialize-get-only-property-returns-null
		// but I'll stick with the most simple version. refactor if it causes problems
		resolver.DefaultMembersSearchFlags |= BindingFlags.NonPublic;

		settings.ContractResolver = resolver;
		// Auto writes a $type entry only where the runtime type differs from the declared one,
		// such as subclasses stored in the inventory list.
		settings.TypeNameHandling = TypeNameHandling.Auto;
		// Values equal to their defaults are still written, so every field appears in the file.
		settings.DefaultValueHandling = DefaultValueHandling.Include;
		// Enums are written by name, so reordering enum members keeps old saves readable but
		// renaming a member does not.
		settings.Converters.Add(new StringEnumConverter());
	}
	
	// checks if we have enough data to be a valid serialized game state
	public bool IsValid
	{
		// Inventory, achievements and level states are not checked. A save missing them still
		// counts as valid.
		get
		{
			return dataToSerialize != null 
				&& dataToSerialize.gameProgress != null 
				&& dataToSerialize.keybindings != null
				&& dataToSerialize.settings != null
				;
		}
	}

	private string ConvertObjectToJson(object obj)
	{
		return JsonConvert.SerializeObject(obj, JsonFormatting, settings);
	}

	private T ConvertJsonToObject<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, settings);
	}

	public string SaveToJson(bool allowUpdatingLastSavedTimestamp = true)
	{
		if (dataToSerialize.gameProgress != null)
		{
			if (allowUpdatingLastSavedTimestamp)
			{
				// The timestamp is set before serializing so that it is included in the written
				// JSON.
				dataToSerialize.gameProgress.lastSavedUtc = DateTime.UtcNow;
			}
		}
		return ModificationWarning + ConvertObjectToJson(dataToSerialize);
	}

	public void LoadFromJson(string json)
	{
		// This replaces the whole Data object. Check IsValid before using the result.
		dataToSerialize = ConvertJsonToObject<Data>(json);
	}
	
	// Everything relevant for save and restore a game
	public class Data
	{
		public GameProgress gameProgress;
		public Dictionary<KeybindingsMapper.Action, KeyCode> keybindings; 
		public Dictionary<KeybindingsMapper.Action, InputControlType> joystickKeybindings;
		public Settings settings;

		public List<InventoryItem> inventoryItems;
		public List<string> achievementData;

		public bool hasUnlockedMuseumPajama = false;

		public Data() {}

// Level specific data
		/* Level 0
		 * Level 1
		 */
		public Level01Loader.LevelState level1State = new Level01Loader.LevelState();

		/* Level 2
		*/
		public Level02Event_Seesaw.Owls level2Owls = new Level02Event_Seesaw.Owls();

		/* Level 4
		 * Level 5
		*/
		public Level04Saver.LevelState level4State = new Level04Saver.LevelState();

		/* Level 3 */
		public InventoryItem[] level3CompletedPuzzlePieces = new InventoryItem[0];

		public LevelDLCSerialization.LevelState levelDlcState = new LevelDLCSerialization.LevelState(); 
	}

	/// <summary>
	/// With loadlevel set, gameProgress must not be null. SetStateLoading runs first so the new
	/// level's loaders see IsCurrentlyLoading.
	/// </summary>
	public void LoadGame( bool loadlevel = true, bool setLoadingState = true )
	{
		if ( setLoadingState ) SetStateLoading();

		if ( loadlevel )  dataToSerialize.gameProgress.LoadLevel();

		if ( setLoadingState ) SetStateLoadingFinished();
	}

	public void SetStateLoading()
	{
		IsCurrentlyLoading = true;
		CurrentlyLoadingSerializer = this;

		LoadSettings();

		// From here on the getter returns the loaded progress instead of creating a default one.
		GameProgress.currentProgress = dataToSerialize.gameProgress;
		Pajamas.HasUnlockedMuseumPajama = dataToSerialize.hasUnlockedMuseumPajama;
	}

	public void SetStateLoadingFinished()
	{   // delay this restore
		// The loading flag stays true until after the inventory is restored, so level loaders read
		// it as true throughout their setup.
		DelayedExecution.AddDelayedCallback( 0.01f, () => // delayed to let the "spawn" function run first if it exist, so we don't have two systems setting position and rotation, as this gets saved now.
		{
			Inventory.RestoreSerializedInventory( dataToSerialize.inventoryItems );
			PersistentSingleton<TrophiesPS4>.Instance.LoadAchievementData( dataToSerialize.achievementData );
			CurrentlyLoadingSerializer = null;
			IsCurrentlyLoading = false;
		}, true, DelayedExecution.Mode.Normal );
	}

	public void LoadSettings()
	{
		KeybindingsMapper.RestoreSerializedKeybindings( dataToSerialize.keybindings );
		KeybindingsMapper.RestoreSerializedJoystickBindings( dataToSerialize.joystickKeybindings );
		Settings.Instance = dataToSerialize.settings;
		PersistentSingleton<TrophiesPS4>.Instance.LoadAchievementData( dataToSerialize.achievementData );
		LoadMuseumPajamaSetting();
	}

	public void LoadMuseumPajamaSetting()
	{
		Pajamas.HasUnlockedMuseumPajama = dataToSerialize.hasUnlockedMuseumPajama;
		if (Debug.isDebugBuild)
			Debug.Log( "Game State Serializer Loading Settings. Pajama unlocked: " + Pajamas.HasUnlockedMuseumPajama );
	}
}
