/*
 * Tests the second level: fetching owls into the basket, with saving and reloading at the seesaw
 * checkpoint, plus the slide, the coloured drawers, the shed lock event and the walking kids.
 * Playground.Build wires the seesaw, the saver, the loader and the shed, gate, maze and branch
 * parts the loader restores. Fetch and PutInBasket move the player and click, States reads the
 * seesaw's serialized owl states, and SavedOwls reads the saved game. LoadLastCheckpoint gets a
 * callback that rebuilds the playground into p, so every check after a reload reads the rebuilt
 * objects.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using OwlState = Level02Event_Seesaw.OwlState;

namespace Game.Tests
{
    public class J28_Level02Tests : EngineTest
    {
        /// <summary>
        /// Walking the player here is expected to record Level02NearSeesaw as the current
        /// checkpoint.
        /// </summary>
        static readonly Vector3 SeesawCheckpoint = new Vector3(0f, 1f, -6f);

        /// <summary>
        /// The playground: the player at the origin looking along z at the seesaw's basket (in reach); the six owls
        /// before it at x 3, 6 … 18 (tunnel, sandbox, shed, playground, tree chest, maze); the shed, gate, maze and
        /// branch parts the loader completes; the starting slide; the loader, the saver and the seesaw checkpoint.
        /// </summary>
        sealed class Playground
        {
            public PlayerRig Rig;
            public Level02Loader Loader;
            public Level02Event_Seesaw Seesaw;
            /// <summary>
            /// Index order is tunnel, sandbox, shed, playground, tree chest, maze; owl i stands at
            /// x 3 * (i + 1).
            /// </summary>
            public ClickableInventoryItem[] Owls = new ClickableInventoryItem[6];
            public GameObject[] InBasket = new GameObject[6];
            public GameObject Blocker, LightingDay, StartSlide;
            public DoorBehaviour Gate;
            public Collider Branch;

            public static Playground Build()
            {
                var p = new Playground();
                p.Rig = Levels34Scene.Level("Level02", InventoryItem.Level2Owl);
                p.Rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_Slide", 1f), "Kid_Slide");
                // The field names are built as "twoOwlPrefab" through "sixOwlPrefab".
                foreach (var count in new[] { "two", "three", "four", "five", "six" })
                {
                    p.Rig.Player.GetComponent<InventoryVisualization>().Set(count + "OwlPrefab", Scene.Object(count + " owls model"));
                }
                p.LightingDay = Scene.Object("Lighting Day");
                Scene.Object("Kid SLide start");
                Scene.Add<AreaObjectsManager>("Areas");

                // The basket at (0, 1.1, 0.45) is clickable from the origin, where PutInBasket
                // stands.
                var basket = Levels34Scene.Target("Seesaw", new Vector3(0f, 1.1f, 0.45f));
                // The basket's centre of mass is moved 3 m along x.
                basket.gameObject.AddComponent<ChangeCenterOfMass>().localCenterOfMass = new Vector3(3f, 0f, 0f);
                var owls = new Level02Event_Seesaw.Owls();
                var all = new[] { owls.tunnelCarouselOwl, owls.sandBoxOwl, owls.shedOwl, owls.playgroundCarouselOwl, owls.treeChestOwl, owls.mazeOwl };
                for (int i = 0; i < 6; i++)
                {
                    // Owl 2, for instance, stands at (9, 1.1, 0.4), just in front of Fetch's
                    // standing spot at (9, 0, 0).
                    var owl = Levels34Scene.Target("Owl " + i, new Vector3(3f * (i + 1), 1.1f, 0.4f)).gameObject.AddComponent<ClickableInventoryItem>();
                    owl.itemIdentifier = InventoryItem.Level2Owl;
                    owl.Set("cameraShake", new CameraShake.CameraShakeData(0f, 0f, 0f));
                    // Wires owl entry i to its clickable item and its in-basket object, and keeps
                    // both in the Playground arrays.
                    all[i].clickableItem = p.Owls[i] = owl;
                    all[i].objectInBasket = p.InBasket[i] = Scene.Object("Owl in basket " + i);
                }
                p.Blocker = Scene.Object("Basket blocker");
                var go = EarlyLevelsScene.Inactive("Seesaw event");
                p.Seesaw = go.AddComponent<Level02Event_Seesaw>();
                p.Seesaw.Set("owls", owls).Set("seesawRB", basket).Set("seesawBasket", new[] { basket.GetComponent<Collider>() });
                p.Seesaw.Set("initialCenterOfMass", basket.GetComponent<ChangeCenterOfMass>()).Set("blocker", p.Blocker);
                // The counterweight zone is far off at z 20, so walking around the playground does
                // not reach it.
                p.Seesaw.Set("counterWeight", EarlyLevelsScene.Zone<Level02Event_Seesaw_Counterweight>("Counterweight", new Vector3(0f, 1f, 20f)));
                p.Seesaw.Set("audioEventClear", EarlyLevelsScene.Sound("Clear")).Set("placeOwl", EarlyLevelsScene.Sound("Place owl"));
                go.SetActive(true);
                go = EarlyLevelsScene.Inactive("Saver");
                go.AddComponent<Level02Saver>().Set("seesawEvent", p.Seesaw);
                go.SetActive(true);

                go = EarlyLevelsScene.Inactive("Shed event");
                var shed = go.AddComponent<Level02EventShedLock>();
                // The shed event's pickup is owl 2, the shed owl, behind a key-locked door.
                shed.Set("pickupObject", p.Owls[2]).Set("shedDoor", EarlyLevelsScene.Door("Shed door", new Vector3(-20f, 1f, 0f), lockedWithKey: true).gameObject);
                shed.Set("shiftAmbienceFadeIn", EarlyLevelsScene.Ambience("Night", false)).Set("shiftAmbienceFadeIn2", EarlyLevelsScene.Ambience("Night 2", false));
                shed.Set("openDoorAudio", EarlyLevelsScene.Sound("Shed opens"));
                go.SetActive(true);
                // Starts locked; after a reload at the seesaw checkpoint the test expects the gate
                // unlocked.
                p.Gate = EarlyLevelsScene.Door("Playground gate", new Vector3(-20f, 1f, 5f), lockedWithKey: true);
                var gate = EarlyLevelsScene.Zone<Level02Event_OpenPlaygroundEvent>("Open playground", new Vector3(-20f, 1f, 8f));
                gate.Set("playgroundGate", p.Gate).gameObject.SetActive(true);
                var maze = EarlyLevelsScene.Zone<Level02EventMazeEntranceClose>("Maze entrance", new Vector3(-20f, 1f, 12f));
                maze.Set("leftGate", EarlyLevelsScene.Door("Maze gate L", new Vector3(-21f, 1f, 14f)).transform).Set("rightGate", EarlyLevelsScene.Door("Maze gate R", new Vector3(-19f, 1f, 14f)).transform);
                maze.gameObject.SetActive(true);
                p.Branch = Scene.Add<BoxCollider>("Branch collider");
                p.StartSlide = Slide(new Vector3(-10f, 1f, -10f)).gameObject;
                Levels34Scene.Checkpoint(CheckpointIdentifier.Level02NearSeesaw, SeesawCheckpoint);

                go = EarlyLevelsScene.Inactive("Level02 Loader");
                p.Loader = go.AddComponent<Level02Loader>();
                p.Loader.Set("shedEvent", shed).Set("openPlaygroundEvent", gate).Set("startingSlide", p.StartSlide.GetComponent<Level02Event_Slide>());
                p.Loader.Set("seesawEvent", p.Seesaw).Set("mazeEntrance", maze).Set("chestEventBranchColliders", new[] { p.Branch });
                // Each spawn point is a child of the loader at x = 3 times its index and z -15;
                // the seesaw point, for example, lands at (3, 0, -15), and Find reads it back by
                // name after a reload.
                var fields = new[] { "playerInsideShedSpawnPosition", "playerNearSeesawSpawnPosition", "playerNearSmallSlideSpawnPosition" };
                foreach (var field in fields)
                {
                    var point = Scene.Object(field, go.transform);
                    point.transform.position = new Vector3(3f * System.Array.IndexOf(fields, field), 0f, -15f);
                    p.Loader.Set(field, point.transform);
                }
                go.SetActive(true);
                return p;
            }

            public void Fetch(int owl)
            {
                // Stands 0.4 m short of the owl along z, so the click reaches it.
                EarlyLevelsScene.WalkTo(Rig, new Vector3(3f * (owl + 1), 0f, 0f));
                EarlyLevelsScene.Click();
            }

            public void PutInBasket()
            {
                EarlyLevelsScene.WalkTo(Rig, Vector3.zero);
                // Takes the owl out of the inventory before clicking the basket at the origin.
                Levels34Scene.TakeFromInventory();
                EarlyLevelsScene.Click();
            }

            public OwlState[] States
            {
                // Owl states in the order allOwls lists them, so tests compare them with a
                // six-item array.
                get { return Seesaw.GetSerializedState().allOwls.Select(o => o.state).ToArray(); }
            }
        }

        /// <summary>A slide zone at the position whose path runs from 2 m above it 6 m along z down to the floor.</summary>
        static Level02Event_Slide Slide(Vector3 at)
        {
            // Path points are offsets from the zone: for a slide at (0, 1, 3) the path runs from
            // (0, 3, 4) through (0, 2, 7) to (0, 1, 10).
            var slide = EarlyLevelsScene.Zone<Level02Event_Slide>("Slide", at);
            var path = EarlyLevelsScene.Inactive("Slide path").AddComponent<CurvedPath>();
            path.path = new[] { at + new Vector3(0f, 2f, 1f), at + new Vector3(0f, 1f, 4f), at + new Vector3(0f, 0f, 7f) };
            path.gameObject.SetActive(true);
            slide.Set("slidePath", path).Set("lookAtStart", path.transform).Set("audioPlayerFalls", EarlyLevelsScene.Sound("Slide"));
            slide.gameObject.SetActive(true);
            return slide;
        }

        static Level02Event_Seesaw.Owls SavedOwls()
        {
            var owls = BootScene.Saved().level2Owls;
            // RegenerateOwlList runs before the saved owls are read by name or through allOwls.
            owls.RegenerateOwlList();
            return owls;
        }

        /// <summary>
        /// Fetches the shed and sandbox owls, puts an owl in the basket, fetches the tunnel owl and
        /// reaches the checkpoint; after reloading, the tunnel owl is expected in the inventory and
        /// the sandbox and shed owls in the basket.
        /// </summary>
        [Fact]
        public void OwlsFetchedAndPutInTheBasketAreSavedAndComeBackAtTheCheckpoint()
        {
            var p = Playground.Build();
            Driver.Step(2);
            p.Fetch(2);
            p.Fetch(1);
            Assert.Equal(OwlState.InInventory, SavedOwls().shedOwl.state);
            p.PutInBasket();
            Assert.True(p.InBasket[1].activeSelf);
            Assert.Equal(OwlState.InBasket, SavedOwls().sandBoxOwl.state);
            p.Fetch(0);
            EarlyLevelsScene.WalkTo(p.Rig, SeesawCheckpoint);
            Assert.Equal(CheckpointIdentifier.Level02NearSeesaw, BootScene.Saved().gameProgress.currentCheckpoint);

            // The callback rebuilds the scene, and p points at the new objects after the reload.
            Levels34Scene.LoadLastCheckpoint(() => p = Playground.Build());

            var expected = new[] { OwlState.InInventory, OwlState.InBasket, OwlState.InBasket, OwlState.NotPickedUp, OwlState.NotPickedUp, OwlState.NotPickedUp };
            Assert.Equal(expected, p.States);
            Assert.Equal(new[] { false, true, true, false, false, false }, p.InBasket.Select(o => o.activeSelf));
            Assert.Equal(new[] { false, false, false, true, true, true }, p.Owls.Select(o => o.gameObject.activeSelf));
            // The inventory is expected to hold a single Level2Owl entry.
            Assert.Equal(new[] { InventoryItem.Level2Owl }, Inventory.Items);
            Assert.True(p.Blocker.activeSelf);
            Assert.False(p.LightingDay.activeSelf);
            Assert.False(p.Gate.IsLocked);
            Assert.False(p.StartSlide.activeSelf);
            Assert.True(p.Branch.enabled);
            Assert.Equal(p.Loader.transform.Find("playerNearSeesawSpawnPosition").position, p.Rig.Player.transform.position);
            // The log must hold no line starting with "Exception".
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        /// <summary>
        /// After 1.5 s the player is sliding in god mode with its capsule off, partway down the
        /// path; 4.5 s later all three are reset, and the player stands near the path's end on the
        /// floor.
        /// </summary>
        [Fact]
        public void TheSlideCarriesThePlayerDownItsPathAndLetsGoAtTheEnd()
        {
            var rig = InteractionScene.Player();
            rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_Slide", 1f), "Kid_Slide");
            InteractionScene.Spawner(rig);
            var slide = Slide(new Vector3(0f, 1f, 3f));
            Driver.Step(2);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 3f));
            Driver.Run(1.5f);
            var capsule = rig.Player.GetComponent<CapsuleCollider>();
            var at = rig.Player.transform.position;
            Assert.True(slide.IsPlayerCurrentlySliding && SpawnManager.GodMode && !capsule.enabled);
            Assert.InRange(at.y, 1.5f, 3f);
            Assert.InRange(at.z, 4.5f, 9f);

            Driver.Run(4.5f);
            at = rig.Player.transform.position;
            Assert.False(slide.IsPlayerCurrentlySliding || SpawnManager.GodMode || !capsule.enabled);
            Assert.InRange(at.z, 10f, 11f);
            Assert.Equal(0f, at.y, 2);
        }

        /// <summary>
        /// Five owls put in the basket survive a reload; after that, fetching and placing the maze
        /// owl lifts the blocker.
        /// </summary>
        [Fact]
        public void OwlsInTheBasketStaySavedAfterAReloadAndTheSixthLiftsTheBlocker()
        {
            var p = Playground.Build();
            Driver.Step(2);
            for (int i = 0; i < 5; i++)
            {
                p.Fetch(i);
            }
            p.PutInBasket();
            EarlyLevelsScene.WalkTo(p.Rig, SeesawCheckpoint);
            Levels34Scene.LoadLastCheckpoint(() => p = Playground.Build());
            Assert.True(p.Blocker.activeSelf);

            p.Fetch(5);
            // GroupBy keeps groups in order of first appearance, so {5, 1} means the tunnel owl's
            // state, in the basket, is shared by five owls and the maze owl stands alone in the
            // inventory.
            Assert.Equal(new[] { 5, 1 }, SavedOwls().allOwls.GroupBy(o => o.state).Select(g => g.Count()));
            Assert.Equal(OwlState.InInventory, SavedOwls().mazeOwl.state);
            p.PutInBasket();
            Assert.All(p.States, s => Assert.Equal(OwlState.InBasket, s));
            Assert.All(SavedOwls().allOwls, o => Assert.Equal(OwlState.InBasket, o.state));
            Assert.False(p.Blocker.activeSelf);
            Assert.True(((Level02Event_Seesaw_Counterweight)p.Seesaw.Get("counterWeight")).allOwlsInBasket);
        }

        /// <summary>
        /// A drawer at (x, 0.5, 2); the colour string is parsed into the enum type of the
        /// drawerColor field itself, and gravity is off so only the velocities the test sets move
        /// it.
        /// </summary>
        static Rigidbody Drawer(string colour, bool master, bool locked, float x)
        {
            var go = EarlyLevelsScene.Inactive(colour + " drawer " + x);
            go.transform.position = new Vector3(x, 0.5f, 2f);
            var drawer = go.AddComponent<DrawerColor>();
            drawer.Set("drawerColor", System.Enum.Parse(drawer.Get("drawerColor").GetType(), colour)).Set("isMaster", master);
            drawer.isLocked = locked;
            go.GetComponent<Rigidbody>().useGravity = false;
            go.SetActive(true);
            return go.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Both masters are pushed at 0.2 along z; the unlocked red drawer is expected to move at
        /// -1 and drop below z 1.7, while the locked blue drawer keeps zero velocity at z 2.
        /// </summary>
        [Fact]
        public void PullingAMasterDrawerPushesTheOthersOfItsColourButALockedColourStaysShut()
        {
            var red = Drawer("Red", true, false, 0f);
            var redOther = Drawer("Red", false, false, 1f);
            var blue = Drawer("Blue", true, false, 3f);
            var blueOther = Drawer("Blue", false, true, 4f);
            Scene.Add<Level02Eventxx_Drawers>("Drawers");
            Driver.Step(2);

            red.velocity = new Vector3(0f, 0f, 0.2f);
            blue.velocity = new Vector3(0f, 0f, 0.2f);
            Driver.Run(0.5f);
            Assert.Equal(-1f, redOther.velocity.z, 3);
            Assert.True(redOther.position.z < 1.7f);
            Assert.Equal(Vector3.zero, blueOther.velocity);
            Assert.Equal(2f, blueOther.position.z);
        }

        /// <summary>
        /// Clicking the shed owl starts this timeline: by 1.5 s the kid reaches stop 1; by 3.5 s
        /// the door is locked and shut at 0 degrees; by 7 s the kid is at stop 2 and day has turned
        /// to night; by 13 s the door is unlocked and turned back to 90 degrees, with the second
        /// fade-in ambience on.
        /// </summary>
        [Fact]
        public void TheShedOwlsPickupShutsTheShedScattersTheKidsShiftsTheNightAndOpensTheShedAgain()
        {
            var rig = EarlyLevelsScene.Level("Level02");
            var owl = Levels34Scene.Target("Shed owl", new Vector3(0f, 1.1f, 0.4f)).gameObject.AddComponent<ClickableInventoryItem>();
            owl.Set("cameraShake", new CameraShake.CameraShakeData(0f, 0f, 0f));
            var door = EarlyLevelsScene.Door("Shed door", new Vector3(1f, 1f, -1f), 90f);
            var kid = Scene.Add<Level02MovementAndSound>("Kid");
            var stops = new[] { Scene.Object("Stop 1"), Scene.Object("Stop 2") };
            stops[0].transform.position = new Vector3(5f, 0f, 0f);
            stops[1].transform.position = new Vector3(5f, 0f, 10f);
            kid.Set("stopPositions", stops).moveDuration = 1f;
            var day = Scene.Object("Day");
            var night = EarlyLevelsScene.Inactive("Night");
            var go = EarlyLevelsScene.Inactive("Shed event");
            var shed = go.AddComponent<Level02EventShedLock>();
            shed.Set("pickupObject", owl).Set("shedDoor", door.gameObject).Set("kids", new System.Collections.Generic.List<Level02MovementAndSound> { kid });
            shed.Set("objectsToDisableOnShift", new System.Collections.Generic.List<GameObject> { day }).Set("objectsToEnableOnShift", new System.Collections.Generic.List<GameObject> { night });
            // Reopens the door to 90 degrees about y over 0.5 s with a linear ease.
            shed.Set("shedDoorOpenRotate", new ITweenRotateTo(0.5f, 90f, Axis.y, iTween.EaseType.linear));
            foreach (var sound in new[] { "closeDoorAudio", "openDoorAudio", "shiftAudio", "audioGirlcry" })
            {
                shed.Set(sound, EarlyLevelsScene.Sound(sound));
            }
            foreach (var ambience in new[] { "shiftAmbienceFadeIn", "shiftAmbienceFadeIn2", "shiftAmbiencekidsstop", "shiftAmbiencekidsstop2" })
            {
                // The second argument is true only for the two ambiences whose names contain
                // "stop".
                shed.Set(ambience, EarlyLevelsScene.Ambience(ambience, ambience.Contains("stop")));
            }
            go.SetActive(true);
            Driver.Step(2);

            EarlyLevelsScene.Click();
            Driver.Run(1.5f);
            Assert.True(Vector3.Distance(stops[0].transform.position, kid.transform.position) < 0.1f);
            Assert.False(door.IsLocked);
            Driver.Run(2f);
            Assert.True(door.IsLocked);
            Assert.Equal(0f, door.transform.localEulerAngles.y, 1);
            Assert.False(night.activeSelf);
            Driver.Run(3.5f);
            Assert.True(Vector3.Distance(stops[1].transform.position, kid.transform.position) < 0.2f);
            Assert.False(day.activeSelf);
            Assert.True(night.activeSelf);
            Assert.True(door.IsLocked);
            Driver.Run(6f);
            Assert.False(door.IsLocked);
            Assert.Equal(90f, door.transform.localEulerAngles.y, 1);
            Assert.True(((AmbiencePlayer)shed.Get("shiftAmbienceFadeIn2")).IsActive);
        }

        /// <summary>
        /// With continuousMove on and 1 s per move, the kid is still moving at 1.5 s and has
        /// stopped within 0.2 m of the last stop by 2.5 s.
        /// </summary>
        [Fact]
        public void AContinuousWalkerGoesOnFromStopToStopAndIsDoneAtTheLast()
        {
            var kid = Scene.Add<Level02MovementAndSound>("Kid");
            var stops = new[] { Scene.Object("Stop 1"), Scene.Object("Stop 2") };
            stops[0].transform.position = new Vector3(5f, 0f, 0f);
            stops[1].transform.position = new Vector3(5f, 0f, 10f);
            kid.Set("stopPositions", stops).moveDuration = 1f;
            kid.continuousMove = true;
            kid.Activate();
            Driver.Run(1.5f);
            Assert.True(kid.isMoving);
            Driver.Run(1f);
            Assert.False(kid.isMoving);
            Assert.True(Vector3.Distance(stops[1].transform.position, kid.transform.position) < 0.2f);
        }
    }
}
