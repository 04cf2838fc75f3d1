/*
 * Gives scene-wide static access to the player, its raycaster, the main and secondary cameras, the
 * audio listener and the camera behaviour, all held on one AssetManager instance. The static
 * getInstance property resolves that instance lazily: the stored one, else the first AssetManager
 * found in the scene, else a new one on an empty object that fills its own references. Awake
 * registers the first instance and starts the console helper and a persistent singleton. Only when
 * a player reference is already set does Awake fill missing references by name and record
 * AllCameras. Most static accessors fall back to a search when a serialized field is empty.
 */
using System.Linq;
using Obvaria;
using UnityEngine;

[AddComponentMenu("Obvaria/Managers/AssetManager")]
public class AssetManager : MonoBehaviour {
    /// <summary>
    /// Shared by every static accessor. It is set by the first Reset or Awake, or by getInstance on
    /// demand, and a later component never replaces it.
    /// </summary>
    private static AssetManager instance = null;
    /// <summary>
    /// Makes the missing-secondary-camera warning appear once per run rather than on every
    /// SecondaryCamera read.
    /// </summary>
    private static bool warningSent;
    /// <summary>
    /// Cached lookup, filled on the first CameraBehaviour read and reused after that.
    /// </summary>
    private CameraBehaviour cameraBehaviour;

    [Header("Scene references")]
    public GameObject player;
    private PlayerRaycaster playerRayCaster;
    public Camera mainCamera, secondaryCamera;
    public AudioListener audioListener;

    [Header("Static references")]
    public Texture2D PS4IconSheet, xboxTextureSheet;
    public Material[] PS4Icons;
    public GUISkin menuSkin;

    public bool useVRCameraType;

    #region Properties

    /// <summary>
    /// Lookup order is the stored instance, then FindObjectOfType, then a new object. Only the
    /// newly created component runs FindElements here; an instance found in the scene is returned
    /// as it is.
    /// </summary>
    public static AssetManager getInstance {
        get {
            if (!Exist) {
                instance = (AssetManager)FindObjectOfType(typeof(AssetManager));
                if (!Exist) {
                    var gameObj = new GameObject();
                    instance = gameObj.AddComponent<AssetManager>();
                    instance.FindElements();
                    gameObj.name = "AssetManagerSingleton";
                    Debug.LogWarning("Instantiated the \"AssetManager\" on an empty stage object.");
                }
            }
            return instance;
        }
    }

    public static bool Exist {
        get { return instance != null; }
    }

    public static PlayerRaycaster Raycaster {
        get { return getInstance.playerRayCaster; }
    }

    public static GameObject Player {
        get { return getInstance.player; }
    }

    public static Camera MainCamera {
        get {
            var mCam = getInstance.mainCamera;
            if (mCam == null) {
                // When no main camera is assigned, this returns the child named "Camera" under the
                // rig's MainCameras. The result is not stored in mainCamera, so the search repeats
                // on each read.
                return GameObjectUtils.FindChild(CameraRigReferences.Instance.MainCameras, "Camera").GetComponent<Camera>();
            }
            return getInstance.mainCamera;
        }
    }

    public static Camera SecondaryCamera {
        get {
            if (getInstance.secondaryCamera != null) {
                return getInstance.secondaryCamera;
            }
            if (!warningSent) {
                warningSent = true;
                Debug.LogWarning("Secondary camera could not be found.");
            }
            return getInstance.mainCamera;
        }
    }

    public static Transform GetCameraTransform {
		// Outside the Normal camera state, or when useVRCameraType is set, this returns the
		// camera's great-grandparent transform (three parents up). Otherwise it returns the
		// camera's own transform.
		get { return CameraRigReferences.Instance.State != CameraState.Normal || getInstance.useVRCameraType ? MainCamera.transform.parent.parent.parent : MainCamera.transform; }
    }

    /// <summary>
    /// Set only in Awake when a player is assigned, so it stays null in every other case.
    /// </summary>
    public static Camera[] AllCameras { get; private set; }

    public static CameraBehaviour CameraBehaviour {
        get {
            // Search order is the first CameraBehaviour in the scene via Find.FirstInScene, then
            // any loaded instance from Resources.FindObjectsOfTypeAll, which also reaches inactive
            // objects.
            if (getInstance.cameraBehaviour == null) {
                getInstance.cameraBehaviour = Find.FirstInScene<CameraBehaviour>();
                if (getInstance.cameraBehaviour == null) {
                    getInstance.cameraBehaviour = Resources.FindObjectsOfTypeAll<CameraBehaviour>().FirstOrDefault();
                }
            }
            return getInstance.cameraBehaviour;
        }
        private set { getInstance.cameraBehaviour = value; }
    }

    public static AudioListener AudioListener {
        get {
            if (getInstance.audioListener == null) {
                getInstance.audioListener = Find.FirstInScene<AudioListener>();
            }
            return getInstance.audioListener;
        }
    }

    #endregion
    #region

    private void EnsureSingletonInitialization() {
        ConsoleCompilationHelper.Init();
        PersistentSingleton<SteamIntegration>.EnsureInitialization();
    }

    /// <summary>
    /// Only the first component claims the slot. Later duplicates still run their callbacks but are
    /// not reachable through the static accessors.
    /// </summary>
    private void SetInstance() {
        if (!Exist) {
            instance = this;
        }
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so references are
    /// filled in at edit time.
    /// </summary>
    private void Reset() {
        SetInstance();
        FindElements();
    }

    private void Awake() {
        SetInstance();
        EnsureSingletonInitialization();

        // Without a player reference, the lookups and AllCameras are skipped entirely, even though
        // FindElements could have found the player by name.
        if (!player) {
            return;
        }

        FindElements();
        // Reads through the static accessors, so both entries come from the registered instance,
        // which need not be this component.
        AllCameras = new[] { MainCamera, SecondaryCamera };
    }

    #endregion

    /// <summary>
    /// Fills only fields that are still null, so references assigned in the inspector take
    /// priority. The player is searched under two object names, tried in order, and the raycaster
    /// is re-read from whichever player is set.
    /// </summary>
    public void FindElements() {
        if (player == null) {
            var go = GameObject.Find("PlayerPrefab");
            if (!go) {
                go = GameObject.Find("PlayerPrefab New");
            }
            if (go != null) {
                player = go;
            }
        }
        if (player != null) {
            playerRayCaster = player.GetComponent<PlayerRaycaster>();
        }
        if (mainCamera == null) {
            var go = GameObject.Find("Camera");
            if (go != null) {
                mainCamera = go.GetComponent<Camera>();
            }
        }
        // Starts out as the main camera, so once a main camera exists the secondary one is never
        // left null.
        if (secondaryCamera == null && mainCamera != null) {
            secondaryCamera = mainCamera;
            // Looks for a sibling named "Camera" under the main camera's parent. This can return
            // the main camera itself, and it keeps the main camera if the camera has no parent or
            // no such child exists.
            Transform parent = mainCamera.transform.parent;
            Transform child = parent != null ? parent.Find("Camera") : null;
            GameObject go = child != null ? child.gameObject : null;
            if (go != null) {
                secondaryCamera = go.GetComponent<Camera>();
            }
        }
        if (audioListener == null) {
            var go = GameObject.Find("PlayerAudioListener");
            if (go != null) {
                audioListener = go.GetComponent<AudioListener>();
            }
        }
    }
}
