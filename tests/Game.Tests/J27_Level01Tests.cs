/*
 * Drives Level01 scenes built from scratch and checks the resulting state after simulated input.
 * House.Build creates every house object inactive, fills each component's named fields through
 * Set, and activates it once it is wired, so the component starts up with its references already
 * in place. Each test then feeds buttons, mouse and axes through Driver and advances time with Run
 * or Step. The checkpoint tests rebuild the house inside the LoadLastCheckpoint callback and
 * reassign h there, so the later asserts read the restored objects.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each fact builds its own scene, through Player or House.Build, before it drives any input.
    /// </summary>
    public class J27_Level01Tests : EngineTest
    {
        /// <summary>
        /// Used for the bedroom checkpoint in Build and as the walk target in the first test, so
        /// walking there reaches the checkpoint and triggers the save the test then reads.
        /// </summary>
        static readonly Vector3 BedroomCheckpoint = new Vector3(6f, 1f, 0f);

        /// <summary>The player with the level's SpawnManager and the Level01 master that picks the level's lines.</summary>
        static PlayerRig Player()
        {
            // The spawner is attached to this rig, and the master is added last, after the player
            // and spawner exist.
            var rig = InteractionScene.Player();
            InteractionScene.Spawner(rig);
            Scene.Add<Level01Master>("Level01 Master");
            return rig;
        }

        /// <summary>
        /// Reads the alpha of the GUITexture on the fade object found by name. The portal test
        /// reads 0 as no fade and a value above 0.9 as a nearly black screen.
        /// </summary>
        static float FadeAlpha() => GameObject.Find("iTween Camera Fade").GetComponent<GUITexture>().color.a;

        /// <summary>
        /// Holds Action for two steps so the press spans more than one frame. It then releases the
        /// button and steps once, so the button is up again before the caller continues.
        /// </summary>
        static void PressAction()
        {
            Driver.SetButton("Action", true);
            Driver.Step(2);
            Driver.SetButton("Action", false);
            Driver.Step();
        }

        /// <summary>
        /// The house as Level01Loader holds it: the intro in the kid room, the kitchen, hallway and parent bedroom
        /// events with their doors, the bedroom checkpoint, and the loader with its spawn points.
        /// </summary>
        sealed class House
        {
            /// <summary>
            /// Build fills these references so tests can assert on them. After a checkpoint load
            /// they point to the rebuilt objects, because the callback reassigns h.
            /// </summary>
            public PlayerRig Rig;
            public Level01Loader Loader;
            public Level01EventIntroV2 Intro;
            public Level01MainEventParentRoom ParentRoom;
            public Rigidbody Blanket;
            public Animation Duvet;
            public Rigidbody StairsCupboard;
            public DoorBehaviour KidRoomDoor, KitchenDoor, CupboardDoor, BedroomDoor;
            public GameObject FruitBowl, Thunder, Hallway, BedroomTrigger, StairsDoor, Harald;

            /// <summary>
            /// The loader is created last because its fields point at the intro, the events, the
            /// doors and the trigger built before it. startWithoutIntro passes straight into the
            /// intro event.
            /// </summary>
            public static House Build(bool startWithoutIntro = false)
            {
                var h = new House();
                h.Rig = EarlyLevelsScene.Level("Level01");
                // Clips are added under the names the intro and its tests look up. For example,
                // Intro_Blur is fetched again with GetClip when the intro is filled.
                h.Rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_Crawl_Idle", 1f), "Kid_Crawl_Idle");
                h.Rig.Camera.GetComponent<Animation>().AddClip(PlayerRig.Clip("Intro_Blur", 1f), "Intro_Blur");
                Scene.Add<AreaObjectsManager>("Areas");
                Scene.Object("Hallway Ambient Boost Light");
                // Only the kid room door is created without a key lock. The first test sees it
                // locked during the intro's first second and unlocked by the sixth.
                h.KidRoomDoor = EarlyLevelsScene.Door("Kid room door", new Vector3(-5f, 1f, 0f));
                h.KitchenDoor = EarlyLevelsScene.Door("Kitchen door", new Vector3(-5f, 1f, 5f), lockedWithKey: true);
                h.CupboardDoor = EarlyLevelsScene.Door("Cupboard door", new Vector3(-5f, 1f, 10f), lockedWithKey: true);
                h.BedroomDoor = EarlyLevelsScene.Door("Bedroom door", new Vector3(-5f, 1f, 15f), lockedWithKey: true);
                // The bedroom door starts unopenable. After the bedroom checkpoint is loaded the
                // first test expects it to be openable and unlocked, so the restore changes it.
                h.BedroomDoor.Openable = false;

                var introAnim = EarlyLevelsScene.Clips("Level01 Intro", "Intro");
                // The rotator is parented under the intro animation object, so it moves with that
                // animation.
                Scene.Object("CameraParentRotator", introAnim.transform);
                var go = EarlyLevelsScene.Inactive("Intro event");
                h.Intro = go.AddComponent<Level01EventIntroV2>();
                h.Intro.level01IntroAnim = introAnim.gameObject;
                h.Intro.introAnimationClip = introAnim.clip;
                h.Intro.cameraIntroBlurring = h.Rig.Camera.GetComponent<Animation>().GetClip("Intro_Blur");
                h.Intro.door = h.KidRoomDoor;
                h.Intro.audioBeginning = EarlyLevelsScene.Sound("Intro");
                h.Intro.Set("cribWeakOmniLightDisabledAfterIntro", Scene.Object("Crib light"));
                h.Intro.startWithoutIntro = startWithoutIntro;
                // Activated only after every field is set, so the intro starts with its door,
                // clips and audio in place.
                go.SetActive(true);

                // The bowl starts inactive. The fresh-load test shows it active after the player
                // walks into the fruit-bowl zone at (-10, 0, 5).
                h.FruitBowl = EarlyLevelsScene.Inactive("Fruit bowl");
                var fruit = EarlyLevelsScene.Zone<Level01SpawnFruitbowl>("Fruit bowl event", new Vector3(-10f, 1f, 5f));
                fruit.Set("spawnFruitbawl", h.FruitBowl).gameObject.SetActive(true);
                h.Thunder = Scene.Object("EventNode_02_Trigger");
                h.Hallway = Scene.Object("40 Hallway, Lightning");
                h.Harald = EarlyLevelsScene.Inactive("Harald");
                var harald = EarlyLevelsScene.Zone<Level01_LivingroomJumpScare>("Harald event", new Vector3(-10f, 1f, 10f));
                harald.Set("darkParticlesPrefab", Scene.Object("Dark particles")).Set("particleMaterial", new Material((Shader)null));
                harald.Set("haraldObject", h.Harald).Set("lightning1", EarlyLevelsScene.Clips("Lightning 1", "Light_Lightning"));
                harald.Set("lightning2", EarlyLevelsScene.Clips("Lightning 2", "Light_Lightning"));
                harald.Set("spawnPoint", Scene.Object("Harald spawn")).Set("lookAtPoint", Scene.Object("Harald looks at"));
                harald.gameObject.SetActive(true);

                // Built before the bedroom trigger because the trigger's bedroomMainEvent field
                // needs it.
                h.ParentRoom = h.ParentRoomEvent();
                // The trigger zone sits at (3, 1, 0). Walking to (3, 0, 0) starts the duvet moving
                // in the first test.
                h.BedroomTrigger = EarlyLevelsScene.Zone<Level01ParentBedroomEnterTrigger>("ParentBedroomEnterTrigger", new Vector3(3f, 1f, 0f)).Set("bedroomMainEvent", h.ParentRoom).gameObject;
                h.BedroomTrigger.SetActive(true);
                Levels34Scene.Checkpoint(CheckpointIdentifier.Level01MotherBedroom, BedroomCheckpoint);

                go = EarlyLevelsScene.Inactive("Level01 Loader");
                h.Loader = go.AddComponent<Level01Loader>();
                h.Loader.Set("introEvent", h.Intro).Set("washingMachineEvent", Scene.Object("Washing machine event")).Set("teddyLight", h.Rig.Teddy);
                h.Loader.Set("teddyMeshOnKid", h.Rig.Teddy.teddyMesh).Set("kitchenFruitBowlEvent", fruit).Set("livingRoomThunderEvent", h.Thunder);
                h.Loader.Set("kitchenBowlFallingFromKitchenIslandEvent", Scene.Object("32 Kitchen, Bowl Falling")).Set("kitchenDoor", h.KitchenDoor);
                h.Loader.Set("hallwayLightning", h.Hallway).Set("parentBedroomEnterTrigger", h.BedroomTrigger).Set("cupboardToMotherBedroomDoor", h.CupboardDoor);
                h.Loader.Set("parentRoomEvent", h.ParentRoom).Set("haraldEvent", harald).Set("motherBedroomDoor", h.BedroomDoor);
                // Each spawn point is a child of the loader named after its field, so the test can
                // find it with transform.Find. The x coordinate is the name length minus 16, which
                // gives stairs 16→0, hallway 17→1 and motherBedroom 23→7, so the three points
                // never coincide.
                foreach (var field in new[] { "stairsSpawnPoint", "hallwaySpawnPoint", "motherBedroomSpawnPoint" })
                {
                    var point = Scene.Object(field, go.transform);
                    point.transform.position = new Vector3(field.Length - 16f, 0f, -5f);
                    h.Loader.Set(field, point.transform);
                }
                // The loader is activated last, when everything it references is already live.
                go.SetActive(true);
                return h;
            }

            /// <summary>The parent bedroom: the duvet (clips and renderer), the blanket body, the TV, the lights, the doors and blockers.</summary>
            Level01MainEventParentRoom ParentRoomEvent()
            {
                // Both clips are registered on the duvet object, and the first test checks
                // Duvet_Move is playing once the bedroom trigger is entered.
                var duvet = Duvet = EarlyLevelsScene.Clips("Duvet", "Duvet_Move", "Duvet_Open");
                duvet.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
                // The blanket is placed at y -10, out of reach, until DragBlanket moves it in
                // front of the camera.
                Blanket = Levels34Scene.Target("Blanket", new Vector3(0f, -10f, 0f));
                var tv = Scene.Add<MeshRenderer>("TV");
                Scene.Add<Light>("TV light", tv.transform);
                var handle = EarlyLevelsScene.Clips("Hallway door handle", "DoorHandleSingle");
                // The handle is parented under a key-locked hallway door, and the event receives
                // the handle object.
                handle.transform.parent = EarlyLevelsScene.Door("Hallway door", new Vector3(-5f, 1f, 20f), lockedWithKey: true).transform;
                StairsDoor = EarlyLevelsScene.Inactive("Stairs room door");
                // The opener zone at (-15, 1, 0) sits under a separate "Cupboard door event"
                // parent and acts on the cupboard body under the stairs.
                var opener = EarlyLevelsScene.Zone<Level01EventOpenCupboardDoor>("Open cupboard door", new Vector3(-15f, 1f, 0f));
                opener.transform.parent = Scene.Object("Cupboard door event").transform;
                StairsCupboard = Levels34Scene.Target("Door beneath stairs", new Vector3(-15f, 1f, 3f));
                // The body is non-kinematic so physics can turn it. The last test reads its
                // angular velocity to tell whether it was pushed open.
                StairsCupboard.isKinematic = false;
                opener.Set("doorBeneathStairs", StairsCupboard).Set("audioCreak", EarlyLevelsScene.Sound("Creak"));
                opener.gameObject.SetActive(true);

                var go = EarlyLevelsScene.Inactive("Parent room event");
                var e = go.AddComponent<Level01MainEventParentRoom>();
                e.Set("duvetGameobject", duvet.gameObject).Set("duvet", duvet).Set("duvetMove", duvet.GetClip("Duvet_Move")).Set("duvetOpen", duvet.GetClip("Duvet_Open"));
                e.Set("bedBlanket", Blanket).Set("tv", tv.gameObject).Set("tvOffMaterial", new Material((Shader)null)).Set("tvRemote", Levels34Scene.Target("Remote", new Vector3(0f, -10f, 5f)));
                e.Set("cupboardLight", Scene.Add<Light>("Cupboard light")).Set("cupboardLightAmbient", Scene.Add<Light>("Cupboard ambient"));
                e.Set("walkinClosetDoor", Scene.Object("Walk-in closet door")).Set("hallwayDoorHandle", handle.gameObject).Set("motherHumEvent", EarlyLevelsScene.Inactive("Mother hum"));
                e.Set("lightningEventLivingRoom", EarlyLevelsScene.Inactive("Living room lightning")).Set("stairsRoomFakeWall", Scene.Object("Fake wall"));
                e.Set("stairsRoomDoor", StairsDoor).Set("cupboardDoorOpener", opener).Set("kitchenDoor", KitchenDoor);
                // Each of these sound fields gets a sound named after the field itself.
                foreach (var sound in new[] { "duvetMoveAudio", "bassWhenMomsNotFound", "audioBedBlanket", "audioClock", "audioMomsbreath", "audioMotherGone",
                    "audioRain01", "audioHeartBeat", "audioniceMusic", "audioHallwayDoorHandle", "audioHallwayNoise" })
                {
                    e.Set(sound, EarlyLevelsScene.Sound(sound));
                }
                go.SetActive(true);
                return e;
            }

            /// <summary>Takes the blanket (put before the eyes) and drags it the way it opens, toward -x -z, for the given time.</summary>
            public void DragBlanket(float seconds)
            {
                var eyes = Rig.Camera.transform;
                // The blanket is put 0.4 units along the camera's forward direction, so it lies in
                // front of the eyes for the mouse grab.
                Blanket.transform.position = eyes.position + eyes.forward * 0.4f;
                Driver.SetMouseButton(0, true);
                // Two steps with the button held let the grab happen before the mouse starts
                // moving.
                Driver.Step(2);
                Driver.SetAxis("mouse x", -1f);
                Driver.SetAxis("mouse y", -1f);
                Driver.Run(seconds);
                // Both axes are zeroed before the button is released, so no movement is left over
                // after the drag.
                Driver.SetAxis("mouse x", 0f);
                Driver.SetAxis("mouse y", 0f);
                Driver.SetMouseButton(0, false);
                Driver.Step(2);
            }
        }

        /// <summary>
        /// The test runs the whole bedroom sequence, reaches the checkpoint, reloads it, and then
        /// checks that the loader restores every door, event and flag to its post-duvet state.
        /// </summary>
        [Fact]
        public void TheBedroomCheckpointAndTheDuvetEventAreRestoredWhenTheCheckpointIsLoaded()
        {
            var h = House.Build();
            Driver.Run(1f);
            Assert.True(h.KidRoomDoor.IsLocked);
            Driver.Run(5f);
            Assert.False(h.KidRoomDoor.IsLocked);
            EarlyLevelsScene.WalkTo(h.Rig, new Vector3(3f, 0f, 0f));
            Assert.True(h.Duvet.IsPlaying("Duvet_Move"));
            // A 1.5 s drag is enough to complete the parent room event, and the loader's level
            // state records it.
            h.DragBlanket(1.5f);
            Assert.True(h.ParentRoom.EventCompleted);
            Assert.True(h.Loader.CurrentLevelState.hasCompletedMotherBedroomEvent);
            Driver.Run(3f);
            // Three seconds after the event, the stairs room door object has been switched on.
            Assert.True(h.StairsDoor.activeSelf);
            EarlyLevelsScene.WalkTo(h.Rig, BedroomCheckpoint);
            var saved = BootScene.Saved();
            Assert.Equal(CheckpointIdentifier.Level01MotherBedroom, saved.gameProgress.currentCheckpoint);
            Assert.True(saved.level1State.hasCompletedMotherBedroomEvent);

            // The callback rebuilds the house and reassigns h, so every assert below reads the
            // restored scene rather than the objects from before the load.
            Levels34Scene.LoadLastCheckpoint(() => h = House.Build());

            Assert.False(h.KidRoomDoor.IsLocked);
            // The restored player stands at the motherBedroom spawn point, which is distinct from
            // the other two by its x of 7.
            Assert.Equal(h.Loader.transform.Find("motherBedroomSpawnPoint").position, h.Rig.Player.transform.position);
            // Unity's == reports a destroyed object as null, so this shows the completed event was
            // removed on load.
            Assert.True(h.ParentRoom == null, "the bedroom event is done and removed");
            Assert.True(h.StairsDoor.activeSelf);
            Assert.False(h.BedroomDoor.IsLocked);
            Assert.True(h.BedroomDoor.Openable);
            Assert.False(h.CupboardDoor.IsLocked);
            Assert.False(h.KitchenDoor.IsLocked);
            Assert.True(h.FruitBowl.activeSelf);
            // The thunder, hallway lightning and bedroom trigger all lie before the checkpoint, so
            // the restore leaves them inactive.
            Assert.False(h.Thunder.activeSelf);
            Assert.False(h.Hallway.activeSelf);
            Assert.False(h.BedroomTrigger.activeSelf);
            Assert.True(h.Rig.Teddy.canBeUsed);
            Assert.True(h.Loader.CurrentLevelState.hasCompletedMotherBedroomEvent);
            // Any logged exception during the sequence or the reload fails the test.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void ALevelStartedWithoutItsIntroKeepsItsSoundEffectsAudible()
        {
            // With the intro skipped, the kid room door is already unlocked after one second, and
            // effect volume stays at full, 1.
            var h = House.Build(startWithoutIntro: true);
            Driver.Run(1f);
            Assert.False(h.KidRoomDoor.IsLocked);
            Assert.Equal(1f, AudioManager.GetVolume(AudioType.Effect).volume);
        }

        // Job: in the laundry room the player takes hold of the washing machine's plug and pulls it out of its
        // socket: the machine stops and its door unlocks. The player drags the door open: the teddy says its line and
        // crawls out, and once it hangs out of the machine a click on it picks it up: the kid's pick-up animation
        // plays, the teddy is in the kid's arms and its light can be used.
        [Fact]
        public void ThePluggedOutWashingMachineOpensAndTheTeddyCrawlsOutToBePickedUp()
        {
            var rig = Player();
            // The pick-up clip is added to the player's Animation under its own name. The later
            // IsPlaying check uses that same name.
            var pickUp = PlayerRig.Clip("Kid_PickUpTeddyWash", 4f);
            rig.Player.GetComponent<Animation>().AddClip(pickUp, pickUp.name);
            var plug = InteractionScene.Prop("Plug", new Vector3(0f, 1.1f, 0.45f), Vector3.one * 0.2f, Tag.GravityGunPickup);
            // The plug is held by a FixedJoint. A JointBreakReporter on the same object is given
            // to the event as plugJoint.
            plug.gameObject.AddComponent<FixedJoint>();
            var door = EarlyLevelsScene.Door("Washing machine door", new Vector3(5f, 0.5f, 5f), lockedWithKey: true);
            var teddy = MonsterScene.Teddy(5f, 6f);
            var teddyHead = Scene.Object("Teddy head", teddy.transform);
            Scene.Add<SkinnedMeshRenderer>("Teddy mesh", teddy.transform);
            // The capsule stands in front of the machine door, and the event receives it as the
            // teddy's hanging-out collider.
            var hanging = Scene.Add<CapsuleCollider>("Teddy hanging out");
            hanging.transform.position = new Vector3(5f, 1f, 4.8f);
            hanging.radius = 0.15f;
            hanging.height = 0.5f;
            // Its own body, which TouchAndSendMessage waits to be clicked (the player's clicks reach bodies only).
            hanging.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            var onKid = Scene.Add<SkinnedMeshRenderer>("Teddy on kid");
            var gate = EarlyLevelsScene.Inactive("Stair hallway gate trigger");
            var pickUpStart = Scene.Object("Pick-up start");
            pickUpStart.transform.position = new Vector3(5f, 0f, 4.2f);
            var drum = EarlyLevelsScene.Sound("Washing machine");
            var go = EarlyLevelsScene.Inactive("Washing machine event");
            var washing = go.AddComponent<Level01Event04_Washing>();
            washing.Set("plugJoint", plug.gameObject.AddComponent<JointBreakReporter>()).Set("wireEnd", Levels34Scene.Target("Wire end", new Vector3(0f, 0.5f, 2f)))
                .Set("teddyMecanim", teddy).Set("teddyMeshOnKid", onKid).Set("teddyWet", new Material((Shader)null)).Set("pickUpTeddyAnimation", pickUp)
                .Set("waterPuddle", Scene.Object("Puddle").transform).Set("teddyHangOutOfWashingMachineCollider", hanging)
                .Set("washingMachineDoor", door.GetComponent<Rigidbody>()).Set("laundryMachineDoorAnimation", EarlyLevelsScene.Clips("Door rattle", "Rattle"))
                .Set("washerLoop", EarlyLevelsScene.Ambience("Washer loop", true)).Set("washingMachineSound", drum)
                .Set("waterDrips", Scene.Add<ParticleSystem>("Water drips")).Set("waterParticle", Scene.Add<ParticleSystem>("Water from head").gameObject).Set("teddyHead", teddyHead)
                .Set("teddyVoiceAfterPickup", "VA_01_Teddy_07").Set("pickupAnimationStartPosition", pickUpStart.transform)
                .Set("stairHallwayGateOpenTrigger", gate.transform);
            foreach (var sound in new[] { "washingMachineOff", "audioPlugOut", "audioTeddy", "WashingDoorOpen", "WashingDoorLocked", "audioPickup", "audioCloth", "audioWet", "audioTeddyWet" })
            {
                washing.Set(sound, EarlyLevelsScene.Sound(sound));
            }
            // The event is activated only after all its fields and sounds are set.
            go.SetActive(true);
            Driver.Run(0.5f);
            Assert.True(door.IsLocked);

            // The mouse is held on the plug while the player walks back to (0, 0, -0.3). After
            // release the drum sound object is off and the door unlocked.
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, -0.3f));
            Driver.SetMouseButton(0, false);
            Driver.Step(2);
            Assert.False(drum.gameObject.activeSelf);
            Assert.False(door.IsLocked);

            // From (5, 0, 4.3) the door is grabbed and dragged with mouse y at +1 for 0.5 s to
            // open it, which starts the teddy's line and its crawl animation.
            EarlyLevelsScene.WalkTo(rig, new Vector3(5f, 0f, 4.3f));
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetAxis("mouse y", 1f);
            Driver.Run(0.5f);
            Driver.SetAxis("mouse y", 0f);
            Driver.SetMouseButton(0, false);
            Driver.Step(2);
            Assert.Contains(TextScene.Shown(), t => t.StartsWith("Let's keep looking."));
            Assert.True(teddy.animator.GetCurrentAnimatorStateInfo(0).IsName("WashingMachine.Teddy_CrawlOutOfWasher"));
            // The hanging collider is still off 2 s into the crawl and on after 3 s, so the click
            // target only appears once the teddy hangs out.
            Driver.Run(2f);
            Assert.False(hanging.enabled, "the teddy is still crawling out");
            Driver.Run(1f);
            Assert.True(hanging.enabled);

            // Clicking puts the player at the pick-up start, hides the teddy, shows the mesh on
            // the kid and plays the pick-up clip. The teddy light stays unusable meanwhile.
            EarlyLevelsScene.Click();
            Driver.Run(1f);
            Assert.Equal(pickUpStart.transform.position, rig.Player.transform.position);
            Assert.False(teddy.gameObject.activeSelf);
            Assert.True(onKid.enabled);
            Assert.True(rig.Player.GetComponent<Animation>().IsPlaying(pickUp.name));
            Assert.False(rig.Teddy.canBeUsed);

            // Four seconds later the pick-up is done: the static flag is set, the light is usable,
            // the stair gate trigger is active and the door is openable.
            Driver.Run(4f);
            Assert.True(Level01Event04_Washing.isTeddyPickedUp);
            Assert.True(rig.Teddy.canBeUsed);
            Assert.True(gate.activeSelf);
            Assert.True(door.Openable);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        // Job: at the portal the player presses Action inside its button's trigger: the teddy says the portal is open,
        // the screen fades to black and the hub loads. Pressed outside the trigger, nothing happens.
        [Fact]
        public void ActionPressedAtThePortalButtonFadesOutAndLoadsTheHub()
        {
            var rig = Player();
            var portal = Scene.Add<Level01Event06>("Portal event");
            var button = EarlyLevelsScene.Zone<EventTriggerAction>("Portal button", new Vector3(0f, 1f, 5f));
            button.masterEvent = portal.gameObject;
            button.gameObject.SetActive(true);
            // The button zone is at (0, 1, 5), so the player at spawn stands outside it.
            Driver.Run(0.5f);

            // The first press comes from outside the trigger. No line appears, the fade alpha is
            // still 0 after 5 more seconds, and no level loads.
            PressAction();
            Driver.Run(1f);
            Assert.DoesNotContain(TextScene.Shown(), t => t.StartsWith("There, it's open."));
            Driver.Run(5f);
            Assert.Equal(0f, FadeAlpha());
            Assert.NotEqual("Whitebox_LevelHub", Driver.LoadedLevel);

            // Inside the zone, the press shows the line within a second. The screen is over 0.9
            // faded after 3 s, and the hub is loaded only 1.5 s after that.
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 5f));
            PressAction();
            Driver.Run(1f);
            Assert.Contains(TextScene.Shown(), t => t.StartsWith("There, it's open."));
            Driver.Run(3f);
            Assert.True(FadeAlpha() > 0.9f);
            Assert.NotEqual("Whitebox_LevelHub", Driver.LoadedLevel);
            Driver.Run(1.5f);
            Assert.Equal("Whitebox_LevelHub", Driver.LoadedLevel);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        /// <summary>
        /// No checkpoint is reached here, so loading the last checkpoint must yield a brand new
        /// house.
        /// </summary>
        [Fact]
        public void ALoadBeforeAnyCheckpointStartsTheHouseAfresh()
        {
            var h = House.Build();
            Driver.Run(6f);
            // The fruit bowl is activated before the load so the test can show that the reload
            // clears it.
            EarlyLevelsScene.WalkTo(h.Rig, new Vector3(-10f, 0f, 5f));
            Assert.True(h.FruitBowl.activeSelf);

            Levels34Scene.LoadLastCheckpoint(() => h = House.Build());

            // The saved checkpoint is None, and the player starts at the origin with the intro
            // locking the kid room door again until it ends 5 s later.
            Assert.Equal(CheckpointIdentifier.None, BootScene.Saved().gameProgress.currentCheckpoint);
            Assert.Equal(Vector3.zero, h.Rig.Player.transform.position);
            Assert.True(h.KidRoomDoor.IsLocked, "the intro plays");
            Assert.False(h.FruitBowl.activeSelf);
            Assert.True(h.Thunder.activeSelf);
            Assert.True(h.KitchenDoor.IsLocked);
            // The parent room event is kept, unlike after the bedroom checkpoint load.
            Assert.True(h.ParentRoom != null);
            Driver.Run(5f);
            Assert.False(h.KidRoomDoor.IsLocked);
        }

        [Fact]
        public void TheCupboardUnderTheStairsOpensOnlyAfterTheDuvetEvent()
        {
            var h = House.Build();
            Driver.Run(6f);
            // Walking into the opener zone and back before the blanket drag leaves the cupboard
            // body at rest.
            EarlyLevelsScene.WalkTo(h.Rig, new Vector3(-15f, 0f, 0f));
            EarlyLevelsScene.WalkTo(h.Rig, Vector3.zero);
            Assert.Equal(Vector3.zero, h.StairsCupboard.angularVelocity);

            // After the blanket drag and 3 s, entering the same zone sets the cupboard turning
            // about y.
            h.DragBlanket(1.5f);
            Driver.Run(3f);
            EarlyLevelsScene.WalkTo(h.Rig, new Vector3(-15f, 0f, 0f));
            Assert.True(h.StairsCupboard.angularVelocity.y > 0f);
        }
    }
}
