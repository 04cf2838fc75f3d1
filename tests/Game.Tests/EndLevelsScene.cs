using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Pieces of level 06, the hub and the bonus level as their scenes hold them, on EarlyLevelsScene's level.
    /// Clickable parts stand at (x, 1.1, 0.45), in front of the player's eyes when the player stands at (x, 0, 0).
    /// </summary>
    public static class EndLevelsScene
    {
        /// <summary>A kinematic 0.2 m box body with a renderer, to be clicked at (x, 1.1, 0.45).</summary>
        public static Rigidbody Button(string name, float x)
        {
            var body = Levels34Scene.Target(name, new Vector3(x, 1.1f, 0.45f));
            body.gameObject.AddComponent<MeshRenderer>();
            return body;
        }

        /// <summary>A renderer with its material, as the scene's renderers have.</summary>
        public static MeshRenderer Bulb(string name, Transform parent = null)
        {
            var renderer = Scene.Add<MeshRenderer>(name, parent);
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            return renderer;
        }

        /// <summary>A light (off) on its own object, with the renderer of its bulb as a child.</summary>
        public static GameObject Lamp(string name)
        {
            var go = Scene.Object(name);
            go.AddComponent<Light>().enabled = false;
            Bulb("Bulb", go.transform);
            return go;
        }

        /// <summary>
        /// Level 06's factory: two ovens (each hot after one burnt item), the oven master's control-panel button
        /// (x = 0), the piston machine with its pistons, lever, new socket and plug (x = -8, held in its first
        /// socket by a joint that breaks past 20 N), and the elevator (out of order until the panel enables it) with
        /// its lever (x = 5) that takes it down one floor.
        /// </summary>
        public sealed class Factory
        {
            public Level06_Oven[] Ovens = new Level06_Oven[2];
            public Rigidbody[] Burnables = new Rigidbody[2];
            public Level06_OvenMaster Master;
            public Rigidbody PanelButton;
            public Level06Event07_PistonMachine Pistons;
            public List<Animation> PistonAnimations = new List<Animation>();
            public Level06Event08_ElevatorActivationButton Elevator;
            public Rigidbody Lever;
            public Transform LowerFloor;
            public AmbiencePlayer EngineRun;
            public PlayerAudioSource FloorReached;

            public static Factory Build()
            {
                var f = new Factory();
                for (int i = 0; i < 2; i++)
                {
                    f.Burnables[i] = InteractionScene.Prop("Wood" + i, new Vector3(-10f, 1f, 3f * i), Vector3.one * 0.2f, Tag.GravityGunPickup);
                    var oven = EarlyLevelsScene.Zone<Level06_Oven>("Oven" + i, new Vector3(-5f, 1f, 3f * i), 1f);
                    oven.Set("burnableItems", new List<Rigidbody> { f.Burnables[i] }).Set("burnableItemsNeededForMaxTemp", 1)
                        .Set("fireLight", Scene.Add<Light>("Fire", oven.transform));
                    f.Ovens[i] = oven;
                }

                // The elevator, one floor above the lower one.
                var elevatorGo = EarlyLevelsScene.Inactive("Elevator");
                elevatorGo.transform.position = new Vector3(20f, 0f, 20f);
                elevatorGo.AddComponent<Rigidbody>().isKinematic = true;
                var top = Scene.Object("Floor Top");
                top.transform.position = elevatorGo.transform.position;
                f.LowerFloor = Scene.Object("Floor Bottom").transform;
                f.LowerFloor.position = elevatorGo.transform.position + Vector3.down * 2f;
                var door = Scene.Add<Rigidbody>("Elevator Door", elevatorGo.transform);
                door.isKinematic = true;
                door.gameObject.AddComponent<MultiTag>().tags = Tag.Drawer;
                f.Lever = Button("Elevator Lever", 5f);
                var handle = Scene.Object("Handle", f.Lever.transform);
                handle.transform.localPosition = new Vector3(0f, 0.3f, 0f);
                f.EngineRun = EarlyLevelsScene.Ambience("Engine Run", false);
                f.FloorReached = EarlyLevelsScene.Sound("Floor Reached");
                f.Elevator = elevatorGo.AddComponent<Level06Event08_ElevatorActivationButton>();
                f.Elevator.Set("elevatorAnimation", EarlyLevelsScene.Clips("Elevator Animation", "Stopped", "Active")).Set("door", door)
                    .Set("lever", f.Lever).Set("leverForcePos", handle.transform).Set("elevatorLight", Scene.Add<Light>("Elevator Light"))
                    .Set("lightBulbMaterial", Bulb("Elevator Bulb")).Set("floors", new[] { top.transform, f.LowerFloor })
                    .Set("isElevatorWorking", false).Set("elevatorSpeed", 0.05f).Set("audioEngineRun", f.EngineRun)
                    .Set("audioEngineReady", EarlyLevelsScene.Ambience("Engine Ready", false)).Set("audioFloorReached", f.FloorReached)
                    .Set("elevatorLightOn", Lamp("Light On")).Set("elevatorLightOff", Lamp("Light Off"));

                // The control panel that needs every oven hot.
                var masterGo = EarlyLevelsScene.Inactive("Oven Master");
                f.PanelButton = Button("Control Panel Button", 0f);
                f.Master = masterGo.AddComponent<Level06_OvenMaster>();
                f.Master.Set("ovens", new List<Level06_Oven>(f.Ovens)).Set("elevatorButton", f.Elevator).Set("controlPanelButton", f.PanelButton)
                    .Set("ambPre", EarlyLevelsScene.Ambience("Factory Before", true)).Set("ambPost", EarlyLevelsScene.Ambience("Factory After", false));

                // The pistons, their plug in its first socket, and the socket it is carried to.
                var machineGo = EarlyLevelsScene.Inactive("Piston Machine");
                for (int i = 0; i < 2; i++)
                {
                    var piston = EarlyLevelsScene.Clips("Piston" + i, "PistonIdle", "PistonStomp Fast", "PistonStomp");
                    foreach (var clip in new[] { "PistonIdle", "PistonStomp Fast", "PistonStomp" })
                    {
                        piston.GetClip(clip).wrapMode = WrapMode.Loop;
                    }
                    f.PistonAnimations.Add(piston);
                }
                var plug = InteractionScene.Prop("Plug", new Vector3(-8f, 1.1f, 0.45f), Vector3.one * 0.2f, Tag.GravityGunPickup);
                plug.gameObject.AddComponent<FixedJoint>().breakForce = 20f;
                var socket = EarlyLevelsScene.Zone<Level06_Socket>("Socket", new Vector3(-5f, 1f, -5f), 0.5f).Set("target", plug);
                socket.gameObject.SetActive(true);
                f.Pistons = machineGo.AddComponent<Level06Event07_PistonMachine>();
                f.Pistons.Set("socket", socket).Set("plug", plug.gameObject.AddComponent<JointBreakReporter>())
                    .Set("lever", Button("Piston Lever", -3f)).Set("ovenMaster", f.Master).Set("pistons", f.PistonAnimations);

                foreach (var go in new[] { f.Ovens[0].gameObject, f.Ovens[1].gameObject, elevatorGo, masterGo, machineGo })
                {
                    go.SetActive(true);
                }
                return f;
            }
        }

        /// <summary>
        /// Level 06's condenser: its lever and handle (hinged, limits -30..30) with their lights, the control-panel
        /// button at x = 2, a piston, the conveyor belt (along z, a box lying on it), the canisters, the crane, the
        /// elevator (Factory's) and the warning lights of batches 1 and 2.
        /// </summary>
        public sealed class Condenser
        {
            public Level06Event_Condenser Event;
            public HingeJoint Lever, Handle;
            public GameObject LeverLight;
            public Light[] WarningLights = new Light[2];
            public Animation Piston;
            public ConveyorBeltController Belt;
            public Rigidbody Box;
            public Factory Factory;

            public static Condenser Build()
            {
                var c = new Condenser();
                c.Factory = Factory.Build();
                for (int batch = 1; batch <= 2; batch++)
                {
                    var warning = EarlyLevelsScene.Inactive("Warning Light " + batch);
                    c.WarningLights[batch - 1] = Scene.Add<Light>("Light", warning.transform);
                    c.WarningLights[batch - 1].enabled = false;
                    warning.AddComponent<Level06Event01_WarningLight>().Set("batch", batch).Set("lights", new[] { c.WarningLights[batch - 1] });
                    warning.SetActive(true);
                }
                var pistonGo = EarlyLevelsScene.Inactive("Piston");
                c.Piston = pistonGo.AddComponent<Animation>();
                c.Piston.clip = PlayerRig.Clip("Piston_Stomp", 2f);
                c.Piston.clip.wrapMode = WrapMode.Loop;
                c.Piston.AddClip(c.Piston.clip, c.Piston.clip.name);
                var piston = pistonGo.AddComponent<Level06_Piston>();
                pistonGo.SetActive(true);
                var beltGo = EarlyLevelsScene.Inactive("Conveyor Belt");
                beltGo.transform.position = new Vector3(10f, 0.5f, -10f);
                beltGo.AddComponent<BoxCollider>().size = new Vector3(1f, 0.2f, 6f);
                c.Belt = beltGo.AddComponent<ConveyorBeltController>();
                beltGo.SetActive(true);
                c.Box = InteractionScene.Prop("Box on belt", new Vector3(10f, 0.65f, -10f), Vector3.one * 0.2f);

                var go = EarlyLevelsScene.Inactive("Condenser");
                c.Event = go.AddComponent<Level06Event_Condenser>();
                var panel = EarlyLevelsScene.New(c.Event, "controlPanel");
                c.Lever = Hinged("Condenser Lever", new Vector3(-20f, 1f, -20f));
                c.Handle = Hinged("Condenser Handle", new Vector3(-20f, 1f, -22f));
                c.LeverLight = Scene.Object("Lever Light");
                panel.Set("button", Button("Condenser Button", 2f)).Set("lever", c.Lever.GetComponent<RotationalLever>())
                    .Set("handle", c.Handle.GetComponent<RotationalLever>()).Set("leverLight", c.LeverLight)
                    .Set("handleLights", new List<GameObject> { Scene.Object("Handle Light 1"), Scene.Object("Handle Light 2") });
                var canisters = EarlyLevelsScene.Clips("Canisters", "Canisters_Move");
                c.Event.Set("crane", EarlyLevelsScene.Clips("Crane", "Crane_Move")).Set("canisters", canisters).Set("preSolvedLights", Scene.Object("Pre-solved Lights"))
                    .Set("elevator", c.Factory.Elevator).Set("pistons", new List<Level06_Piston> { piston })
                    .Set("conveyorBelts", new List<ConveyorBeltController> { c.Belt }).Set("gameObjectsToEnableOnComplete", new GameObject[0])
                    .Set("audioBelt", EarlyLevelsScene.Ambience("Belt", false));
                foreach (var field in new[] { "audioStart", "audioMachine", "audioStop", "audioBeltStop", "audioBeltStart", "audioCanisterClunk1", "audioCanisterClunk2" })
                {
                    c.Event.Set(field, EarlyLevelsScene.Sound(field));
                }
                go.SetActive(true);
                return c;
            }

            static HingeJoint Hinged(string name, Vector3 at)
            {
                var body = InteractionScene.Prop(name, at, Vector3.one * 0.2f);
                body.gameObject.SetActive(false);
                var hinge = body.gameObject.AddComponent<HingeJoint>();
                hinge.limits = new JointLimits { min = -30f, max = 30f };
                body.gameObject.AddComponent<RotationalLever>();
                body.gameObject.SetActive(true);
                return hinge;
            }
        }

        /// <summary>
        /// Level 06 as its loader holds it (with the inventory of its two items): the forest intro, the hub's teleport
        /// destination, the kid-room spawn point and the hub checkpoint at z 5.
        /// </summary>
        public static PlayerRig Level06(out GameObject forestIntro)
        {
            var rig = Levels34Scene.Level(LevelNameConverter.Level06Name, InventoryItem.Level4ToyElephant, InventoryItem.Level4TeddyArm);
            var intro = forestIntro = Scene.Object("Event Forest Intro");
            var hub = Scene.Object("Teleport Destination Hub");
            hub.transform.position = new Vector3(8f, 0f, -8f);
            hub.transform.eulerAngles = new Vector3(0f, 90f, 0f);
            Levels34Scene.Checkpoint(CheckpointIdentifier.Level06Hub, new Vector3(0f, 1f, 5f));
            var go = EarlyLevelsScene.Inactive("Level06 Loader");
            var kidRoom = Scene.Object("Spawn Kid Room", go.transform);
            kidRoom.transform.position = new Vector3(13.1f, 3.08f, 7.33f);
            go.AddComponent<Level06Loader>().Set("eventForestIntro", intro).Set("hubSpawnPoint", hub.transform)
                .Set("kidRoomSpawnPoint", kidRoom.transform);
            go.SetActive(true);
            return rig;
        }

        /// <summary>The level's subtitles and the end trigger at the position: it fades to white over a second before the credits load.</summary>
        public static Level06Event_End Ending(Vector3 at)
        {
            Scene.Add<LocalizationLevelSetter>("Localization").Set("level", LocalizationLevelSetter.Levels.Level06);
            var end = EarlyLevelsScene.Zone<Level06Event_End>("Ending", at);
            var settings = (Level06Event_End.FadeSettings)EarlyLevelsScene.New(end, "fadeSettings");
            settings.fadeTime = 1f;
            settings.fadeoutPlane = Bulb("Ending Whiteout Plane");
            end.Set("fadeBeforeLoad", true);
            end.gameObject.SetActive(true);
            return end;
        }

        /// <summary>
        /// A lamp of level 06b's forest: a light (off) with its audio source and a 2 m trigger around it, holding T
        /// (a light of the chain or another light script); inactive, so its fields can be set first.
        /// </summary>
        public static T ForestLight<T>(string name, Vector3 at) where T : Component
        {
            var lamp = EarlyLevelsScene.Zone<T>(name, at);
            lamp.gameObject.AddComponent<Light>().enabled = false;
            lamp.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = name + " hum", length = 1f };
            return lamp;
        }

        /// <summary>
        /// The hub as LevelHub_Load holds it, for a player who last completed the given level: each of its four
        /// entries with a post-level object, the key item brought from its level (fragments 1 to 3, the toy
        /// elephant), a pipe object (hidden) and, from the second on, a locked main door; the input machine at
        /// x = 0 (the deposit body, its pipe door and crank, the exit door) and the two door buttons (the player's
        /// at x = 2, teddy's at x = 4).
        /// </summary>
        public sealed class Hub
        {
            public static readonly InventoryItem[] Items = { InventoryItem.Level1Fragment, InventoryItem.Level2Fragment, InventoryItem.Level3Fragment, InventoryItem.Level4ToyElephant };
            public PlayerRig Rig;
            public LevelHub_Load Load;
            public GameObject[] PostLevelObjects = new GameObject[4], Pipes = new GameObject[4];
            public DoorBehaviour[] Doors = new DoorBehaviour[4];
            public LevelHub_InputMachine Machine;
            public HingeJoint PipeDoor, Crank;
            public GameObject Blocker;
            public LevelHub_DoorButtons Buttons;
            public AgentMecanimTeddy Teddy;
            public GameObject TeddyHand, Toy, DoorEffects;

            public static Hub Build(GameLevel completed)
            {
                var h = new Hub();
                h.Rig = Levels34Scene.Level("LevelHub", Items);
                h.Rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_PutInPipe", 2f), "Kid_PutInPipe");
                var progress = GameProgress.currentProgress;
                progress.currentLevel = completed;
                progress.CompleteCurrentLevel();

                var loaderGo = EarlyLevelsScene.Inactive("Hub Loader");
                h.Load = loaderGo.AddComponent<LevelHub_Load>();
                string[] entries = { "firstEntrySetup", "secondEntrySetup", "thirdEntrySetup", "fourthEntrySetup" };
                for (int i = 0; i < 4; i++)
                {
                    var entry = EarlyLevelsScene.New(h.Load, entries[i]);
                    h.PostLevelObjects[i] = Scene.Object("After level " + (i + 1));
                    h.Pipes[i] = EarlyLevelsScene.Inactive("Pipe " + (i + 1));
                    entry.Set("postLevelObjects", new[] { h.PostLevelObjects[i] }).Set("inventoryItemFromPreviousLevel", Items[i]).Set("pipeObject", h.Pipes[i]);
                    if (i > 0)
                    {
                        h.Doors[i] = EarlyLevelsScene.Door("Main door " + (i + 1), new Vector3(-10f * i, 1f, 20f), 0f, true);
                        entry.Set("mainDoor", h.Doors[i]);
                    }
                }

                // The input machine: what the player drops the item in, its pipe door and crank, the exit.
                Scene.Object("InputMachine").AddComponent<MeshCollider>();
                Scene.Object("Anti Player Collider").AddComponent<CapsuleCollider>();
                var machineGo = EarlyLevelsScene.Inactive("Input Machine");
                var deposit = Button("Deposit", 0f);
                var hand = Scene.Object("Kid Hand", h.Rig.Player.transform);
                var inputObjects = System.Array.CreateInstance(typeof(LevelHub_InputMachine).GetNestedType("MachineInputObject", System.Reflection.BindingFlags.NonPublic), 4);
                for (int i = 0; i < 4; i++)
                {
                    var item = System.Activator.CreateInstance(inputObjects.GetType().GetElementType());
                    item.Set("obj", Scene.Object("Machine " + Items[i]));
                    inputObjects.SetValue(item, i);
                }
                var pipeDoor = EarlyLevelsScene.Door("Pipe door", new Vector3(0f, 2f, 3f));
                pipeDoor.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                h.PipeDoor = pipeDoor.GetComponent<HingeJoint>();
                var crankBody = InteractionScene.Prop("Crank", new Vector3(3f, 2f, 3f), Vector3.one * 0.3f);
                crankBody.gameObject.SetActive(false);
                h.Crank = crankBody.gameObject.AddComponent<HingeJoint>();
                h.Crank.axis = Vector3.forward;
                crankBody.gameObject.AddComponent<MeshRenderer>();
                var limits = crankBody.gameObject.AddComponent<HingeJointExtendedLimits>().Set("maxAngle", 720f);
                var crank = crankBody.gameObject.AddComponent<RotatableCrank>();
                crank.crank = crankBody;
                crank.Set("crankForward", crankBody.transform).Set("lookAtPoint", crankBody.transform);
                crankBody.gameObject.SetActive(true);
                h.Blocker = Scene.Object("Exit Blocker");
                h.Blocker.AddComponent<BoxCollider>();
                var exitLight = Scene.Add<Light>("Exit Light");
                exitLight.gameObject.AddComponent<LightShafts>();
                var exit = EarlyLevelsScene.New(machineGo.AddComponent<LevelHub_InputMachine>(), "exitObjects");
                exit.Set("doorAnimation", EarlyLevelsScene.Clips("Exit Door", "Exit_Open")).Set("blocker", h.Blocker).Set("exitLight", exitLight)
                    .Set("exitParticles", Scene.Add<ParticleSystem>("Exit Particles"));
                h.Machine = machineGo.GetComponent<LevelHub_InputMachine>();
                h.Machine.Set("hubLoad", h.Load).Set("inputObjects", inputObjects).Set("_itemStoredEffect", Scene.Object("Stored Effect"))
                    .Set("_itemStoredEffectPosition", machineGo.transform).Set("objectInMachinePosition", machineGo.transform)
                    .Set("kidHandPosition", hand).Set("pipeMachineDoor", pipeDoor).Set("pipeMachineDoorJoint", h.PipeDoor)
                    .Set("pipeMachineCrank", crank).Set("pipeMachineCrankLimits", limits);
                var steam = EarlyLevelsScene.New(h.Machine, "steamParticles");
                foreach (var field in new[] { "steamParticleDoorClosed", "steamParticlePipe1", "steamParticlePipe2", "steamParticlePipe3", "steamParticlePipe4" })
                {
                    steam.Set(field, EarlyLevelsScene.Inactive(field));
                }
                var deposited = (LevelHub_Load.ImaginationEvent)h.Machine.Get("imaginationObject");
                deposited.kidClip = h.Rig.Player.GetComponent<Animation>().GetClip("Kid_PutInPipe");
                deposited.depositItemCollider = deposit;

                // The door buttons, under their covers.
                var buttonsGo = EarlyLevelsScene.Inactive("Door Buttons");
                h.Buttons = buttonsGo.AddComponent<LevelHub_DoorButtons>();
                h.Buttons.playerButton = HubButton("Player Button", 2f);
                h.Buttons.teddyButton = HubButton("Teddy Button", 4f);
                EarlyLevelsScene.New(h.Buttons, "audio");
                h.Machine.Set("_doorButtons", h.Buttons);

                foreach (var go in new[] { loaderGo, machineGo, buttonsGo })
                {
                    go.SetActive(true);
                }
                return h;
            }

            /// <summary>
            /// Teddy's first visit (LevelHub_Part01) with its trigger, a 2 m box at (0, 1, -6): the teddy
            /// (MonsterScene.Teddy, with its head look, the hand it holds things in and the follow that lets the kid carry
            /// it), the marks its path goes by (its spawn at the pipe at (-3, 0, 6), the deposit at x = 0, teddy's button
            /// at x = 4) and the toy it picks up 3 m from the trigger: a prop and the pose it is held in.
            /// </summary>
            public void TeddysFirstVisit()
            {
                Teddy = MonsterScene.Teddy(-3f, 6f);
                Teddy.gameObject.AddComponent<MotherHeadLook>();
                TeddyHand = Scene.Object("Teddy Hand", Teddy.transform);
                var follow = Scene.Add<LevelHub_TeddyFollow>("Teddy Follow");
                follow.teddyRB = Teddy.GetComponent<Rigidbody>();
                follow.teddyLocomotion = Teddy.GetComponent<AgentLocomotion>();
                follow.teddyBackMesh = Scene.Object("Teddy Back", Rig.Player.transform).AddComponent<SkinnedMeshRenderer>();

                Toy = MonsterScene.Point("Toy", -3f, -7f);
                InteractionScene.Prop("Toy Body", Toy.transform.position + Vector3.up * 0.1f, Vector3.one * 0.2f).transform.parent = Toy.transform;
                Scene.Object("Toy Held Pose", Toy.transform);

                var paths = Scene.Add<LevelHub_TeddyPaths>("Teddy Paths");
                paths.spawnAtPipe = MonsterScene.Point("Spawn At Pipe", -3f, 6f);
                paths.startMoveToPlank = MonsterScene.Point("Plank", -3f, 3f);
                paths.hexadoorLookatPos = MonsterScene.Point("Hexadoor Lookat", -4f, -2f);
                paths.depositLookat = Scene.Object("Deposit Lookat");
                paths.depositLookat.transform.position = new Vector3(0f, 2f, 3f);
                paths.depositFront = MonsterScene.Point("Deposit Front", -1f, 2f);
                paths.depositItemPos = MonsterScene.Point("Deposit Item", -1f, -1f);
                paths.depositItemCenter = Scene.Object("Deposit Center");
                paths.depositItemCenter.transform.position = new Vector3(0f, 1.1f, 0.45f);
                paths.teddyLookAtPipe = paths.depositLookat;
                paths.hexadoorFront = MonsterScene.Point("Hexadoor Front", 3f, 3f);
                paths.inFrontOfTeddyButton = MonsterScene.Point("In Front Of Teddy Button", 4f, -0.3f);
                paths.teddyButton = Buttons.teddyButton.gameObject;
                paths.playerButton = Buttons.playerButton.gameObject;

                DoorEffects = EarlyLevelsScene.Inactive("Door Teddy Effects");
                var part = EarlyLevelsScene.Zone<LevelHub_Part01>("Hub Part01", new Vector3(0f, 1f, -6f));
                part.Set("teddyHandPosition", TeddyHand).Set("agentLocomotion", follow.teddyLocomotion).Set("agentMecanim", Teddy)
                    .Set("headLookTeddy", Teddy.GetComponent<MotherHeadLook>()).Set("mainObjectPosition", Toy.transform).Set("teddypath", paths)
                    .Set("toyToPickUp", Toy).Set("hexadoorTriggerpoint", paths.hexadoorFront).Set("teddyfollow", follow).Set("hubLoad", Load)
                    .Set("inputMachine", Machine).Set("teddyBackMesh", follow.teddyBackMesh).Set("doorTeddyEffects", DoorEffects)
                    .Set("interactableMaterial", new Material(Shader.Find("Standard"))).Set("interactableGameobject", Bulb("Hexadoor Window"))
                    .Set("audioTeddyStrain", EarlyLevelsScene.Sound("Teddy Strain"));
                var audio = part.Get("audio");
                foreach (var field in audio.GetType().GetFields())
                {
                    if (field.FieldType == typeof(PlayerAudioSource))
                    {
                        field.SetValue(audio, EarlyLevelsScene.Sound(field.Name));
                    }
                    else if (field.FieldType == typeof(AmbiencePlayer))
                    {
                        field.SetValue(audio, EarlyLevelsScene.Ambience(field.Name, false));
                    }
                }
                audio.Set("audioZone", Scene.Object("Audio Zone"));
                part.gameObject.SetActive(true);
            }

            static HubButton HubButton(string name, float x)
            {
                var body = Button(name, x);
                body.gameObject.SetActive(false);
                var button = body.gameObject.AddComponent<HubButton>().Set("_hubButtonCover", Scene.Add<Animator>(name + " Cover"))
                    .Set("_audioOnPress", new PlayerAudioSource[0]).Set("_audioOnUnpress", new PlayerAudioSource[0])
                    .Set("_enabledOnActivated", new[] { Scene.Object(name + " Lamp") }).Set("_disabledOnActivated", new GameObject[0]);
                body.gameObject.SetActive(true);
                return button;
            }
        }

        /// <summary>
        /// The hub's imagination sphere at x = -6 through its manager: two imagination doors (hidden), the key
        /// (a body with a renderer, copied when it appears), the deposit pipe (ItemPipe and its particle
        /// attractor) and the teddy light's cone trigger, a 1 m box at the given position.
        /// </summary>
        public static ImaginationSphere Sphere(Vector3 coneAt)
        {
            var sphereBody = Button("Imagination Sphere", -6f);
            sphereBody.gameObject.SetActive(false);
            var sphere = sphereBody.gameObject.AddComponent<ImaginationSphere>();
            sphere.onSummonKeyParticles = Scene.Add<ParticleSystem>("On Summon Key");
            var doors = new List<GameObject>();
            for (int i = 0; i < 2; i++)
            {
                var door = Bulb("Imagination Door " + i).gameObject;
                door.SetActive(false);
                doors.Add(door);
            }
            var key = Levels34Scene.Target("Imagination Key", new Vector3(0f, -50f, 0f));
            Bulb("Key Mesh", key.transform);
            var pipeGo = EarlyLevelsScene.Inactive("Deposit Pipe");
            pipeGo.AddComponent<ParticleAttractor>().emitter = Scene.Add<ParticleSystem>("Pipe Particles");
            pipeGo.AddComponent<ItemPipe>();
            pipeGo.SetActive(true);
            var cone = EarlyLevelsScene.Zone<ConeTrigger>("Teddy Light Cone", coneAt, 1f);
            cone.gameObject.SetActive(true);
            var managerGo = EarlyLevelsScene.Inactive("Imagination Sphere Manager");
            var manager = managerGo.AddComponent<ImaginationSphereManager>();
            manager.Set("sphere", sphere).Set("attractor", sphereBody.gameObject.AddComponent<ParticleAttractor>())
                .Set("summonedKeyParticles", Scene.Add<ParticleSystem>("Summoned Key")).Set("teddyLightTrigger", cone)
                .Set("events", new List<ImaginationSphereManager.ImaginationSphereEvent> { new ImaginationSphereManager.ImaginationSphereEvent
                {
                    imaginationKeyObject = key.gameObject, depositPipe = pipeGo, imaginationObjects = doors,
                } });
            managerGo.SetActive(true);
            sphereBody.gameObject.SetActive(true);
            return sphere;
        }

        /// <summary>
        /// The bonus level as LevelDLCSerialization holds it: the basement doll event (its trigger around the
        /// player's start, the doll at x = 0, a lamp it lights when solved, a light the level turns on after the
        /// basement), the other four doll events standing idle
        /// (disabled), the basement's mood switcher (a scary and a cozy light), the area manager and the loader.
        /// </summary>
        public sealed class DollHouse
        {
            public PlayerRig Rig;
            public LevelDLCSerialization Saver;
            public LevelDLC_Event_Doll_Basement Basement;
            public Rigidbody Doll;
            public GameObject SolvedLamp, AfterBasement;
            public Light Scary, Cozy;

            public static DollHouse Build()
            {
                var d = new DollHouse();
                d.Rig = EarlyLevelsScene.Level(LevelNameConverter.LevelDlcName);
                Scene.Add<AreaObjectsManager>("Areas");
                IdleEvent<LevelDLC_Event_Doll_Attic>("Event Doll Attic", null);
                IdleEvent<LevelDLC_Event_Doll_Kidroom>("Event Doll Kidroom", null);
                IdleEvent<LevelDLC_Event_Doll_Kitchen>("Event Doll Kitchen", "Event Objects/Kitchen Icicles");
                IdleEvent<LevelDLC_Event_Doll_Livingroom>("Event Doll Livingroom", "Event Objects/Icicles");

                d.Doll = Button("Basement Doll", 0f);
                d.SolvedLamp = EarlyLevelsScene.Inactive("Basement Lamp");
                d.AfterBasement = EarlyLevelsScene.Inactive("Stairs Light");
                d.Basement = EarlyLevelsScene.Zone<LevelDLC_Event_Doll_Basement>("Event Doll Basement", new Vector3(0f, 1f, -0.5f), 1.5f)
                    .Set("doll", d.Doll).Set("gameobjectsToEnableOnEventComplete", new[] { d.SolvedLamp });

                var moodGo = EarlyLevelsScene.Inactive("Basement Mood");
                var mood = moodGo.AddComponent<LevelDLC_Mood_Switcher>();
                mood.thisRoomType = LevelDLCSerialization.RoomType.Basement;
                d.Scary = Scene.Add<Light>("Scary Light", Scene.Object("Scary Lights").transform);
                d.Cozy = Scene.Add<Light>("Cozy Light", Scene.Object("Cozy Lights").transform);
                mood.scaryState = new LevelDLC_Mood_Switcher.State { lights = new List<Light> { d.Scary } };
                mood.cozyState = new LevelDLC_Mood_Switcher.State { lights = new List<Light> { d.Cozy } };
                mood.Set("audioHeatwave", EarlyLevelsScene.Sound("Heatwave")).Set("audioHeatamb", EarlyLevelsScene.Sound("Heat ambience"));

                var saverGo = EarlyLevelsScene.Inactive("DLC Serialization");
                d.Saver = saverGo.AddComponent<LevelDLCSerialization>();
                foreach (var field in new[] { "objectsToEnableAfterAttic", "objectsToEnableAfterKidroom", "objectsToEnableAfterKitchen", "objectsToEnableAfterLivingroom" })
                {
                    d.Saver.Set(field, new GameObject[0]);
                }
                d.Saver.Set("objectsToEnableAfterBasement", new[] { d.AfterBasement });
                foreach (var go in new[] { d.Basement.gameObject, moodGo, saverGo })
                {
                    go.SetActive(true);
                }
                return d;
            }

            /// <summary>
            /// The bonus level's ending in the room at (0, 0, 5): the bunny doll to click at x = 0 (on its stand,
            /// with its sobbing beside it), the mother who carries the kid away for her "Ending" clip of 4 s, the
            /// snow and the fade, then the credits a second later.
            /// </summary>
            public static LevelDLC_Event_Ending Ending(PlayerRig rig)
            {
                rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("DLCending", 4f), "DLCending");
                var stand = Scene.Object("Bunny Stand");
                var bunny = Button("Bunny Doll", 0f);
                bunny.transform.parent = stand.transform;
                bunny.gameObject.AddComponent<Animator>();
                var sob = EarlyLevelsScene.Zone<LevelDLC_Event_Ending_Bunny_Sob>("Bunny Sob", new Vector3(0f, 1f, 20f));
                sob._bunnySob = EarlyLevelsScene.Sound("Sob");
                sob._bunnyCold = EarlyLevelsScene.Sound("Cold");
                sob.gameObject.SetActive(true);
                var mom = EarlyLevelsScene.Clips("Mom", "Ending");
                mom.GetClip("Ending").length = 4f;
                mom.gameObject.SetActive(false);
                var ending = EarlyLevelsScene.Zone<LevelDLC_Event_Ending>("Ending", new Vector3(0f, 1f, 5f), 4f);
                ending.Set("bunnyDoll", bunny).Set("momEndingAnimation", mom).Set("momEndingAnimationKidParent", Scene.Object("Kid Attach", mom.transform).transform)
                    .Set("snowParticleSystemFollowingPlayer", Scene.Add<ParticleSystem>("Snow")).Set("snowParticleSystemAttachedToCamera", Scene.Add<ParticleSystem>("Camera Snow"))
                    .Set("particleSystemsToStopWhenPlayerIsOutside", new ParticleSystem[0]).Set("objectsFollowingPlayerInSnowyIntro", Scene.Object("Snowy Intro").transform)
                    .Set("endingDirectionalLight", Scene.Add<Light>("Ending Light")).Set("momEndOrientation", Scene.Object("Mom End").transform)
                    .Set("momEndPositionY", Scene.Object("Mom End Y").transform).Set("blackPlaneForCameraFadeout", Bulb("Black Plane"))
                    .Set("timeBeforeFadeout", 3f).Set("waitBeforeLoadingLevel", 1f).Set("_bunnySob", sob);
                var audios = (LevelDLC_Event_Ending.AudioStuff)ending.Get("audios");
                audios.ambOff01 = EarlyLevelsScene.Sound("Amb 1");
                audios.ambOff02 = EarlyLevelsScene.Sound("Amb 2");
                audios.musicChords = EarlyLevelsScene.Sound("Chords");
                audios.musicMelody = EarlyLevelsScene.Sound("Melody");
                audios.momEnding = EarlyLevelsScene.Sound("Mom");
                audios.momEndingNorwegian = EarlyLevelsScene.Sound("Mom Norwegian");
                ending.gameObject.SetActive(true);
                return ending;
            }

            static void IdleEvent<T>(string name, string icicles) where T : Behaviour
            {
                var go = EarlyLevelsScene.Inactive(name);
                if (icicles != null)
                {
                    Scene.Object(icicles.Split('/')[1], Scene.Object(icicles.Split('/')[0], go.transform).transform);
                }
                go.AddComponent<T>().enabled = false;
                go.SetActive(true);
            }
        }

        /// <summary>Puts the player at (x, 0, 0), facing the part there, and clicks it.</summary>
        public static void ClickAt(PlayerRig rig, float x)
        {
            EarlyLevelsScene.WalkTo(rig, new Vector3(x, 0f, 0f));
            EarlyLevelsScene.Click();
        }
    }
}
