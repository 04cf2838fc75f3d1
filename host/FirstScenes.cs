// The objects of the game's first scenes, built the way the scenes hold them (Unity's scene files are not here):
// the profile setup scene that starts the PC intro, the intro with its video, and the main menu with what the
// menu's code looks up by name and the fields its inspector sets. Art is blank.
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public static class FirstScenes
{
    // The scene SelectActiveProfile loads: the intro of the PC build.
    public const string IntroPC = "_ObvariaIntroPC";

    // How long the intro video lasts (the video itself is not here).
    public const double IntroSeconds = 2.0;

    // Starts the game at its first scene; every later scene is built on its load.
    public static void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        Driver.LoadedLevel = LevelNameConverter.ProfileSetupName;
        BuildProfileSetup();
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == IntroPC)
        {
            BuildIntro();
        }
        else if (scene.name == LevelNameConverter.MainMenuName)
        {
            BuildMainMenu();
        }
    }

    public static void BuildProfileSetup()
    {
        new GameObject("SelectActiveProfile").AddComponent<SelectActiveProfile>();
    }

    public static ObvariaIntroPC BuildIntro()
    {
        GameObject go = Inactive("Intro");
        VideoPlayer video = go.AddComponent<VideoPlayer>();
        video.clip = new VideoClip { name = "Intro", length = IntroSeconds };
        ObvariaIntroPC intro = go.AddComponent<ObvariaIntroPC>();
        Set(intro, "_videoPlayer", video);
        Set(intro, "_loadLevel", LevelNameConverter.MainMenuName);
        go.SetActive(true);
        return intro;
    }

    public static MainMenu BuildMainMenu()
    {
        GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();

        // Managers.
        GameObject logic = Inactive("GameLogic");
        AssetManager assets = logic.AddComponent<AssetManager>();
        logic.AddComponent<AudioManager>();
        logic.AddComponent<LocalizationManager>();
        logic.AddComponent<LevelCameraController>();
        // The inventory is looked up (for saving) but, with no player in the menu, not enabled.
        logic.AddComponent<Inventory>().enabled = false;
        // A persistent singleton: kept across loads with its own object.
        Pajamas pajamas = new GameObject("Pajamas").AddComponent<Pajamas>();
        pajamas.KidSuit = new Material(Shader.Find("Standard"));
        pajamas.KidSuitOld = new Material(Shader.Find("Standard"));
        pajamas.BasePajamas = new List<Pajamas.PajamasPair> { new Pajamas.PajamasPair { name = "Default" } };
        GameObject managers = Inactive("GameManager");
        managers.transform.parent = logic.transform;
        managers.AddComponent<GameManager>().menuSkin = skin;
        managers.AddComponent<DelayedExecution>();

        // The camera, on the animator that MainMenu moves from chapter to chapter.
        GameObject animator = Inactive("Camera Animator");
        animator.AddComponent<Animation>();
        GameObject rigGo = Inactive("CameraRig");
        rigGo.transform.parent = animator.transform;
        CameraRigReferences rig = rigGo.AddComponent<CameraRigReferences>();
        rig.MainCameras = new GameObject("MainCameras");
        rig.MainCameras.transform.parent = rigGo.transform;
        GameObject cam = new GameObject("Camera");
        cam.transform.parent = rig.MainCameras.transform;
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        cam.AddComponent<Fog>();
        cam.AddComponent<ColorCorrectionEffect>();
        cam.AddComponent<AntialiasingAsPostEffect>();
        cam.AddComponent<SSAOEffect>();
        cam.AddComponent<DepthOfFieldScatter>();
        cam.AddComponent<GammaCorrectionEffect>();
        assets.mainCamera = camera;
        assets.secondaryCamera = camera;
        assets.menuSkin = skin;

        // The chapters' backgrounds and camera places.
        var roots = new Dictionary<string, GameObject>();
        foreach (string level in new[] { "Level00", "Level01", "Level02", "Level03", "Level04", "Level06Pre", "LevelHub" })
        {
            roots[level] = Inactive(level + " Scene Root");
            new GameObject("Camera Parent " + level);
        }

        // The gamma screen's preview camera (a prefab).
        GameObject gammaPrefab = Inactive("Gamma Image Renderer");
        gammaPrefab.AddComponent<Camera>().targetTexture = new RenderTexture(256, 256, 0);
        gammaPrefab.AddComponent<GammaCorrectionEffect>();

        // The menu.
        GameObject sounds = new GameObject("Menu Sounds");
        SettingsMenu settings = new SettingsMenu();
        settings.selectSound = Sound(sounds, "Select");
        settings.toggleSound = Sound(sounds, "Toggle");
        settings.hoverSound = Sound(sounds, "Hover");
        settings.sliderSound = Sound(sounds, "Slider");
        settings.backSound = Sound(sounds, "Back");
        settings.startGameSound = Sound(sounds, "StartGame");
        settings.mainMenuSkin = skin;

        GameObject menuGo = Inactive("MainMenu");
        menuGo.transform.parent = logic.transform;
        MainMenu menu = menuGo.AddComponent<MainMenu>();
        menu.skin = skin;
        menu.logoSplash = Blank("Logo Splash");
        Set(menu, "gammaImageRendererPrefab", gammaPrefab);
        Set(menu, "settingsMenu", settings);
        Set(menu, "blackPixel", Blank("Black Pixel"));
        Set(menu, "loadingText", Blank("Loading"));
        Set(menu, "finishedLoadingText", Blank("Press Any Key"));
        Set(menu, "loadingScreens", new[]
        {
            new MainMenu.LoadingScreen
            {
                language = "English",
                loadingScreenKeyboard = Blank("Loading Screen"),
                loadingText = Blank("Loading"),
                finishedLoadingText = Blank("Press Any Key"),
            },
        });
        Set(menu, "level00SceneRoot", roots["Level00"]);
        Set(menu, "level01SceneRoot", roots["Level01"]);
        Set(menu, "level02SceneRoot", roots["Level02"]);
        Set(menu, "level03SceneRoot", roots["Level03"]);
        Set(menu, "level04SceneRoot", roots["Level04"]);
        Set(menu, "level06PreSceneRoot", roots["Level06Pre"]);
        Set(menu, "levelHubSceneRoot", roots["LevelHub"]);

        rigGo.SetActive(true);
        animator.SetActive(true);
        managers.SetActive(true);
        logic.SetActive(true);
        menuGo.SetActive(true);
        return menu;
    }

    static PlayerAudioSource Sound(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<PlayerAudioSource>();
    }

    static Texture2D Blank(string name)
    {
        return new Texture2D(1, 1) { name = name };
    }

    static GameObject Inactive(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // Sets a serialized field, as the scene's data would.
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }
}
