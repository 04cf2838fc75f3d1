using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// The museum's pieces as its scene holds them: the artbook on its stand, the picture wall, the pajama
    /// chest; and the credits scene.
    /// </summary>
    public static class MuseumScene
    {
        /// <summary>A point the player's camera looks at, the given distance ahead.</summary>
        public static Vector3 Ahead(PlayerRig rig, float distance)
        {
            var eye = rig.Camera.transform;
            return eye.position + eye.forward * distance;
        }

        public static List<Texture> Pages(int count)
        {
            var pages = new List<Texture>();
            for (int i = 0; i < count; i++)
            {
                pages.Add(new Texture2D(1, 1) { name = "Page" + i });
            }
            return pages;
        }

        /// <summary>
        /// The artbook's canvas (CanvasGroup, slider, counter, buttons, image, scaler) set on the viewer: the
        /// artbook manager or the picture viewer.
        /// </summary>
        public static T Canvas<T>(T viewer) where T : ArtbookManager
        {
            var canvasGo = Scene.Object("ArtbookCanvas");
            canvasGo.AddComponent<CanvasGroup>();
            var t = canvasGo.transform;
            return viewer.Set("_canvas", canvasGo.AddComponent<Canvas>())
                .Set("_pageSlider", Scene.Add<Slider>("Slider", t))
                .Set("_currentPage", Scene.Add<Text>("Counter", t))
                .Set("_nextButton", Scene.Add<Button>("Next", t)).Set("_prevButton", Scene.Add<Button>("Prev", t))
                .Set("_exitButton", Scene.Add<Button>("Exit", t))
                .Set("_nextButtonIcon", Scene.Add<Image>("NextIcon", t)).Set("_prevButtonIcon", Scene.Add<Image>("PrevIcon", t))
                .Set("_uiImage", Scene.Add<RawImage>("Page", t))
                .Set("_canvasScaler", canvasGo.AddComponent<CanvasScaler>())
                .Set("_fadeInDuration", 0.5f).Set("_fadeOutDuration", 0.5f);
        }

        /// <summary>
        /// The artbook on its stand at the position: a clickable body (ClickableButton) whose click toggles the
        /// ArtbookManager on it.
        /// </summary>
        public static ArtbookManager Artbook(Vector3 position, int pages)
        {
            var go = Scene.Object("Artbook");
            go.SetActive(false);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            go.AddComponent<Rigidbody>().isKinematic = true;
            var artbook = Canvas(go.AddComponent<ArtbookManager>()).Set("_artbookPages", Pages(pages));
            go.AddComponent<ClickableButton>().Set("monoBehavioursToToggle", new MonoBehaviour[] { artbook })
                .Set("gameObjectsToToggle", new GameObject[0]);
            go.SetActive(true);
            return artbook;
        }

        /// <summary>
        /// The picture wall: the PictureViewerManager (on its own collider, with its canvas and the shared image
        /// material) and one Picture per texture, each a 0.4 m collider set side by side from left to right
        /// (0.5 m apart) around center, with the PictureViewerComponent that lists them.
        /// </summary>
        public static PictureViewerManager PictureWall(Vector3 center, int pictures)
        {
            var managerGo = Scene.Object("PictureViewerManager");
            managerGo.SetActive(false);
            managerGo.transform.position = center + Vector3.up * 10f;
            var manager = Canvas(managerGo.AddComponent<PictureViewerManager>()).Set("interactionDistance", 3f)
                .Set("_imageMaterial", new Material(Shader.Find("Standard"))).Set("_artbookPages", new List<Texture>());
            var wall = Scene.Object("PictureWall");
            wall.SetActive(false);
            var list = new List<Picture>();
            var pages = Pages(pictures);
            for (int i = 0; i < pictures; i++)
            {
                var go = Scene.Object("Picture" + i, wall.transform);
                go.transform.position = center + Vector3.right * (0.5f * (i - (pictures - 1) / 2f));
                var box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(0.4f, 0.4f, 0.05f);
                var picture = go.AddComponent<Picture>();
                picture.texture = pages[i];
                picture.collider = box;
                list.Add(picture);
            }
            wall.AddComponent<PictureViewerComponent>().Set("picturesToShow", list);
            managerGo.SetActive(true);
            wall.SetActive(true);
            return manager;
        }

        /// <summary>
        /// The credits scene: the camera rig ("CameraRigs", its main camera with depth of field), the managers
        /// (AssetManager, DelayedExecution) and the CreditsManager with the credits text's scroll animation of
        /// the given length.
        /// </summary>
        public static CreditsManager Credits(float scrollLength)
        {
            Driver.LoadedLevel = "_Credits";
            var rigGo = Scene.Object("CameraRigs");
            rigGo.SetActive(false);
            var rig = rigGo.AddComponent<CameraRigReferences>();
            rig.MainCameras = Scene.Object("MainCameras", rigGo.transform);
            var cam = Scene.Add<Camera>("Camera", rig.MainCameras.transform);
            cam.gameObject.AddComponent<DepthOfFieldScatter>();
            var managers = Scene.Object("Managers");
            managers.SetActive(false);
            managers.AddComponent<AssetManager>().mainCamera = cam;
            managers.AddComponent<DelayedExecution>();
            var scroll = new AnimationClip { name = "CreditsScroll", length = scrollLength };
            var text = Scene.Add<Animation>("CreditsText");
            text.AddClip(scroll, scroll.name);
            text.clip = scroll;
            var creditsGo = Scene.Object("Credits");
            creditsGo.SetActive(false);
            var credits = creditsGo.AddComponent<CreditsManager>().Set("creditsTextAnimation", text).Set("creditsScroll", scroll);
            foreach (var go in new[] { rigGo, managers, creditsGo })
            {
                go.SetActive(true);
            }
            return credits;
        }

        /// <summary>
        /// The pajama chest: the chest's locked lid (a door), the pajama inside it at the given position (a
        /// clickable renderer), and around the player's position a trigger box with the MuseumPajamaChestUnlocker.
        /// </summary>
        public static MuseumPajamaChestUnlocker PajamaChest(Vector3 pajamaAt, Vector3 triggerAt)
        {
            var lid = EarlyLevelsScene.Door("ChestLid", pajamaAt + Vector3.up * 1.5f, 0f, true);
            var pajama = Scene.Object("MuseumPajama");
            pajama.transform.position = pajamaAt;
            var renderer = pajama.AddComponent<MeshRenderer>();
            var box = pajama.AddComponent<BoxCollider>();
            box.size = new Vector3(0.3f, 0.3f, 0.3f);
            pajama.AddComponent<Rigidbody>().isKinematic = true;
            var unlocker = EarlyLevelsScene.Zone<MuseumPajamaChestUnlocker>("ChestTrigger", triggerAt, 2f);
            unlocker.Set("_chestDoorBehaviour", lid).Set("_pajamaRenderer", renderer).Set("_pajamaCollider", box)
                .Set("_objectsToEnableOnUnlock", new GameObject[0]).Set("_objectsToDisableOnUnlock", new GameObject[0]);
            unlocker.gameObject.SetActive(true);
            return unlocker;
        }

        /// <summary>
        /// The old ending's scene as it loads into the museum: the cutscene (Level06_Hellge, not starting on its own)
        /// with the player's start in it and what its first seconds move (the creature, its mesh, the crib and the
        /// crib's first path).
        /// </summary>
        public static Level06_Hellge OldEndingScene()
        {
            var go = Scene.Object("Old Ending");
            go.SetActive(false);
            var hellge = go.AddComponent<Level06_Hellge>();
            hellge.startOnLoad = false;
            hellge.playerStartPosition = Scene.Object("Old Ending Start").transform;
            hellge.playerStartPosition.position = new Vector3(15f, 0f, 15f);
            hellge.hellge = Scene.Object("Hellge");
            hellge.hellge.AddComponent<Animation>().AddClip(PlayerRig.Clip("Hellge_TurningHandle", 35f), "Hellge_TurningHandle");
            hellge.hellge.SetActive(false);
            hellge.hellgeMesh = Scene.Add<SkinnedMeshRenderer>("Hellge Mesh").gameObject;
            hellge.crib = Scene.Object("Crib");
            hellge.cribPaths = new Level06_Hellge.CribPaths { path1 = Scene.Object("Crib Path 1") };
            go.SetActive(true);
            return hellge;
        }

        public static string Counter(this ArtbookManager viewer)
        {
            return ((Text)viewer.Get("_currentPage")).text;
        }

        public static Texture Shown(this ArtbookManager viewer)
        {
            return ((RawImage)viewer.Get("_uiImage")).texture;
        }

        public static bool CanvasOn(this ArtbookManager viewer)
        {
            return ((Canvas)viewer.Get("_canvas")).enabled;
        }
    }
}
