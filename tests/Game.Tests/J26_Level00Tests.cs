/*
 * Tests the first level's scripted events by building small scenes, wiring each level component's
 * serialized fields by name with Set, then running the driver for set times and checking object
 * state. Objects are mostly made inactive, wired, and only then activated, so each component is
 * switched on with its fields already filled. KidRoom fills the class fields, which the two chest
 * tests then read. ToyTrain also fills fields, and it serves both KidRoom and the train test. The
 * Run times follow the clip lengths passed to PlayerRig.Clip, so changing a clip length moves the
 * moment each assertion has to hold.
 */
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    public class J26_Level00Tests : EngineTest
    {
        /// <summary>
        /// Each scene object a test inspects later is kept in these fields, filled by KidRoom,
        /// ToyTrain or the test itself; a test that skips the builder leaves the rest null.
        /// </summary>
        PlayerRig rig;
        Rigidbody gift;
        GameObject toppledGift;
        DoorBehaviour lid;
        Level00_TeddyChest chest;
        AgentMecanimTeddy teddy;
        AmbiencePlayer teddyAmbience;
        GameObject laughTrigger;
        GameObject drawerHint;
        Transform hideStart;
        Transform hidePlace;
        Rigidbody hiddenToy;
        Rigidbody musicBox;
        Rigidbody book;
        Transform teddyArm;
        GameObject bowlingPinTrigger;
        GameObject trainHint;
        Level00_ScaryCloset closet;
        LevelHub_TeddyFollow teddyFollow;
        Level00_ToyTrain toyTrain;
        /// <summary>
        /// ToyTrain sets train, trainParticles and trainAmbience together, so a second call
        /// replaces all three.
        /// </summary>
        Rigidbody train;
        GameObject trainParticles;
        AmbiencePlayer trainAmbience;

        /// <summary>The toy train's button (Level00_ToyTrain) at the position, the train and its particles beside it.</summary>
        Level00_ToyTrain ToyTrain(Vector3 at)
        {
            // The train stands 3 m along x, 0.9 m down and 2.55 m along z from the button; for
            // KidRoom's button at (3, 1.1, -3.55) that is (6, 0.2, -1).
            train = InteractionScene.Prop("Train", at + new Vector3(3f, -0.9f, 2.55f), Vector3.one * 0.3f);
            // Kinematic, so gravity does not move the train; the train test only checks that its
            // rotation changes once it runs.
            train.isKinematic = true;
            trainParticles = EarlyLevelsScene.Inactive("Train particles");
            // The button stays inactive until its fields are set, and is activated at the end of
            // this method.
            var go = EarlyLevelsScene.Inactive("Train button");
            go.transform.position = at;
            // This 0.2 m box is the collider a click has to hit, so the player must stand close
            // enough to reach it.
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            // A kinematic body holds the button in place while still giving the collider a
            // Rigidbody.
            go.AddComponent<Rigidbody>().isKinematic = true;
            var button = Scene.Object("Button mesh", go.transform).AddComponent<MeshRenderer>();
            var toy = go.AddComponent<Level00_ToyTrain>();
            trainAmbience = EarlyLevelsScene.Ambience("Train ambience", true);
            toy.Set("train", train).Set("trainParticles", trainParticles).Set("buttonMesh", button).Set("buttonInteractableMaterial", new Material((Shader)null));
            toy.Set("choChoo", EarlyLevelsScene.Sound("ChooChoo")).Set("trainAmb", trainAmbience);
            go.SetActive(true);
            return toy;
        }

        /// <summary>The kid room: the gift's two zones, the locked teddy chest and the teddy in it, and the toys of the teddy's game.</summary>
        void KidRoom()
        {
            // Loads the player rig for Level00; the walking, clicking and menu steps that follow
            // all act through it.
            rig = EarlyLevelsScene.Level("Level00");
            gift = InteractionScene.Prop("Gift", new Vector3(2f, 0.2f, 3f), Vector3.one * 0.3f);
            // The shake zone is centred at (0, 1, 3); the long test walks to (0, 0, 3) to enter
            // it, and expects the gift to start at y 0.2 and later hop above 0.3.
            var shake = EarlyLevelsScene.Zone<Level00_GiftShake>("Gift shake", new Vector3(0f, 1f, 3f));
            shake.Set("teddyGift", gift).Set("audioCalmAmbient", EarlyLevelsScene.Sound("Calm")).Set("audioTeddyGift", EarlyLevelsScene.Sound("Gift"));
            shake.gameObject.SetActive(true);

            // The toppled gift starts inactive, and the topple zone at z 6 is wired to enable it
            // and disable the upright gift.
            toppledGift = EarlyLevelsScene.Inactive("Gift toppled");
            var topple = EarlyLevelsScene.Zone<Level00_GiftTopple>("Gift topple", new Vector3(0f, 1f, 6f));
            topple.Set("gameobjectsToEnable", new[] { toppledGift }).Set("gameobjectsToDisable", new[] { gift.gameObject });
            topple.Set("audioGiftTopple", EarlyLevelsScene.Sound("Topple"));
            topple.gameObject.SetActive(true);

            // The lid starts locked with a key; the long test expects it unlocked, with a
            // non-kinematic body, once the gift has toppled.
            lid = EarlyLevelsScene.Door("Chest lid", new Vector3(-3f, 0.5f, 6f), lockedWithKey: true);
            // The teddy stands at x -3, z 6, the same spot as the lid, and the tests expect it
            // inactive until the gift topples.
            teddy = MonsterScene.Teddy(-3f, 6f);
            teddy.gameObject.AddComponent<MotherHeadLook>();
            // Teddy follow shares the teddy's own Rigidbody and locomotion with the chest event,
            // which is given the same two references below.
            teddyFollow = Scene.Add<LevelHub_TeddyFollow>("Teddy follow");
            teddyFollow.teddyRB = teddy.GetComponent<Rigidbody>();
            teddyFollow.teddyLocomotion = teddy.GetComponent<AgentLocomotion>();
            // The back mesh hangs under the player, and the long test expects it enabled once the
            // teddy has been picked up.
            teddyFollow.teddyBackMesh = Scene.Object("Teddy back", rig.Player.transform).AddComponent<SkinnedMeshRenderer>();
            closet = EarlyLevelsScene.Zone<Level00_ScaryCloset>("Scary closet", new Vector3(10f, 1f, 0f));
            closet.gameObject.SetActive(true);
            // Created active, yet the long test expects the laugh trigger inactive right after
            // KidRoom and active once the gift has toppled.
            laughTrigger = Scene.Object("Teddy laugh trigger");
            teddyAmbience = EarlyLevelsScene.Ambience("Teddy ambience", false);

            // The chest event stays inactive until its many fields are set, and is activated just
            // before the two final steps.
            var go = EarlyLevelsScene.Inactive("Teddy chest event");
            chest = go.AddComponent<Level00_TeddyChest>();
            chest.Set("copyTransformTarget", toppledGift.transform).Set("chestLid", lid).Set("scaryClosetEvent", closet);
            chest.Set("teddyRB", teddyFollow.teddyRB).Set("teddymecanim", teddy).Set("teddynav", teddy.GetComponent<NavMeshAgent>());
            chest.Set("teddyLocomotion", teddyFollow.teddyLocomotion).Set("teddyfollow", teddyFollow).Set("teddyLaughFromChestTrigger", laughTrigger);
            // Each of the four audio fields gets a sound named after that field.
            foreach (var sound in new[] { "chestUnlock", "audioHint", "audioMinor", "audioMajor" })
            {
                chest.Set(sound, EarlyLevelsScene.Sound(sound));
            }
            chest.Set("ambTeddy", teddyAmbience).Set("ambRoom", EarlyLevelsScene.Ambience("Room ambience", true));
            drawerHint = Scene.Object("Drawer hint");
            // Where the teddy's hide game starts; the long test expects the teddy to come within
            // 0.5 m of it.
            hideStart = MonsterScene.Point("Hide start", 2f, 2f).transform;
            chest.Set("drawerHintText", drawerHint).Set("hideStartPos", hideStart);

            // The toys: each to click stands at eye height half a metre ahead of where the player stops for it.
            rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_PickUpTeddyStand", 1f), "Kid_PickUpTeddyStand");
            // The toy is expected to end up exactly here, and kinematic, once the pause menu is
            // closed.
            hidePlace = Scene.Object("Hide place").transform;
            hidePlace.position = new Vector3(-3f, 1.1f, 2.5f);
            hiddenToy = InteractionScene.Prop("Toy elephant", new Vector3(-6f, 0.2f, 8f), Vector3.one * 0.3f);
            musicBox = InteractionScene.Prop("Music box", new Vector3(-3f, 1.1f, -1.5f), Vector3.one * 0.3f);
            musicBox.isKinematic = true;
            // The music box clip lasts 10 s; the long test expects teddy ambience off while it
            // plays, and on again 7.5 s after the click.
            musicBox.gameObject.AddComponent<Animation>().clip = PlayerRig.Clip("MusicBox_Play", 10f);
            book = InteractionScene.Prop("Teddy's book", new Vector3(-5f, 0.1f, -4f), Vector3.one * 0.2f);
            book.isKinematic = true;
            // A child of the teddy, which the book is expected to be parented to while the teddy
            // reads it.
            teddyArm = Scene.Object("Teddy arm", teddy.transform).transform;
            bowlingPinTrigger = EarlyLevelsScene.Inactive("Bowling pin voice trigger");
            trainHint = EarlyLevelsScene.Inactive("Train hint");
            // With this button position the player clicks from (3, 0, -4), 0.45 m in front of it
            // and 1.1 m lower.
            toyTrain = ToyTrain(new Vector3(3f, 1.1f, -3.55f));
            chest.Set("hideObjectPos", hidePlace).Set("hideObjectWaypoint", MonsterScene.Point("Hide waypoint", -1f, 1f).transform).Set("hiddenObject", hiddenToy.gameObject);
            chest.Set("musicBox", musicBox.gameObject).Set("waypointMusicbox", MonsterScene.Point("Music box waypoint", -2f, -1f).transform);
            chest.Set("teddysBook", book.gameObject).Set("teddysArm", teddyArm).Set("bowlingPinVoiceTrigger", bowlingPinTrigger);
            chest.Set("toyTrainEvent", toyTrain).Set("waypointTrain", MonsterScene.Point("Train waypoint", 2.5f, -2.5f).transform);
            chest.Set("trainLookat", train.gameObject).Set("interactionHint", trainHint);
            chest.Set("audioHintAmb", EarlyLevelsScene.Sound("audioHintAmb")).Set("audioMusicbox", EarlyLevelsScene.Sound("audioMusicbox"));
            go.SetActive(true);
            // Two steps let the freshly activated components start before the test acts.
            Driver.Step(2);
        }

        void OpenLid()
        {
            // Sets the lid's rotation to 40 degrees about x directly rather than pushing it; the
            // tests read this as the lid being opened.
            lid.transform.rotation = Quaternion.Euler(-40f, 0f, 0f);
            Driver.Step(2);
        }

        /// <summary>
        /// Plays the whole kid-room sequence in order, and each wait is sized to the clip lengths
        /// and zone positions set in KidRoom, so the steps depend on one another.
        /// </summary>
        [Fact]
        public void TheGiftShakesAndTopplesThenTheChestUnlocksAndOpeningItFindsTheTeddyWhoClimbsOutAndPlaysItsGamesUntilItIsPickedUp()
        {
            KidRoom();
            Assert.False(teddy.gameObject.activeSelf);
            Assert.False(laughTrigger.activeSelf);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 3f));
            Driver.Run(3f);
            // For the first 3 s inside the shake zone the gift still rests at y 0.2, to three
            // decimals; the next second it has to rise above 0.3.
            Assert.Equal(0.2f, gift.position.y, 3);
            Driver.Run(1f);
            Assert.True(gift.position.y > 0.3f, "the gift hops");

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 6f));
            Driver.Step(2);
            Assert.True(toppledGift.activeSelf);
            Assert.False(gift.gameObject.activeSelf);
            Assert.False(lid.IsLockedWithKey);
            Assert.False(lid.GetComponent<Rigidbody>().isKinematic);
            Assert.True(teddy.gameObject.activeSelf);
            Assert.True(laughTrigger.activeSelf);
            // The topple alone does not count as finding the teddy; that waits for the lid to
            // open.
            Assert.False(chest.foundTeddy);

            OpenLid();
            Assert.True(chest.foundTeddy);
            Assert.True(teddyAmbience.IsActive);
            Assert.Equal(0.5f, teddy.GetComponent<CapsuleCollider>().height);

            // Each animation the teddy plays ends after its clip: it stands up, climbs out, says its name and follows.
            var nav = teddy.GetComponent<NavMeshAgent>();
            Assert.False(nav.enabled);
            Driver.Run(5f);
            Assert.True(nav.enabled);
            Assert.True(teddy.transform.position.x > -2.5f, "the teddy follows the player");
            Assert.True(drawerHint.activeSelf);
            Driver.Run(10f);
            Assert.False(drawerHint.activeSelf);
            Assert.True(Vector3.Distance(hideStart.position, teddy.transform.position) < 0.5f, "the teddy walks to where its game starts");
            Driver.Run(1.5f);
            Assert.True(Vector3.Angle(teddy.transform.forward, rig.Player.transform.position - teddy.transform.position) < 2f, "the teddy turns to the player");

            // Hide: the player stands at the start and is asked to open the menu; when it is closed again, the toy is hidden.
            EarlyLevelsScene.WalkTo(rig, hideStart.position + new Vector3(0f, 0f, 0.5f));
            Driver.Run(2f);
            Assert.Contains("Press ESC to open the menu" + TextScene.Tag, TextScene.Shown());
            // The menu is opened and Escape then closes it; closing it is what the hide step waits
            // for.
            MenuScene.OpenPauseMenu();
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            Assert.Equal(hidePlace.position, hiddenToy.position);
            Assert.True(hiddenToy.isKinematic);

            // Seek: once the teddy's line has ended, a step away from the toy is colder, one toward it warmer; clicking the toy finds it.
            Driver.Run(6f);
            // The toy sits at (-3, 1.1, 2.5), so the step from about x 2 to x 4 moves the player
            // from about 5 m to 7 m away from it (colder), and the step to x 1 brings it to 4 m
            // (warmer).
            EarlyLevelsScene.WalkTo(rig, new Vector3(4f, 0f, 2.5f));
            Assert.Contains("Colder." + TextScene.Tag, TextScene.Shown());
            Driver.Run(4f);
            EarlyLevelsScene.WalkTo(rig, new Vector3(1f, 0f, 2.5f));
            Assert.Contains("Warmer." + TextScene.Tag, TextScene.Shown());
            Driver.Run(4f);
            // Stands at (-3, 0, 2), half a metre in front of and below the hidden toy, so the
            // click hits it.
            EarlyLevelsScene.WalkTo(rig, hidePlace.position + new Vector3(0f, -1.1f, -0.5f));
            EarlyLevelsScene.Click();
            Assert.False(hiddenToy.isKinematic);
            Driver.Run(4.5f);
            Assert.True(drawerHint.activeSelf);

            // MusicBox: the teddy follows to the music box and waits for it to be clicked, which plays it.
            EarlyLevelsScene.WalkTo(rig, musicBox.position + new Vector3(0f, -1.1f, -0.5f));
            Driver.Run(6f);
            EarlyLevelsScene.Click();
            Assert.True(musicBox.GetComponent<Animation>().isPlaying);
            Assert.False(teddyAmbience.IsActive);
            Driver.Run(7.5f);
            Assert.True(teddyAmbience.IsActive);
            Assert.True(bowlingPinTrigger.activeSelf);

            // ExploreRoom, FindBook, ReadBook: the teddy follows to its book and reads it in its arm, then drops it.
            EarlyLevelsScene.WalkTo(rig, book.position + new Vector3(0f, -0.1f, -0.5f));
            Driver.Run(7f);
            Assert.False(bowlingPinTrigger.activeSelf);
            Assert.Equal(teddyArm, book.transform.parent);
            Driver.Run(10f);
            Assert.Null(book.transform.parent);
            Assert.False(book.isKinematic);

            // PlayWithTrain: by the train the teddy shows the hint and waits until the player starts the train.
            Assert.True(trainHint.activeSelf);
            EarlyLevelsScene.WalkTo(rig, toyTrain.transform.position + new Vector3(0f, -1.1f, -0.45f));
            EarlyLevelsScene.Click();
            Assert.True(toyTrain.trainRunning);

            // PickUpTeddy: the teddy comes to the player, who looks down at it and clicks it up.
            Driver.Run(3f);
            Assert.True(teddyFollow.canPickUpDownTeddy);
            // The player stands 0.1 m behind the teddy along z, and a mouse y of -5 for one second
            // pitches the view down onto it; the axis is then reset to 0 so the look stops before
            // the click.
            EarlyLevelsScene.WalkTo(rig, teddy.transform.position + new Vector3(0f, 0f, -0.1f));
            Driver.SetAxis("mouse y", -5f);
            Driver.Run(1f);
            Driver.SetAxis("mouse y", 0f);
            EarlyLevelsScene.Click();
            Driver.Run(1.5f);
            Assert.False(teddy.gameObject.activeSelf);
            Assert.True(teddyFollow.teddyBackMesh.enabled);
            Assert.False(teddyFollow.canPickUpDownTeddy);
            Assert.True(closet.gameObject.activeSelf);
        }

        /// <summary>
        /// Opening the lid before the gift has toppled leaves giftChecked false, so the teddy stays
        /// hidden and its ambience silent.
        /// </summary>
        [Fact]
        public void TheChestOpenedBeforeTheGiftFellFindsNoTeddy()
        {
            KidRoom();
            OpenLid();
            Driver.Run(1f);
            Assert.False(chest.giftChecked);
            Assert.False(chest.foundTeddy);
            Assert.False(teddyAmbience.IsActive);
            Assert.False(teddy.gameObject.activeSelf);
        }

        /// <summary>
        /// Closing both kid-room closet doors moves the player to the hallway closet; opening the
        /// hallway door first does nothing, and opening it afterwards finishes the mom closet and
        /// loads the next level 2 s later.
        /// </summary>
        [Fact]
        public void ClosingTheClosetDoorsTakesThePlayerToTheHallwayClosetWhoseOpeningStartsTheEnding()
        {
            rig = EarlyLevelsScene.Level("Level00");
            // The closet doors start open at plus and minus 45 degrees, and setting both back to
            // zero counts as closing them.
            var kidDoors = new[] { EarlyLevelsScene.Door("Closet door L", new Vector3(9.5f, 1f, 1.2f), 45f), EarlyLevelsScene.Door("Closet door R", new Vector3(10.5f, 1f, 1.2f), -45f) };
            var hallwayDoor = EarlyLevelsScene.Door("Hallway closet door", new Vector3(0f, 1f, -11.2f));
            var kidCloset = Scene.Object("Kid room closet");
            kidCloset.transform.position = new Vector3(10f, 0f, 0f);
            var hallwayCloset = Scene.Object("Hallway closet");
            hallwayCloset.transform.position = new Vector3(0f, 0f, -10f);
            var closetBack = Scene.Object("Closet back");
            var hallwayBack = EarlyLevelsScene.Inactive("Hallway closet back");
            var nextLevel = EarlyLevelsScene.Inactive("Load Level01");
            // With the intro skipped, part 3 lasts 2 s, after which the next-level object is
            // expected active.
            var cinematic = Scene.Add<Level00Cinematic_Intro>("Cinematic").Set("playIntro", false).Set("part3Duration", 2f);
            cinematic.Set("activateAfterPart3", new[] { nextLevel });

            var mom = EarlyLevelsScene.Zone<Level00_MomCloset>("Mom closet", new Vector3(0f, 1f, -10f));
            mom.Set("doorsNeededToBeOpened", new[] { hallwayDoor }).Set("endingCinematic", cinematic).Set("closetBack", hallwayBack);
            var scary = EarlyLevelsScene.Zone<Level00_ScaryCloset>("Scary closet", new Vector3(10f, 1f, 0f));
            // The voice component's four line fields all get the same clip name.
            var voice = EarlyLevelsScene.New(scary, "voice");
            foreach (var line in new[] { "teddyShutDoorsCompletely", "teddyGoodThisWillDo", "teddyHopeNoMonsters", "teddyIfYoureScaredHug" })
            {
                voice.Set(line, "VA_00_Teddy_14d");
            }
            scary.Set("doorsNeededToBeClosed", kidDoors).Set("kidRoomCloset", kidCloset.transform).Set("hallwayCloset", hallwayCloset.transform);
            scary.Set("closetBack", closetBack.transform).Set("momClosetEvent", mom);
            scary.gameObject.SetActive(true);
            // Teddy use is switched off here and is expected back on 10 s after the player is
            // moved.
            rig.Teddy.canBeUsed = false;
            Driver.Step(2);

            // The hallway closet opened first starts nothing.
            hallwayDoor.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
            Driver.Run(1f);
            Assert.True(hallwayDoor.IsOpen);
            Assert.False(mom.EventCompleted);
            hallwayDoor.transform.localEulerAngles = Vector3.zero;

            EarlyLevelsScene.WalkTo(rig, new Vector3(10.2f, 0f, 0.3f));
            Driver.Run(1f);
            // On failure the message prints the player's position to four decimals.
            Assert.True(Vector3.Distance(new Vector3(10.2f, 0f, 0.3f), rig.Player.transform.position) < 0.05f, rig.Player.transform.position.ToString("F4"));

            foreach (var door in kidDoors)
            {
                door.transform.localEulerAngles = Vector3.zero;
            }
            Driver.Step(3);
            // The player stood at offset (0.2, 0, 0.3) from the kid closet at (10, 0, 0), and is
            // expected at offset (-0.2, 0, -0.3) from the hallway closet at (0, 0, -10); x and z
            // are negated, as a half turn about the vertical axis would do.
            Assert.True(Vector3.Distance(new Vector3(-0.2f, 0f, -10.3f), rig.Player.transform.position) < 0.01f);
            Assert.False(closetBack.activeSelf);
            Assert.True(mom.gameObject.activeSelf);
            Driver.Run(10f);
            Assert.True(rig.Teddy.canBeUsed);

            hallwayDoor.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
            Driver.Run(0.5f);
            Assert.True(mom.EventCompleted);
            Assert.True(hallwayBack.activeSelf);
            Assert.False(nextLevel.activeSelf);
            Driver.Run(2f);
            Assert.True(nextLevel.activeSelf);
        }

        /// <summary>
        /// One click starts the train, its particles and its ambience, and 3.5 s later all three
        /// have stopped.
        /// </summary>
        [Fact]
        public void ClickingTheToyTrainRunsItForItsTimeThenItStops()
        {
            rig = EarlyLevelsScene.Level("Level00");
            // The button at (0, 1.1, 0.45) is in reach of the player at the origin, so the click
            // needs no walk.
            var toy = ToyTrain(new Vector3(0f, 1.1f, 0.45f));
            Driver.Step(2);
            Assert.False(trainAmbience.IsActive);

            EarlyLevelsScene.Click();
            Assert.True(toy.trainRunning);
            Assert.True(trainParticles.activeSelf);
            Assert.True(trainAmbience.IsActive);
            Driver.Run(1f);
            Assert.NotEqual(Quaternion.identity, train.rotation);

            Driver.Run(2.5f);
            Assert.False(toy.trainRunning);
            Assert.False(trainParticles.activeSelf);
            Assert.False(trainAmbience.IsActive);
        }

        [Fact]
        public void TheMotherPicksUpTheKidInReachPutsItInTheCribAndLeavesForTheNextLevel()
        {
            rig = EarlyLevelsScene.Level("Level00");
            rig.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_Hangloose", 1f), "Kid_Hangloose");
            // Mouse look is added to the camera but switched off.
            rig.Camera.gameObject.AddComponent<MouseLook>().enabled = false;
            var door = Scene.Object("Door").AddComponent<Animation>();
            door.AddClip(PlayerRig.Clip("door_tutorial_outro", 1f), "door_tutorial_outro");
            var crib = Scene.Object("Crib");
            crib.transform.position = new Vector3(2f, 0f, 3.5f);
            var outside = Scene.Object("Outside");
            outside.transform.position = new Vector3(0f, 0f, 9f);
            var nextLevel = EarlyLevelsScene.Inactive("Load next level");

            // Every mother clip is 1 s long, and the waits below are sized to that.
            var go = EarlyLevelsScene.Inactive("Motha");
            var animation = go.AddComponent<Animation>();
            foreach (var clip in new[] { "Motha_OpenDoor", "Motha_Walk", "Motha_Huk", "Motha_Pickup", "Motha_WalkCarryKid", "Motha_PutDownKid", "Motha_180", "Motha_Expression_cutie" })
            {
                animation.AddClip(PlayerRig.Clip(clip, 1f), clip);
            }
            // The hands hang under Arm, which hangs under Spine; Arm is passed as the neck, and
            // the hands' 0.6 m trigger box is the reach that picks the player up.
            var arm = Scene.Object("Arm", Scene.Object("Spine", go.transform).transform).transform;
            var hands = EarlyLevelsScene.Inactive("Hands", arm);
            hands.transform.localPosition = new Vector3(0f, 0.8f, 0.5f);
            var reach = hands.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            reach.size = Vector3.one * 0.6f;
            hands.AddComponent<MothaTutorialPickupTrigger>();
            hands.SetActive(true);
            // The mother stands at (0, 0, 3.5), turned 180 degrees to face the player at the
            // origin.
            go.transform.position = new Vector3(0f, 0f, 3.5f);
            go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var mother = go.AddComponent<MothaTutorialEvent>();
            mother.door = door.gameObject;
            mother.player = rig.Player;
            mother.walkToCribPosition = crib.transform;
            mother.outOfDoorPosition = outside.transform;
            mother.neck = arm;
            mother.loadNextLevel = nextLevel;
            go.SetActive(true);

            // Still not picked up after 7 s; 3.5 s later the player is parented to the hands, with
            // Kid and Motor switched off.
            Driver.Run(7f);
            Assert.Null(rig.Player.transform.parent);
            Driver.Run(3.5f);
            Assert.Equal(hands.transform, rig.Player.transform.parent);
            Assert.False(rig.Kid.enabled);
            Assert.False(rig.Motor.enabled);

            // After 6.5 s more the player is released, the mother stands within 0.1 m of the crib
            // at (2, 0, 3.5), and the player lies within 1 m of it.
            Driver.Run(6.5f);
            Assert.Null(rig.Player.transform.parent);
            Assert.True(Vector3.Distance(crib.transform.position, go.transform.position) < 0.1f);
            Assert.True(Vector3.Distance(crib.transform.position, rig.Player.transform.position) < 1f);
            Driver.Run(2f);
            Assert.True(nextLevel.activeSelf);
            // The mother is expected past z 4 on her way to the outside point at z 9.
            Assert.True(go.transform.position.z > 4f, "the mother walks out");
        }
    }
}
