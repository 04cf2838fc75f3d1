/*
 * Saves and loads the game state as JSON, writing it both to a file under the persistent data path
 * and to a PlayerPrefs key. GetCurrentGameState gathers a GameStateSerializer from the live game
 * systems and from the current level's scene object, and SaveGame turns that into JSON and hands
 * it to SaveData. LoadGameFromDisk reads the file back, or creates and saves a fresh profile when
 * none exists, and passes the parsed serializer to its callback before it returns. Save and load
 * both replace the given profile name with "profile", so every call uses one file and one
 * PlayerPrefs key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Object = UnityEngine.Object;

public static class GameFileSerializer {
    
    #region Types

    /// <summary>
    /// Result of LoadProfile: the display name, the serializer that was read, and whether it parsed
    /// as valid.
    /// </summary>
    public class Profile {
        public string profileName;
        public GameStateSerializer loadedSerializer;
        public bool isValid;
    }

    #endregion

    /// <summary>
    /// Combined with an index by GetProfileFileName to form the PlayerPrefs keys that
    /// GetAllProfiles scans.
    /// </summary>
    public static string profilePrefix = "Profile_";

    /// <summary>
    /// Save folder, per Steam user when Steam is up. For example, a Steam ID of 123 gives
    /// persistentDataPath/123, and no Steam gives persistentDataPath/Default.
    /// </summary>
    static string saveFileDirectory {
        get {
            string rootPath = Application.persistentDataPath;
            if ( SteamIntegration.IsSteamInitialized ) {
                rootPath = Path.Combine( rootPath, SteamIntegration.steamClient.SteamId.ToString() );
            }
            else {
                rootPath = Path.Combine( rootPath, "Default");
            }
            return rootPath;
            
        }
    }

    /// <summary>
    /// Builds a path such as &lt;saveFileDirectory&gt;/profile.json. The extension is appended
    /// after Path.Combine, so the name itself must not already end in .json.
    /// </summary>
    static string GetProfileFileNamePC ( string profileName)
    {
        return Path.Combine( saveFileDirectory, profileName) + ".json";
    }

    /// <summary>
    /// True when the path contains none of the characters the platform rejects in paths.
    /// </summary>
    static bool IsValidFilePath(string path)
    {
        return path.IndexOfAny ( Path.GetInvalidPathChars() ) == -1;
    }

    /// <summary>
    /// For example, index 3 gives "Profile_3".
    /// </summary>
    static string GetProfileFileName ( int index )
    {
        return profilePrefix + Convert.ToString( index );
    }
    
    /// <summary>
    /// Snapshot of the live state. Global data is always copied, but level data is only filled for
    /// the level currently loaded; other level fields keep the serializer's defaults.
    /// </summary>
    public static GameStateSerializer GetCurrentGameState()
    {
        GameStateSerializer serializer = new GameStateSerializer();
        serializer.dataToSerialize.gameProgress = GameProgress.currentProgress;
        serializer.dataToSerialize.keybindings = KeybindingsMapper.GetSerializableKeybindings();
        serializer.dataToSerialize.joystickKeybindings = KeybindingsMapper.GetSerializableJoystickBindings();
        serializer.dataToSerialize.settings = Settings.Instance;
        serializer.dataToSerialize.inventoryItems = Inventory.GetSerializableInventory();
        serializer.dataToSerialize.achievementData = TrophiesPS4.Instance.GetSerializeableAchievementData();

        // Level01 is checked in its own if. The later chain covers levels 2, 3, 4 and the DLC
        // level, and at most one branch runs.
        GameLevel currentLevel = LevelNameConverter.CurrentLevel;
        if ( currentLevel == GameLevel.Level01 ) {
            Level01Loader level01Loader = Find.FirstInScene<Level01Loader>();
            serializer.dataToSerialize.level1State = level01Loader.GetSerializableState();
        }
        if( currentLevel == GameLevel.Level02 ) {
            Level02Event_Seesaw owlSerializer = Find.FirstInScene<Level02Event_Seesaw>();
            serializer.dataToSerialize.level2Owls = owlSerializer.GetSerializedState();
        }
        else if ( currentLevel == GameLevel.Level03 ) {
            Level03Event_Puzzle puzzleSerializer = Find.FirstInScene<Level03Event_Puzzle>();
            serializer.dataToSerialize.level3CompletedPuzzlePieces = puzzleSerializer.GetSerializableState();
        }
        else if (currentLevel == GameLevel.Level04 ) {
            Level04Saver level04Saver = Find.FirstInScene<Level04Saver>();
            serializer.dataToSerialize.level4State = level04Saver.GetSerializableState();
        }
        else if ( currentLevel == GameLevel.LevelDlc ) {
            LevelDLCSerialization level = Find.FirstInScene<LevelDLCSerialization>();
            serializer.dataToSerialize.levelDlcState = level.GetSerializableState();
        }
        serializer.dataToSerialize.hasUnlockedMuseumPajama = Pajamas.HasUnlockedMuseumPajama;
        return serializer;   
    }
    
    /// <summary>
    /// Logs the level and checkpoint, then writes the JSON. allowUpdatingLastSavedTimestamp is
    /// passed straight to SaveToJson.
    /// </summary>
    public static void SaveGame( GameStateSerializer serializer, bool allowUpdatingLastSavedTimestamp = true, bool showDialog = false )
    {
        Debug.Log(string.Format( "SAVE level={0} | checkpoint={1}", serializer.dataToSerialize.gameProgress.currentLevel, serializer.dataToSerialize.gameProgress.currentCheckpoint ));
        OnScreenLog.Add( string.Format( "SAVE level={0} | checkpoint={1}", serializer.dataToSerialize.gameProgress.currentLevel, serializer.dataToSerialize.gameProgress.currentCheckpoint ) );
        string json = serializer.SaveToJson( allowUpdatingLastSavedTimestamp );
        Debug.Log( "Save Game: Profile Name: "+serializer.dataToSerialize.gameProgress.profileName );
        SaveData( json, serializer.dataToSerialize.gameProgress.profileName, showDialog );
    }

    /// <summary>
    /// Writes the same JSON to the file and to PlayerPrefs.
    /// </summary>
    static void SaveData(string data, string profileName, bool showDialog )
    {
        // Overwrites the argument, so every save lands in profile.json and the PlayerPrefs key
        // "profile".
        profileName = "profile";
        // The directory must exist before File.WriteAllText, which throws when the folder is
        // missing. This matters for the first save of a new Steam ID.
        Directory.CreateDirectory( saveFileDirectory );
        File.WriteAllText ( GetProfileFileNamePC ( profileName ), data );
        OnScreenLog.Add( "Save Data To Profile: "+profileName );
        Debug.Log( "Save Data To Profile: "+profileName);
        // PlayerPrefs.Save flushes the stored key to disk right away instead of waiting for the
        // application to quit.
        PlayerPrefs.SetString( profileName, data );
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Works on a new snapshot from GetCurrentGameState. It clears progress, inventory, per-level
    /// flags, achievements and the museum pajama unlock, while keybindings and settings are kept.
    /// </summary>
    public static void ResetCurrentProfileProgress()
    {
        // The level1State, level2Owls and level4State fields dereferenced below come from this
        // snapshot.
        GameStateSerializer loadedGame = GetCurrentGameState();

        GameProgress gameProgress = loadedGame.dataToSerialize.gameProgress;
        gameProgress.completedMainLevels.Clear();
        gameProgress.lastCompletedMainLevel = GameLevel.Level00;
        gameProgress.currentLevel = GameLevel.Level00;
        gameProgress.reachedCheckpoints.Clear();
        gameProgress.currentCheckpoint = CheckpointIdentifier.None;

        loadedGame.dataToSerialize.inventoryItems.Clear();

        loadedGame.dataToSerialize.level1State.hasCompletedMotherBedroomEvent = false;
        loadedGame.dataToSerialize.level1State.hasSpawnedHarald = false;

        loadedGame.dataToSerialize.level2Owls.mazeOwl.state = Level02Event_Seesaw.OwlState.NotPickedUp;
        loadedGame.dataToSerialize.level2Owls.playgroundCarouselOwl.state = Level02Event_Seesaw.OwlState.NotPickedUp;
        loadedGame.dataToSerialize.level2Owls.sandBoxOwl.state = Level02Event_Seesaw.OwlState.NotPickedUp;
        loadedGame.dataToSerialize.level2Owls.shedOwl.state = Level02Event_Seesaw.OwlState.NotPickedUp;
        loadedGame.dataToSerialize.level2Owls.treeChestOwl.state = Level02Event_Seesaw.OwlState.NotPickedUp;
        loadedGame.dataToSerialize.level2Owls.tunnelCarouselOwl.state = Level02Event_Seesaw.OwlState.NotPickedUp;

        loadedGame.dataToSerialize.level3CompletedPuzzlePieces = new InventoryItem[0];
        loadedGame.dataToSerialize.level4State.hasOpenedMoonKeyDoor = false;
        loadedGame.dataToSerialize.level4State.hasOpenedStarKeyDoor = false;

        loadedGame.dataToSerialize.levelDlcState = new LevelDLCSerialization.LevelState();
        loadedGame.dataToSerialize.achievementData.Clear();
        loadedGame.dataToSerialize.hasUnlockedMuseumPajama = false;
    }
    
    /// <summary>
    /// Shows the saving indicator only when its instance exists, then captures and saves the full
    /// current state.
    /// </summary>
    public static void SaveCurrentGame()
    {
        OnScreenLog.Add( "Start Saving" );

        // Guards against scenes that have no indicator renderer.
        if( SavingIndicatorRenderer.Instance != null )
        {
            SavingIndicatorRenderer.OnGameSaving();
        }

        GameStateSerializer serializer = GetCurrentGameState();
        SaveGame( serializer );
    }

   
    //this will update the current save file to keep it up to date for settings and keyBindings,
    //without updating the level they are in, so when they hit continue they will go back to their last saved level
    public static void SaveCurrentGameExcludingProgress()
    {
        // Loads the stored save, refreshes only keybindings, settings and the pajama flag, then
        // passes it to SaveExcludingProgress. That method reloads from disk and applies the same
        // fields again before saving.
        OnScreenLog.Add( "Save Current Game Excluding Progress" );
        LoadGameFromDisk( GameProgress.currentProgress.profileName, loadedGame =>
        {
            if ( loadedGame == null ) {
                OnScreenLog.Add( "SaveCurrentGameExcludingProgress failed. loadedGame is null" );
                Debug.LogError( "SaveCurrentGameExcludingProgress failed. loadedGame is null" );
                return;
            }
            OnScreenLog.Add( "Load From Disk Complete" );
            loadedGame.dataToSerialize.keybindings = KeybindingsMapper.GetSerializableKeybindings();
            loadedGame.dataToSerialize.joystickKeybindings = KeybindingsMapper.GetSerializableJoystickBindings();
            loadedGame.dataToSerialize.settings = Settings.Instance;
            loadedGame.dataToSerialize.hasUnlockedMuseumPajama = Pajamas.HasUnlockedMuseumPajama;
            SaveExcludingProgress ( loadedGame );
        } );
    }

    /// <summary>
    /// Keeps the saved level and checkpoint from the file while writing current settings. The
    /// profile name is read from the serializer passed in, but the load ignores it.
    /// </summary>
    public static void SaveExcludingProgress( GameStateSerializer serializer )
    {
        string profileName = serializer.dataToSerialize.gameProgress.profileName;
        OnScreenLog.Add( "Save Excluding Progress: "+profileName );
        LoadGameFromDisk( profileName, loadedGame =>
        {
            if ( loadedGame == null ) {
                OnScreenLog.Add( "SaveExcludingProgress failed. loadedGame is null" );
                Debug.LogError( "SaveExcludingProgress failed. loadedGame is null" );
                return;
            }
            loadedGame.dataToSerialize.keybindings = KeybindingsMapper.GetSerializableKeybindings();
            loadedGame.dataToSerialize.joystickKeybindings = KeybindingsMapper.GetSerializableJoystickBindings();
            loadedGame.dataToSerialize.settings = Settings.Instance;
            loadedGame.dataToSerialize.hasUnlockedMuseumPajama = Pajamas.HasUnlockedMuseumPajama;
            OnScreenLog.Add( "Loaded Game From Disk Again" );
            // Passes false for allowUpdatingLastSavedTimestamp, so this refresh is saved with that
            // option off.
            SaveGame ( loadedGame, false); 
        } );      
    }
    
    /// <summary>
    /// Reloads the saved file and starts it through the serializer's LoadGame.
    /// </summary>
    public static void ReloadCurrentGame()
    {
        LoadGameFromDisk( GameProgress.currentProgress.profileName, loadedGame =>
        {
            loadedGame.LoadGame( true, true ); 
        } );     
    }
    
    /// <summary>
    /// Runs synchronously: the callback is invoked before this method returns. An invalid file
    /// makes LoadFromJson throw, and that exception passes through to the caller without the
    /// callback running.
    /// </summary>
    public static void LoadGameFromDisk( string profileName, Action<GameStateSerializer> completionCallback, bool showDialog = false  )
    {
        // Ignores the argument, matching SaveData, so load and save always use the same file and
        // key.
        profileName = "profile";
        string filePath = GetProfileFileNamePC( profileName );
        string dataToLoad = string.Empty;
        // A found file is also copied into PlayerPrefs, so the key mirrors the file after every
        // load.
        if ( File.Exists ( filePath ) ) {
            // Save file exists, store it in the profile and load the file   
            string data = File.ReadAllText( filePath );
            PlayerPrefs.SetString( profileName, data );
            PlayerPrefs.Save();
            dataToLoad = data;
        }
        else {
            //There is no save file so create new one and save in the default profile
            Profile newProfile = CreateNewProfile ( profileName );
            newProfile.loadedSerializer.SaveToJson( true );
            SaveGame ( newProfile.loadedSerializer );
            dataToLoad = PlayerPrefs.GetString( profileName );
        }
        completionCallback.Invoke( LoadFromJson ( profileName, dataToLoad));
    }

    /// <summary>
    /// Parses the JSON into a new serializer and throws, naming the profile, when the result is not
    /// valid.
    /// </summary>
    static GameStateSerializer LoadFromJson( string profileName, string json  )
    {
        GameStateSerializer serializer = new GameStateSerializer();
        serializer.LoadFromJson ( json );

        if ( serializer.IsValid == false ) {
            throw new Exception(String.Format("Unable to load profile '{0}'.", profileName));
        }

        return serializer;
    }

    /// <summary>
    /// The PlayerPrefs key removed is the given name, while the file removed is always
    /// profile.json.
    /// </summary>
    public static bool DestroyProfile( string profileName )
    { 
        // Clears the PlayerPrefs key and the JSON file on disk. Returns false if the file cannot be deleted.
        if( PlayerPrefs.HasKey(profileName) )
        {
            PlayerPrefs.DeleteKey ( profileName );
            PlayerPrefs.Save();
        }
        // Save and load always use profile.json, so that file is removed.
        string filePath = GetProfileFileNamePC( "profile" );
        try {
            if ( File.Exists( filePath ) ) {
                File.Delete( filePath );
            }
        }
        catch ( Exception e ) {
            Debug.LogError( e.Message );
            return false;
        }
        return true;
    }

    /// <summary>
    /// Wraps LoadGameFromDisk so that failures become a Profile with isValid false instead of an
    /// exception.
    /// </summary>
    public static Profile LoadProfile(string profileName)
    {
        GameStateSerializer serializer = new GameStateSerializer();
        bool loadSuccessful = false;
        // If loading throws, serializer stays the empty one created above and loadSuccessful stays
        // false.
        try {
            LoadGameFromDisk( profileName, loadedGame => {
                serializer = loadedGame;
                loadSuccessful = serializer.IsValid;
            } );            
        }
        catch ( Exception e ) {
            Debug.LogError (e.Message);           
        }
        // The name is stripped of folder and extension. For example, "dir/Profile_2.json" gives
        // "Profile_2".
        return new Profile () { profileName = Path.GetFileNameWithoutExtension(profileName), loadedSerializer = serializer, isValid = loadSuccessful };
    }

    /// <summary>
    /// Probes the keys Profile_0 through Profile_999 and returns a valid Profile for each key that
    /// exists. Each of those profiles is loaded through LoadGameFromDisk, so it reads profile.json.
    /// </summary>
    public static List<Profile> GetAllProfiles()
    {
        List<Profile> profiles = new List<Profile>();

        for ( int i = 0; i < 1000; i++ )
        {          
            if( PlayerPrefs.HasKey( GetProfileFileName( i ) ) )
            {
                Profile profile = LoadProfile ( GetProfileFileName ( i ) );
                if ( profile.isValid ) {
                    profiles.Add ( profile );
                }
            }            
        }
        return profiles;
    }

    /// <summary>
    /// Checks only PlayerPrefs, not the file on disk.
    /// </summary>
    public static bool ProfileFileExists( string profileName )
    {
        if ( PlayerPrefs.HasKey( profileName ) )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds an in-memory profile with default progress, bindings and settings, and empty
    /// inventory and achievements. Nothing is written here; LoadGameFromDisk saves the result.
    /// </summary>
    public static Profile CreateNewProfile( string profileName ) {
        OnScreenLog.Add( "Creating new Profile: "+profileName );
        Debug.Log("CREATING NEW PROFILE: "+profileName);
        GameFileSerializer.Profile profile = new GameFileSerializer.Profile();
        profile.profileName = profileName;
        profile.isValid = true;
        profile.loadedSerializer = new GameStateSerializer();
        profile.loadedSerializer.dataToSerialize.gameProgress = new GameProgress ( profileName );

        // Called before the default keybindings and joystick bindings are read from
        // KeybindingsMapper below.
        KeybindingsMapper.LoadDefaultConfig();

        profile.loadedSerializer.dataToSerialize.keybindings = KeybindingsMapper.GetSerializableDefaultKeybindings();
        profile.loadedSerializer.dataToSerialize.settings = new Settings();
        profile.loadedSerializer.dataToSerialize.joystickKeybindings = KeybindingsMapper.GetSerializableDefaultJoystickBindings ();
        profile.loadedSerializer.dataToSerialize.inventoryItems = new List<InventoryItem>();
        profile.loadedSerializer.dataToSerialize.achievementData = new List<string>();
        OnScreenLog.Add ( "Created Profile: "+profile);
        return profile;
    }
}
