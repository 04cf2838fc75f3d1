/*
 * Builds level 03 and 04 test scenes on top of EarlyLevelsScene's level. Level swaps the scene's
 * Inventory object for an InventoryVisualization wheel on the player; Mansion.Build and
 * HeapLevel.Build then add each level's event components, checkpoints and loader.
 * TakeFromInventory and LoadLastCheckpoint drive the inventory and the pause menu. The puzzle, the
 * saver and both loaders are added to inactive objects, wired with Set and only then activated.
 * Each loader is built last because its fields point at objects made before it. Pickups and slots
 * sit within reach of the player at the origin, while the slides, wing-end checkpoints and endless
 * drawer are about 15 units away.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Levels 03 and 04 as their scenes hold the parts their loaders, the saver and their events use, on
    /// EarlyLevelsScene's level; the inventory wheel items are selected with; the pause menu's reload.
    /// </summary>
    public static class Levels34Scene
    {
        /// <summary>EarlyLevelsScene's level with a working inventory: a model per kind and the wheel on the player.</summary>
        public static PlayerRig Level(string level, params InventoryItem[] kinds)
        {
            var rig = EarlyLevelsScene.Level(level);
            // DestroyImmediate removes the earlier Inventory object at once instead of at the end
            // of the frame, so it is already gone when the wheel and its parts are added below.
            Object.DestroyImmediate(GameObject.Find("Inventory"));
            var wheel = rig.Player.AddComponent<InventoryVisualization>();
            // Each of the five sound fields gets its own source, parented to the player.
            foreach (var sound in new[] { "tryOpenEmptyInventorySound", "inventoryOpened", "inventoryClosed", "inventoryItemScroll", "inventoryItemSelected" })
            {
                wheel.Set(sound, PlayerRig.Sound(sound, rig.Player.transform));
            }
            Scene.Add<ParticleSystem>("Highlight", Scene.Object("Inventory Highlighter").transform);
            Scene.Add<Light>("Inventory Item Light");
            // Both inventory cameras are children of the rig's transform and are handed to the rig
            // as GameObjects, not as Camera components.
            rig.Rig.InventoryCameraRight = Scene.Add<Camera>("Inventory Camera Right", rig.Rig.transform).gameObject;
            rig.Rig.InventoryCameraLeft = Scene.Add<Camera>("Inventory Camera Left", rig.Rig.transform).gameObject;
            // The inventory is stocked only after the wheel, its sounds and its cameras exist,
            // holding just the kinds passed in.
            InteractionScene.Inventory(kinds);
            return rig;
        }

        /// <summary>Opens the inventory with its key and takes the first item (the last one picked up) in hand.</summary>
        public static void TakeFromInventory()
        {
            Driver.PressKey(KeyCode.Tab);
            // Two frames let the wheel open before the click picks its first item.
            Driver.Step(2);
            EarlyLevelsScene.Click();
        }

        /// <summary>The pause menu's "Load Last Checkpoint": the saved level is loaded again and build makes its scene.</summary>
        public static void LoadLastCheckpoint(System.Action build)
        {
            // The handler is added before the button is pressed so it sees the reload. It is never
            // removed, so build also runs on every later scene load in the same test.
            SceneManager.sceneLoaded += (scene, mode) => build();
            MenuScene.OpenPauseMenu();
            Driver.PressGuiButton("Load Last Checkpoint");
            // One second of frames gives the reload and the rebuilt scene time to settle before
            // the caller checks anything.
            Driver.Run(1f);
        }

        /// <summary>
        /// A bare MeshRenderer at a point, used for the roots, the paintings and the hidden puzzle
        /// pieces; pass enabled false to start it hidden.
        /// </summary>
        public static MeshRenderer Renderer(string name, Vector3 at, bool enabled = true)
        {
            var renderer = Scene.Add<MeshRenderer>(name);
            renderer.transform.position = at;
            renderer.enabled = enabled;
            return renderer;
        }

        /// <summary>A kinematic 0.2 m box body on the given layer.</summary>
        public static Rigidbody Target(string name, Vector3 at, int layer = 0)
        {
            var go = Scene.Object(name);
            go.layer = layer;
            go.transform.position = at;
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            // The body comes back through GetComponent because the AddComponent result above is
            // used only to set isKinematic.
            return go.GetComponent<Rigidbody>();
        }

        public static SavableCheckpoint Checkpoint(CheckpointIdentifier id, Vector3 at)
        {
            // The object name carries the identifier, and the identifier field is set before the
            // object is activated.
            var checkpoint = EarlyLevelsScene.Zone<SavableCheckpoint>("Checkpoint_Saved " + id, at);
            checkpoint.checkpointIdentifier = id;
            checkpoint.gameObject.SetActive(true);
            return checkpoint;
        }

        /// <summary>The spawn points a loader's Reset makes under it, named as their fields.</summary>
        static void SpawnPoints(Component loader, params string[] fields)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                var point = Scene.Object(fields[i], loader.transform);
                // Points are spread 2.5 apart along x at z 15, all facing +x. The nine mansion
                // fields therefore run from x -10 to x 10, and the five level 04 fields from x -10
                // to x 0.
                point.transform.position = new Vector3(-10f + 2.5f * i, 0f, 15f);
                point.transform.eulerAngles = new Vector3(0f, 90f, 0f);
                // The loader's field of the same name receives the point's transform.
                loader.Set(fields[i], point.transform);
            }
        }

        /// <summary>Level 03, the mansion: its loader, the puzzle with two pieces, the wing paintings and their faders.</summary>
        public sealed class Mansion
        {
            public PlayerRig Rig;
            public Level03Loader Loader;
            public Level03Event_Puzzle Puzzle;
            public Level03Event_Puzzle.Item Left, Right;
            public MeshRenderer LeftRoots, RightRoots, LeftPainting, RightPainting;
            public Level03Event_PaintingFade LeftFader;
            public GameObject StartSlide;
            public SavableCheckpoint LeftWingEnd, RightWingEnd;

            /// <summary>
            /// The player at the origin looking along z: the left-wing piece lies before it at z 0.3 with its slot behind
            /// it at z 0.55, both in reach; the right-wing piece and slot likewise at x 3. The left painting's fader is a
            /// zone at z -4.
            /// </summary>
            public static Mansion Build()
            {
                var m = new Mansion();
                m.Rig = Level("Level03", InventoryItem.Level3LeftWingPickup, InventoryItem.Level3RightWingPickup);
                // A one-second Kid_Slide clip is added to the player's Animation so the level can
                // play it.
                m.Rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_Slide", 1f), "Kid_Slide");
                Scene.Add<AreaObjectsManager>("Areas");
                // The puzzle object stays inactive until every field below is set.
                var go = EarlyLevelsScene.Inactive("Puzzle");
                m.Puzzle = go.AddComponent<Level03Event_Puzzle>();
                // Each piece's pickup lies 0.25 in front of its slot, so the left pickup is at (0,
                // 1.1, 0.3) and the right one at (3, 1.1, 0.3).
                m.Left = m.Piece(InventoryItem.Level3LeftWingPickup, new Vector3(0f, 1.1f, 0.55f));
                m.Right = m.Piece(InventoryItem.Level3RightWingPickup, new Vector3(3f, 1.1f, 0.55f));
                m.LeftRoots = Renderer("Roots left", new Vector3(0f, 0f, 5f));
                m.RightRoots = Renderer("Roots right", new Vector3(3f, 0f, 5f));
                m.Puzzle.Set("puzzlePieces", new List<Level03Event_Puzzle.Item> { m.Left, m.Right });
                // Set returns the component, which lets the three roots renderers be chained. The
                // library roots get an unnamed renderer at the origin.
                m.Puzzle.Set("rootsLeft", m.LeftRoots).Set("rootsRight", m.RightRoots).Set("rootsLibrary", Renderer("Roots library", Vector3.zero));
                foreach (var field in new[] { "lightRootsLeft", "lightRootsRight", "lightRootsCenter" })
                {
                    // Each light field gets its own object with a Light_Roots clip.
                    m.Puzzle.Set(field, EarlyLevelsScene.Clips(field, "Light_Roots"));
                }
                foreach (var field in new[] { "audioRoots", "audioRootsLeft", "audioRootsRight", "audioMother", "audioPuzzle" })
                {
                    m.Puzzle.Set(field, EarlyLevelsScene.Sound(field));
                }
                // The kid-room air duct door is locked with a key and placed far off at (-15, 0.5,
                // 15).
                m.Puzzle.Set("kidRoomAirduct", EarlyLevelsScene.Door("Kid room air duct", new Vector3(-15f, 0.5f, 15f), lockedWithKey: true));
                go.SetActive(true);

                m.LeftPainting = Renderer("03_LeftWing_Painting_Canvas", new Vector3(0f, 1f, -6f));
                m.RightPainting = Renderer("03_RightWing_Painting_Canvas", new Vector3(6f, 1f, -6f));
                // Only the left fader is kept on the Mansion; the right one is passed only to the
                // loader.
                m.LeftFader = m.Fader("LeftWing Painting Trigger 1", new Vector3(0f, 1f, -4f), m.LeftPainting);
                var rightFader = m.Fader("RightWing Painting Trigger 1", new Vector3(6f, 1f, -4f), m.RightPainting);
                // The start slide is a one-unit zone far from the player.
                m.StartSlide = EarlyLevelsScene.Zone<Level02Event_Slide>("Start slide", new Vector3(-15f, 1f, -15f), 1f).gameObject;
                m.StartSlide.SetActive(true);
                // The two wing-end checkpoints are 15 units either side of the origin on x.
                m.LeftWingEnd = Checkpoint(CheckpointIdentifier.Level03LeftWingEnd, new Vector3(-15f, 1f, 0f));
                m.RightWingEnd = Checkpoint(CheckpointIdentifier.Level03RightWingEnd, new Vector3(15f, 1f, 0f));

                // The loader comes last because every field it gets points at an object built
                // above.
                go = EarlyLevelsScene.Inactive("Level03 Loader");
                m.Loader = go.AddComponent<Level03Loader>();
                m.Loader.Set("startSlide", m.StartSlide.GetComponent<Level02Event_Slide>()).Set("puzzleEvent", m.Puzzle);
                m.Loader.Set("leftWingPaintingFaders", new[] { m.LeftFader }).Set("rightWingPaintingFaders", new[] { rightFader });
                // The library wing gets an empty fader array and an unnamed painting at the
                // origin.
                m.Loader.Set("libraryWingPaintingFaders", new Level03Event_PaintingFade[0]);
                m.Loader.Set("leftWingPainting", m.LeftPainting).Set("rightWingPainting", m.RightPainting).Set("libraryWingPainting", Renderer("Library painting", Vector3.zero));
                m.Loader.Set("leftWingEnd", m.LeftWingEnd).Set("rightWingEnd", m.RightWingEnd);
                SpawnPoints(m.Loader, "leftWingStartSpawnPoint", "leftWingMidSpawnPoint", "leftWingEndSpawnPoint", "rightWingStartSpawnPoint",
                    "wellSpawnPoint", "hydaIslandSpawnPoint", "rightWingEndSpawnPoint", "libraryStartSpawnPoint", "libraryEndSpawnPoint");
                // The spawn points exist before activation, so the loader sees its fields filled
                // when it becomes active.
                go.SetActive(true);
                return m;
            }

            /// <summary>A puzzle piece: its slot body (kinematic, layer 13), the missing piece shown when placed, its pickup.</summary>
            Level03Event_Puzzle.Item Piece(InventoryItem kind, Vector3 slot)
            {
                // The pickup is a 0.2-unit kinematic box named after the item kind, holding a zero
                // camera shake.
                var pickup = Target(kind + " pickup", slot - new Vector3(0f, 0f, 0.25f)).gameObject.AddComponent<ClickableInventoryItem>();
                pickup.itemIdentifier = kind;
                pickup.Set("cameraShake", new CameraShake.CameraShakeData(0f, 0f, 0f));
                var portal = Scene.Add<OcclusionPortal>(kind + " portal");
                // The portal starts closed.
                portal.open = false;
                // The missing piece renderer starts disabled at the slot. The slot is a layer 13
                // body, and the roots collider to disable sits 4 further along z, at z 4.55.
                return new Level03Event_Puzzle.Item
                {
                    itemType = kind,
                    missingPuzzlePiece = Renderer(kind + " piece", slot, false),
                    clickableObjectForPlacing = Target(kind + " slot", slot, 13),
                    collidersToDisable = new Collider[] { Target(kind + " roots", slot + new Vector3(0f, 0f, 4f)).GetComponent<Collider>() },
                    itemInWorld = pickup,
                    occlusionPortal = portal,
                };
            }

            Level03Event_PaintingFade Fader(string name, Vector3 at, MeshRenderer painting)
            {
                // The fader is a zone that holds the painting renderer it works on and is
                // activated once that field is set.
                var fader = EarlyLevelsScene.Zone<Level03Event_PaintingFade>(name, at);
                fader.Set("paintingMeshRenderer", painting);
                fader.gameObject.SetActive(true);
                return fader;
            }
        }

        /// <summary>
        /// Level 04: its loader and saver, the moon- and star-key doors, the moon key in its bottle, the endless drawer
        /// (its first blocker at (-12, 12), the trigger the player leaves it by at (-8, -8)), the objects the loader
        /// hides, and the moon-key room's checkpoint at z -4.
        /// </summary>
        public sealed class HeapLevel
        {
            public PlayerRig Rig;
            public Level04Loader Loader;
            public Level04Saver Saver;
            public DoorBehaviour MoonDoor, StarDoor;
            public EndlessDrawerAnimated Drawer;
            public GameObject MoonKeyBottle, MoonDoorKeyPart, FirstBlocker, DrawerBottle, PoltergeistEvent;

            /// <summary>The player at the origin looking along z: the moon key at z 0.3, the moon door behind it at z 0.55.</summary>
            public static HeapLevel Build()
            {
                var l = new HeapLevel();
                l.Rig = Level("Level04", InventoryItem.Level4MoonShapedKey);
                // The same one-second Kid_Slide clip as in level 03 goes on the player's
                // Animation.
                l.Rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_Slide", 1f), "Kid_Slide");
                Scene.Add<AreaObjectsManager>("Areas");
                // The moon door stands in reach at (0, 1, 0.55); the star door is 6 along x and
                // needs the yellow star key, which this level's inventory does not hold.
                l.MoonDoor = l.KeyDoor("04_Door_Moon", new Vector3(0f, 1f, 0.55f), InventoryItem.Level4MoonShapedKey);
                l.StarDoor = l.KeyDoor("04_Door_Star", new Vector3(6f, 1f, 0.55f), InventoryItem.Level4YellowStarShapedKey);
                l.MoonKeyBottle = Scene.Object("04_Bottle_Moon");
                var key = Target("04_Key_Moon", new Vector3(0f, 1.1f, 0.3f)).gameObject.AddComponent<ClickableInventoryItem>();
                // Assigning transform.parent keeps the key's world position, so it stays at z 0.3
                // inside the bottle.
                key.transform.parent = l.MoonKeyBottle.transform;
                key.itemIdentifier = InventoryItem.Level4MoonShapedKey;
                key.Set("cameraShake", new CameraShake.CameraShakeData(0f, 0f, 0f));
                // The moon door's key part starts inactive.
                l.MoonDoorKeyPart = EarlyLevelsScene.Inactive("MoonDoor_06");
                l.DrawerBottle = Scene.Object("04_Bottle_02_HeapSpawn NO HEAP SPAWN");
                l.PoltergeistEvent = Scene.Object("Event PostIntro Room 1");

                // The saver gets the ClickableLockedDoor of each door and auto-saves when doors
                // open. It is activated before the hallway, slide, checkpoint and loader exist.
                var go = EarlyLevelsScene.Inactive("Saver");
                l.Saver = go.AddComponent<Level04Saver>();
                l.Saver.Set("moonDoor", l.MoonDoor.GetComponent<ClickableLockedDoor>()).Set("starDoor", l.StarDoor.GetComponent<ClickableLockedDoor>());
                l.Saver.Set("autoSaveWhenOpeningDoors", true);
                go.SetActive(true);

                // The hallway event holds the hallways from before and after the star key pickup
                // and no occlusion portals.
                var hallway = EarlyLevelsScene.Zone<Level04_KitchenEvent_MoveHallway>("Move hallway", new Vector3(15f, 1f, -15f), 1f);
                hallway.Set("prePerspectiveRoomHallway", Scene.Object("Hallway PRE Star Key Pickup").transform);
                hallway.Set("postPerspectiveRoomHallway", Scene.Object("Hallway POST Star Key Pickup").transform);
                hallway.Set("occlusionPortals", new OcclusionPortal[0]);
                hallway.gameObject.SetActive(true);
                var slide = EarlyLevelsScene.Zone<Level02Event_Slide>("Start slide", new Vector3(-15f, 1f, -15f), 1f);
                slide.gameObject.SetActive(true);
                // The moon-key room checkpoint at z -4 is not kept on the HeapLevel.
                Checkpoint(CheckpointIdentifier.Level04MoonKeyRoom, new Vector3(0f, 1f, -4f));

                go = EarlyLevelsScene.Inactive("Level04 Loader");
                l.Loader = go.AddComponent<Level04Loader>();
                // The drawer is built before the loader's fields are set, and that also fills
                // FirstBlocker.
                l.Drawer = l.EndlessDrawer();
                l.Loader.Set("startSlide", slide).Set("endlessDrawer", l.Drawer).Set("moveHallwayEvent", hallway);
                l.Loader.Set("postIntroRoom1PoltergeistEvent", l.PoltergeistEvent).Set("endlessDrawerBottle", l.DrawerBottle);
                l.Loader.Set("starKeyBottle", Scene.Object("04_Bottle_Star")).Set("moonKeyBottle", l.MoonKeyBottle);
                l.Loader.Set("moonDoor", l.MoonDoor).Set("moonDoorKeyPart", l.MoonDoorKeyPart);
                // Five spawn points, at x -10 through 0 along z 15.
                SpawnPoints(l.Loader, "afterFirstEndlessDrawerSpawnPoint", "introRoom1SpawnPoint", "moonKeyRoomSpawnPoint",
                    "afterEndlessDrawerSpawnPoint", "afterKitchenSpawnPoint");
                go.SetActive(true);
                return l;
            }

            DoorBehaviour KeyDoor(string name, Vector3 at, InventoryItem key)
            {
                // The door is locked with a key and also gets a ClickableLockedDoor that opens
                // with the given item and has nothing to enable or disable on unlock.
                var door = EarlyLevelsScene.Door(name, at, lockedWithKey: true);
                door.gameObject.AddComponent<ClickableLockedDoor>().Set("itemToUnlockDoor", key)
                    .Set("gameObjectsToEnableOnUnlock", new GameObject[0]).Set("gameObjectsToDisableOnUnlock", new GameObject[0]);
                return door;
            }

            /// <summary>The animated endless drawer far off, with its clips, blockers and triggers, in its setup's hierarchy.</summary>
            EndlessDrawerAnimated EndlessDrawer()
            {
                // The setup is nested under the area object, and the drawer is moved under the
                // setup after its zone is made.
                var setup = Scene.Object("Endless drawer setup", Scene.Object("Endless drawer area").transform);
                var drawer = EarlyLevelsScene.Zone<EndlessDrawerAnimated>("Endless drawer", new Vector3(-15f, 1f, 15f), 1f);
                drawer.transform.parent = setup.transform;
                var animation = drawer.gameObject.AddComponent<Animation>();
                foreach (var clip in new[] { "Smash_1", "Smash_2", "Smash_3", "Retract_1", "Retract_2", "Retract_3", "Retract_Final", "Extend_1", "Extend_2" })
                {
                    // Nine clips of half a second each, named Endless_Drawer_ plus the suffix.
                    animation.AddClip(PlayerRig.Clip("Endless_Drawer_" + clip, 0.5f), "Endless_Drawer_" + clip);
                }
                // The first blocker is a kinematic body at (-12, 1, 12) with an UnlockWhenRemoved
                // trigger on the same spot that holds that body.
                var blocker = Target("First blocker", new Vector3(-12f, 1f, 12f));
                FirstBlocker = blocker.gameObject;
                var firstBlocker = EarlyLevelsScene.Zone<UnlockWhenRemoved>("First blocker trigger", blocker.position, 1f).Set("blockingRigidbody", blocker);
                firstBlocker.gameObject.SetActive(true);
                // The retract trigger is a PhysicsEventForwarder zone at (-8, 1, -8), made with
                // the zone's default size.
                var retract = EarlyLevelsScene.Zone<PhysicsEventForwarder>("Retract trigger", new Vector3(-8f, 1f, -8f));
                retract.gameObject.SetActive(true);
                drawer.Set("retractDrawerTrigger", retract).Set("firstBlocker", firstBlocker);
                drawer.Set("secondBlocker", Scene.Add<BetterTrigger>("Second blocker")).Set("secondBlockerPlayerTrigger", Scene.Add<BetterTrigger>("Second blocker player trigger"));
                // FirstBlocker is assigned above before it is handed to the drawer here.
                drawer.Set("secondBlockerDoor", Target("Second blocker door", new Vector3(-15f, 1f, 18f))).Set("firstBlockerGO", FirstBlocker);
                // Both particle system lists are empty and the smash camera shake is zero.
                drawer.Set("firstBlockerParticleSystems", new ParticleSystem[0]).Set("secondBlockerParticleSystems", new ParticleSystem[0]);
                drawer.Set("smashCameraShake", new CameraShake.CameraShakeData(0f, 0f, 0f));
                foreach (var sound in new[] { "audioSmash", "audioPiano", "audioExtendMusicalMadness" })
                {
                    drawer.Set(sound, EarlyLevelsScene.Sound(sound));
                }
                // The drawer is activated only after all its fields, clips and sounds are set.
                drawer.gameObject.SetActive(true);
                return drawer;
            }
        }
    }
}
