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

        /// <summary>An Animation holding the named clips, each 1 s long.</summary>
        public static Animation Animation(string name, params string[] clips)
        {
            var animation = Scene.Add<Animation>(name);
            foreach (var clip in clips)
            {
                animation.AddClip(PlayerRig.Clip(clip, 1f), clip);
            }
            animation.clip = animation.GetClip(clips[0]);
            return animation;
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
        /// (x = 0), the piston machine with its pistons, socket and lever, and the elevator (out of order until
        /// the panel enables it) with its lever (x = 5) that takes it down one floor.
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
                f.Elevator.Set("elevatorAnimation", Animation("Elevator Animation", "Stopped", "Active")).Set("door", door)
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
                    var piston = Animation("Piston" + i, "PistonIdle", "PistonStomp Fast", "PistonStomp");
                    foreach (var clip in new[] { "PistonIdle", "PistonStomp Fast", "PistonStomp" })
                    {
                        piston.GetClip(clip).wrapMode = WrapMode.Loop;
                    }
                    f.PistonAnimations.Add(piston);
                }
                var plug = InteractionScene.Prop("Plug", new Vector3(-10f, 1f, -5f), Vector3.one * 0.2f);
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

        /// <summary>Puts the player at (x, 0, 0), facing the part there, and clicks it.</summary>
        public static void ClickAt(PlayerRig rig, float x)
        {
            EarlyLevelsScene.WalkTo(rig, new Vector3(x, 0f, 0f));
            EarlyLevelsScene.Click();
        }
    }
}
