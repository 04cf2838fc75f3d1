using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The player as a level's scene holds it and as the game's code looks it up: "PlayerPrefab" with the
    /// components the player's scripts GetComponent, the children they find by path, the camera rig
    /// (CameraRigReferences → MainCameras → "Camera" with the image effects), the AssetManager, the
    /// GameManager and the InputHandler. Build() starts from a new Settings and GameProgress: change them
    /// after Build. A floor (box collider, top at y = 0) is under the player; the stand-in has no collision
    /// response, so SolidGround holds the player on it.
    /// </summary>
    public sealed class PlayerRig
    {
        public GameObject Player;
        public KidController Kid;
        public CharacterMotor Motor;
        public Rigidbody Body;
        public CameraBehaviour CameraBehaviour;
        public Camera Camera;
        public CameraRigReferences Rig;
        public TeddyLight3 Teddy;
        public Climbing Climbing;
        public GameObject Floor;

        /// <summary>
        /// setup runs before the scene starts (before any Awake/OnEnable), as a scene's own data would:
        /// add components to r.Player or set serialized fields there.
        /// </summary>
        public static PlayerRig Build(System.Action<PlayerRig> setup = null)
        {
            Settings.Instance = new Settings();
            KeybindingsMapper.LoadDefaultConfig();
            GameProgress.currentProgress = new GameProgress("profile");
            InputHandler.acceptMovementInput = true;
            InputHandler.acceptRotationInput = true;
            CrawlingController.IsAllowedToChangeCrawlMode = true;
            Climbing.isCurrentlyClimbing = false;

            var r = new PlayerRig();

            // Scene managers.
            var assetsGo = Inactive("AssetManager");
            var assets = assetsGo.AddComponent<AssetManager>();
            // The pajama set GameManager applies a second after it starts.
            var pajamas = Inactive("Pajamas").AddComponent<Pajamas>();
            pajamas.KidSuit = new Material(Shader.Find("Standard"));
            pajamas.KidSuitOld = new Material(Shader.Find("Standard"));
            pajamas.BasePajamas = new System.Collections.Generic.List<Pajamas.PajamasPair> { new Pajamas.PajamasPair { name = "Default" } };
            var managers = Inactive("GameManager");
            var gammaPrefab = Inactive("Gamma Image Renderer");
            gammaPrefab.AddComponent<Camera>();
            gammaPrefab.AddComponent<GammaCorrectionEffect>();
            managers.AddComponent<GameManager>().gammaImageRendererPrefab = gammaPrefab;
            managers.AddComponent<DelayedExecution>();
            managers.AddComponent<AnimationStateMachine>();

            // The camera rig.
            var rigGo = Inactive("CameraRig");
            r.Rig = rigGo.AddComponent<CameraRigReferences>();
            var mainCameras = Scene.Object("MainCameras", rigGo.transform);
            r.Rig.MainCameras = mainCameras;
            var camGo = Scene.Object("Camera", mainCameras.transform);
            camGo.tag = "MainCamera";
            r.Camera = camGo.AddComponent<Camera>();
            camGo.AddComponent<AudioListener>();
            camGo.AddComponent<CameraFX>();
            camGo.AddComponent<ScaryFXDistortAndOverlay>();
            camGo.AddComponent<Desaturate>();
            camGo.AddComponent<NoiseEffect>();
            camGo.AddComponent<DepthOfFieldScatter>();
            camGo.AddComponent<Fog>();
            camGo.AddComponent<MotionBlur>();
            camGo.AddComponent<Animation>();
            camGo.AddComponent<AmplifyBloom.AmplifyBloomEffect>();
            camGo.AddComponent<BlurEffect>();
            camGo.AddComponent<ColorCorrectionEffect>();
            var crosshairs = Scene.Object("Crosshairs", rigGo.transform);
            var crosshair = Scene.Object("Crosshair", crosshairs.transform);
            crosshair.AddComponent<MeshRenderer>();
            crosshairs.AddComponent<CrosshairRenderer>().Set("crosshair", crosshair.transform);

            // The player.
            var p = Inactive("PlayerPrefab");
            r.Player = p;
            p.tag = "Player";
            r.Body = p.AddComponent<Rigidbody>();
            // CharacterMotor applies the player's gravity itself.
            r.Body.useGravity = false;
            var capsule = p.AddComponent<CapsuleCollider>();
            capsule.height = 1.2f;
            capsule.radius = 0.25f;
            capsule.center = new Vector3(0f, 0.6f, 0f);
            // The feet sphere's bottom is at the feet (CrawlingController: radius 0.15 standing, 0.2 at +0.05 crawling).
            var feet = Scene.Object("FeetCollider", p.transform);
            feet.transform.localPosition = new Vector3(0f, 0.15f, 0f);
            feet.AddComponent<SphereCollider>().radius = 0.15f;
            var kidMesh = Scene.Object("Kid", p.transform);
            kidMesh.AddComponent<SkinnedMeshRenderer>();
            var reference = Scene.Object("Reference", p.transform);
            var hip = Scene.Object("Hip", reference.transform);
            hip.transform.localPosition = new Vector3(0f, 0.6f, 0f);
            var spine = Chain(hip.transform, "Spine1", "Spine2", "Spine3", "Spine4", "Ribcage");
            var neck = Scene.Object("Neck", spine);
            Scene.Object("LeftShoulder", spine);
            Scene.Object("RightShoulder", spine);
            var pelvis = Scene.Object("TeddyDoll_Spelvis1", reference.transform);
            var catParent = Scene.Object("CameraCatParent", p.transform);
            catParent.transform.localPosition = new Vector3(0f, 1.1f, 0f);
            var twist = Scene.Object("TwistBone", catParent.transform);
            var weakOmni = Scene.Object("Player_WeakOmni", twist.transform);
            weakOmni.AddComponent<Light>().intensity = 0.5f;
            Scene.Object("BreathAudio", p.transform).AddComponent<AudioSource>();
            var sounds = Scene.Object("PlayerAudioSources", twist.transform).transform;
            var menu = Scene.Object("Settings Menu Renderer", p.transform);
            menu.AddComponent<SettingsMenuRenderer>().settingsMenu = new SettingsMenu();

            p.AddComponent<Animation>();
            r.Motor = p.AddComponent<CharacterMotor>();
            r.Kid = p.AddComponent<KidController>();
            r.Kid.Crawling.Set("unableToStandErrorSound", Sound("CantStandUp", sounds));
            r.Kid.Set("sprinting", new SprintController()
                .Set("fallOverSound", Sound("FallOver", sounds))
                .Set("fallOverImpactSound", Sound("FallOverImpact", sounds)));
            var raycaster = p.AddComponent<PlayerRaycaster>();
            var leaning = Scene.Object("LeaningCollider", p.transform).AddComponent<CapsuleCollider>();
            leaning.isTrigger = true;
            leaning.enabled = false;
            // CharacterAnimations (KidController requires it) is internal to the game's assembly.
            p.GetComponent("CharacterAnimations").Set("leaningCollider", leaning);
            p.AddComponent<DoorOpener>();
            p.AddComponent<DrawerOpener>();
            p.AddComponent<Pushing>();
            r.Climbing = p.AddComponent<Climbing>();
            var teddy = r.Teddy = p.AddComponent<TeddyLight3>();

            r.CameraBehaviour = twist.AddComponent<CameraBehaviour>();
            // The soft edges near scripted look limits: full speed at the ratio limit, none at the edge.
            r.CameraBehaviour.Set("horizontalMovement", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            r.CameraBehaviour.Set("verticalMovement", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            twist.AddComponent<CameraParentFixer>();
            twist.AddComponent<GravityGunSingular>();
            raycaster.Set("coloredCrosshair", twist.AddComponent<ColoredCrosshair>());

            // The teddy and its lights.
            var teddyLight = Scene.Object("TeddyLight", pelvis.transform).AddComponent<Light>();
            var subLight = Scene.Object("TeddySubLight", pelvis.transform).AddComponent<Light>();
            var sphere = Scene.Object("TeddyLightSphere", pelvis.transform);
            sphere.AddComponent<MeshRenderer>();
            var teddyMesh = Scene.Object("TeddyMesh", pelvis.transform).AddComponent<SkinnedMeshRenderer>();
            teddyMesh.sharedMaterial = new Material(Shader.Find("Standard"));
            teddy.teddyPowersReady = Clip("Kid_TeddyPowers_Ready", 2f);
            teddy.teddyPowersIdle = Clip("Kid_TeddyPowers_Idle", 2f);
            teddy.mixingTransform = new[] { spine };
            teddy.light = teddyLight;
            teddy.subLight = subLight;
            teddy.teddyGlowMaterial = new Material(Shader.Find("Standard"));
            teddy.teddyMesh = teddyMesh;
            teddy.ribcage = spine;
            teddy.teddySpelvis = pelvis.transform;
            teddy.neck = neck.transform;
            teddy.Set("teddyLightSphere", sphere.transform);
            var hum = Scene.Add<AmbiencePlayer>("TeddyLightAudio", sounds);
            hum.Set("isActive", false).Set("sources", new System.Collections.Generic.List<PlayerAudioSource> { Sound("TeddyHum", hum.transform) });
            teddy.Set("lightAudio", hum);
            teddy.Set("audioOn", Sound("TeddyOn", sounds));
            teddy.Set("audioOff", Sound("TeddyOff", sounds));

            var input = Inactive("InputHandler");
            input.AddComponent<InputHandler>();

            // The floor.
            r.Floor = new GameObject("Floor");
            var floorBox = r.Floor.AddComponent<BoxCollider>();
            floorBox.size = new Vector3(40f, 1f, 40f);
            floorBox.center = new Vector3(0f, -0.5f, 0f);
            r.Floor.AddComponent<SolidGround>().body = r.Body;

            if (setup != null)
            {
                setup(r);
            }

            // The player's own colliders sit on the player layer (8), which its casts ignore.
            foreach (var t in p.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = 8;
            }

            assets.player = p;
            assets.mainCamera = r.Camera;
            foreach (var go in new[] { assetsGo, rigGo, pajamas.gameObject, managers, p, input })
            {
                go.SetActive(true);
            }
            return r;
        }

        public static PlayerAudioSource Sound(string name, Transform parent)
        {
            return Scene.Add<PlayerAudioSource>(name, parent);
        }

        public static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static Transform Chain(Transform parent, params string[] names)
        {
            foreach (var n in names)
            {
                parent = Scene.Object(n, parent).transform;
            }
            return parent;
        }
    }

    /// <summary>
    /// Test stand-in for the collision response the engine stand-in lacks: after each physics step the body
    /// (while it collides) is put back on the top of this object's collider, with no downward speed, when it
    /// sank up to 0.5 below it while over it.
    /// </summary>
    public sealed class SolidGround : MonoBehaviour
    {
        public Rigidbody body;

        System.Collections.IEnumerator Start()
        {
            var afterPhysics = new WaitForFixedUpdate();
            while (true)
            {
                yield return afterPhysics;
                Hold();
            }
        }

        void Hold()
        {
            if (body == null || body.isKinematic || !body.detectCollisions)
            {
                return;
            }
            var bounds = GetComponent<Collider>().bounds;
            var pos = body.transform.position;
            if (pos.x < bounds.min.x || pos.x > bounds.max.x || pos.z < bounds.min.z || pos.z > bounds.max.z)
            {
                return;
            }
            if (pos.y < bounds.max.y && pos.y > bounds.max.y - 0.5f)
            {
                body.transform.position = new Vector3(pos.x, bounds.max.y, pos.z);
                var v = body.velocity;
                if (v.y < 0f)
                {
                    body.velocity = new Vector3(v.x, 0f, v.z);
                }
            }
        }
    }
}
