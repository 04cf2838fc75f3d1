/*
 * Prepares the hub scene for the level the player is returning from. Start resets the window
 * material, hides every entry's post-level objects, raises ScenePreloaded, chooses an entry from
 * LevelNameConverter or GameProgress, updates and saves progress, activates that entry, and then
 * raises SceneLoaded. Activating an entry sets the localization level and hint, adds the item
 * carried over from the finished level, and shows that entry's post-level objects. Entries two to
 * four also unlock their door and show the pipe objects of every earlier entry. The chosen entry
 * is kept in a field that CurrentKeyObjectInventoryItem and ActivateCurrentPipeObject read after
 * Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the spawning of the Hub level, as well as any dependencies regarding activation of doors/etc.
/// </summary>
public class LevelHub_Load : LevelLoader
{
    // [Object informations :)]
    [SerializeField]
    private Material hubWindowMaterial = null;

    // [Utilities]

    private GameLevel currentLevel;

    // [Fields] - Entries [Level n]

    [SerializeField]
    private FirstEntrySetup firstEntrySetup = new FirstEntrySetup();

    /// <summary>
    /// Entries two to four each add a mainDoor reference, and ErrorCheck logs an editor error when
    /// one is unassigned.
    /// </summary>
    [SerializeField]
    private SecondEntrySetup secondEntrySetup = new SecondEntrySetup();

    [SerializeField]
    private ThirdEntrySetup thirdEntrySetup = new ThirdEntrySetup();

    [SerializeField]
    private FourthEntrySetup fourthEntrySetup = new FourthEntrySetup();

    // [Properties]

    public override GameLevel CurrentLevel
    {
        get
        {
            // This is fixed to the hub and differs from the currentLevel field, which holds the
            // chosen entry; ScenePreloaded and SceneLoaded receive this value.
            return GameLevel.LevelHub;
        }
    }

    /// <summary>
    /// Gets the current key object of the currently activated level start point.
    /// </summary>
    public InventoryItem CurrentKeyObjectInventoryItem
    {
        get
        {
            // Reads the entry stored by Start; any value other than Level01 to Level04 falls back
            // to the first entry's item.
            switch (currentLevel)
            {
                case GameLevel.Level01:
                    return firstEntrySetup.inventoryItemFromPreviousLevel;
                case GameLevel.Level02:
                    return secondEntrySetup.inventoryItemFromPreviousLevel;
                case GameLevel.Level03:
                    return thirdEntrySetup.inventoryItemFromPreviousLevel;
                case GameLevel.Level04:
                    return fourthEntrySetup.inventoryItemFromPreviousLevel;
                default:
                    return firstEntrySetup.inventoryItemFromPreviousLevel;
            }
        }
    }

    /// <summary>
    /// Groups the scene objects for one hub entry, and is serializable so each entry field can be
    /// filled in the inspector.
    /// </summary>
    [System.Serializable]
    class EntrySetup
    {
        /// <summary>
        /// These are shown only for the active entry; Start hides all of them first and
        /// ActivateEntry turns them back on.
        /// </summary>
        public GameObject[] postLevelObjects;
        public InventoryItem inventoryItemFromPreviousLevel;
        /// <summary>
        /// This is not among the objects DeactivatePostLevelObjects hides, so a pipe stays shown
        /// once it has been turned on.
        /// </summary>
        public GameObject pipeObject;

        /// <summary>
        /// levelPart names the hub part for localization, for example "LevelHubPart02"; null
        /// elements of postLevelObjects are skipped.
        /// </summary>
        public virtual void ActivateEntry(string levelPart)
        {
            LocalizationManager.SetLevel(levelPart);
            LocalizationManager.SetHint("Hint");
            // This is the same item that CurrentKeyObjectInventoryItem reports while this entry is
            // active.
            Inventory.AddItem(inventoryItemFromPreviousLevel);

            foreach (var obj in postLevelObjects)
            {
                if (obj != null)
                    obj.SetActive(true);
            }
        }

        public void ActivatePipeObject()
        {
            if (pipeObject != null)
                pipeObject.SetActive(true);
        }

        public void DeactivatePostLevelObjects()
        {
            foreach (var obj in postLevelObjects)
            {
                if (obj != null)
                    obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Activates the first level hub start position.
    /// </summary>
    [System.Serializable]
    class FirstEntrySetup : EntrySetup
    {
    }

    /// <summary>
    /// Activates the second level hub start position.
    /// </summary>
    [System.Serializable]
    class SecondEntrySetup : EntrySetup
    {
        public DoorBehaviour mainDoor;

        /// <summary>
        /// Calls the base first so the item is added and the objects are shown before the door is
        /// changed.
        /// </summary>
        public override void ActivateEntry(string levelPart)
        {
            base.ActivateEntry(levelPart);

            mainDoor.IsLocked = false;
            mainDoor.Openable = true;
            // Making the body non-kinematic hands the door to physics, and the rotation 270, 40, 0
            // places it in a fixed local pose.
            mainDoor.GetComponent<Rigidbody>().isKinematic = false;
            mainDoor.transform.localRotation = Quaternion.Euler(270, 40, 0);
        }
    }

    /// <summary>
    /// Activates the third level hub start position.
    /// </summary>
    [System.Serializable]
    class ThirdEntrySetup : EntrySetup
    {
        public DoorBehaviour mainDoor;

        /// <summary>
        /// Uses the same door setup as the second entry.
        /// </summary>
        public override void ActivateEntry(string levelPart)
        {
            base.ActivateEntry(levelPart);

            mainDoor.IsLocked = false;
            mainDoor.Openable = true;
            mainDoor.GetComponent<Rigidbody>().isKinematic = false;
            mainDoor.transform.localRotation = Quaternion.Euler(270, 40, 0);
        }
    }

    /// <summary>
    /// Activates the fourth level hub start position.
    /// </summary>
    [System.Serializable]
    class FourthEntrySetup : EntrySetup
    {
        public DoorBehaviour mainDoor;
        /// <summary>
        /// These objects are hidden when the fourth entry activates; null elements are skipped.
        /// </summary>
        public List<GameObject> objectsToDisable = new List<GameObject>();

        /// <summary>
        /// Uses the same door setup as the earlier entries, then hides the Teddy and the listed
        /// objects.
        /// </summary>
        public override void ActivateEntry(string levelPart)
        {
            base.ActivateEntry(levelPart);

            mainDoor.IsLocked = false;
            mainDoor.Openable = true;
            mainDoor.GetComponent<Rigidbody>().isKinematic = false;
            mainDoor.transform.localRotation = Quaternion.Euler(270, 40, 0);

            // These steps match DisableTeddyFromKid: the Teddy mesh is hidden and its light can no
            // longer be used.
            GameObject child = GameObjectUtils.FindChild(AssetManager.Player, "TeddyMesh");
            child.GetComponent<Renderer>().enabled = false;
            AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = false;

            for (int i = 0; i < objectsToDisable.Count; i++)
            {
                if (objectsToDisable[i] != null)
                    objectsToDisable[i].SetActive(false);
            }
        }
    }

    /*-----------FUNCTIONS--BELOW--------------------------------------------------------*/

    /// <summary>
    /// Hides the player's Teddy and prevents its light from being used.
    /// </summary>
    public void DisableTeddyFromKid()
    {
        GameObject child = GameObjectUtils.FindChild(AssetManager.Player, "TeddyMesh");
        child.GetComponent<Renderer>().enabled = false;
        AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = false;
    }

    /// <summary>
    /// The Conditional attribute keeps calls to this method only in builds that define
    /// UNITY_EDITOR; each null postLevelObjects element is logged with its index.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void ErrorCheckEntrySetup(EntrySetup setup, string name)
    {
        if (setup.pipeObject == null)
        {
            Debug.LogError(string.Format("[LevelHub_Load] Entry Setup '{0}' missing reference.", name), gameObject);
        }

        for (int i = 0; i < setup.postLevelObjects.Length; i++)
        {
            var obj = setup.postLevelObjects[i];

            if (obj == null)
            {
                Debug.LogError(string.Format("[LevelHub_Load] Entry Setup '{0}'.PostLevelObjects[{1}] missing reference.", name, i), gameObject);
            }
        }
    }

    /// <summary>
    /// After the manual door and list checks, ReferenceVerifier checks the fields shown in the
    /// inspector.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void ErrorCheck()
    {
        if (secondEntrySetup.mainDoor == null)
        {
            Debug.LogError("[LevelHub_Load] Second Entry Setup.MainDoor missing reference.", gameObject);
        }
        
        if (thirdEntrySetup.mainDoor == null)
        {
            Debug.LogError("[LevelHub_Load] Third Entry Setup.MainDoor missing reference.", gameObject);
        }

        if (fourthEntrySetup.mainDoor == null)
        {
            Debug.LogError("[LevelHub_Load] Fourth Entry Setup.MainDoor missing reference.", gameObject);
        }

        for (int i = 0; i < fourthEntrySetup.objectsToDisable.Count; i++)
        {
            GameObject obj = fourthEntrySetup.objectsToDisable[i];

            if (obj == null)
            {
                Debug.LogError(string.Format("[LevelHub_Load] Fourth Entry Setup.ObjectsToDisable[{0}] missing reference.", i), gameObject);
            }
        }

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }

    /// <summary>
    /// Function called on scene start (First Update frame).
    /// </summary>
    private void Start()
    {
        OnEnable();

        ResetHubWindowMaterial();
        // Every entry is hidden before one is activated, so only the chosen entry's post-level
        // objects end up visible.
        DeactivateAllPostLevelObjects();

        if(ScenePreloaded != null)
        {
            ScenePreloaded(CurrentLevel);
        }

        // This local shadows the field: the later Level06Pre check reads this local, while
        // this.currentLevel holds the hub entry.
        var currentLevel = LevelNameConverter.CurrentLevel;

        if (currentLevel == GameLevel.Level06Pre)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Loaded Level06_pre, overriding hub selection...");

            // Level06Pre uses the hub laid out as the fourth entry.
            this.currentLevel = GameLevel.Level04;
        }
        else
        {
            // Get level entry part
            this.currentLevel = GameProgress.currentProgress.HubPartToLoad;
        }

        // Save current game progress above all else.
        if (currentLevel == GameLevel.Level06Pre)
        {
            // While a save is loading, the progress values are left untouched instead of being set
            // to Level06Pre.
            if (!GameStateSerializer.IsCurrentlyLoading)
            {
                GameProgress.currentProgress.currentLevel = GameLevel.Level06Pre;
                GameProgress.currentProgress.currentCheckpoint = CheckpointIdentifier.None;
            }
        }
        else
        {
            // For every other scene, progress records the hub with no checkpoint, even while a
            // save is loading.
            GameProgress.currentProgress.currentLevel = GameLevel.LevelHub;
            GameProgress.currentProgress.currentCheckpoint = CheckpointIdentifier.None;
        }

        // Always save the game no matter what.
        GameFileSerializer.SaveCurrentGame();

        // Progress is saved before the entry is activated. For example, Level03 activates the
        // third entry with "LevelHubPart03" and shows the pipes of the second and first entries.
        ActivateLevel(this.currentLevel);

        if (SceneLoaded != null)
        {
            SceneLoaded(CurrentLevel);
        }
    }

    /// <summary>
    /// Activates the desired level in the hub.
    /// </summary>
    private void ActivateLevel(GameLevel level)
    {
        // Each entry also shows the pipe objects of all lower entries; an unknown level logs an
        // error and falls back to the first entry.
        switch (level)
        {
            case GameLevel.Level01:
                firstEntrySetup.ActivateEntry("LevelHubPart01");
                break;
            case GameLevel.Level02:
                secondEntrySetup.ActivateEntry("LevelHubPart02");
                firstEntrySetup.ActivatePipeObject();
                break;
            case GameLevel.Level03:
                thirdEntrySetup.ActivateEntry("LevelHubPart03");
                secondEntrySetup.ActivatePipeObject();
                firstEntrySetup.ActivatePipeObject();
                break;
            case GameLevel.Level04:
                fourthEntrySetup.ActivateEntry("LevelHubPart04");
                thirdEntrySetup.ActivatePipeObject();
                secondEntrySetup.ActivatePipeObject();
                firstEntrySetup.ActivatePipeObject();
                break;
            default:
                Debug.LogError("Could not find desired level. Input was: " + level);
                firstEntrySetup.ActivateEntry("LevelHubPart01");
                break;
        }
    }

    /// <summary>
    /// Deactivates all post-level objects (with the exception of pipe placeholders)
    /// </summary>
    void DeactivateAllPostLevelObjects()
    {
        firstEntrySetup.DeactivatePostLevelObjects();
        secondEntrySetup.DeactivatePostLevelObjects();
        thirdEntrySetup.DeactivatePostLevelObjects();
        fourthEntrySetup.DeactivatePostLevelObjects();
    }

    /// <summary>
    /// Activates the current corresponding level's PipeObject.
    /// </summary>
    public void ActivateCurrentPipeObject()
    {
        // Shows the pipe of the stored entry and starts a short bob animation on it; any other
        // value uses the first entry.
        switch (currentLevel)
        {
            case GameLevel.Level01:
                firstEntrySetup.ActivatePipeObject();
                StartCoroutine(AnimateObjectAfterSpawn(firstEntrySetup.pipeObject));
                break;
            case GameLevel.Level02:
                secondEntrySetup.ActivatePipeObject();
                StartCoroutine(AnimateObjectAfterSpawn(secondEntrySetup.pipeObject));
                break;
            case GameLevel.Level03:
                thirdEntrySetup.ActivatePipeObject();
                StartCoroutine(AnimateObjectAfterSpawn(thirdEntrySetup.pipeObject));
                break;
            case GameLevel.Level04:
                fourthEntrySetup.ActivatePipeObject();
                StartCoroutine(AnimateObjectAfterSpawn(fourthEntrySetup.pipeObject));
                break;
            default:
                firstEntrySetup.ActivatePipeObject();
                StartCoroutine(AnimateObjectAfterSpawn(firstEntrySetup.pipeObject));
                break;
        }
    }

    private IEnumerator AnimateObjectAfterSpawn(GameObject obj)
    {
        float duration = 0.6f;
        float startTime = Time.time;
        float endTime = startTime + duration;
        Vector3 basePosition = obj.transform.position;
        // The curve dips the object to -0.05 at t = 0.2 and returns it to 0 at t = 1. For example,
        // 0.12 s after start, t is 0.2 and the object sits 0.05 units below its base.
        var curve = new AnimationCurve(
            new Keyframe(0, 0),
            new Keyframe(0.2f, -0.05f),
            new Keyframe(1, 0)
            );

        // The offset is based on elapsed Time.time, so the motion lasts 0.6 s whatever the frame
        // rate, with one step per frame.
        while (Time.time < endTime)
        {
            float t = (Time.time - startTime) / duration;
            obj.transform.position = basePosition + new Vector3(0, curve.Evaluate(t), 0);
            yield return null;
        }

        // The last frame can stop short of t = 1, so the object is snapped back to its exact base
        // position.
        obj.transform.position = basePosition;
    }

    /// <summary>
    /// Resets the hub window material's multiplier.
    /// </summary>
    void ResetHubWindowMaterial()
    {
        // Unity's bool conversion treats an unassigned or destroyed material as false, so the
        // reset is skipped.
        if (hubWindowMaterial)
        {
            // Sets the shader's _Multiplier back to 2 on every hub start.
            hubWindowMaterial.SetFloat("_Multiplier", 2);
        }
    }

    [System.Serializable]
    public class ImaginationEvent
    {
        public AnimationClip kidClip;
        public Rigidbody depositItemCollider;
        public GameObject playerDepositPosition;
        /// <summary>
        /// Defaults to black unless it is set in the inspector.
        /// </summary>
        public Color activationColor = Color.black;
    }
}
