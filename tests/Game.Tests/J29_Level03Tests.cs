/*
 * Exercises Level03 events by building a small scene with the test helpers, driving it with
 * simulated clicks, walks and mouse presses, and asserting on the resulting component states.
 * Mansion.Build returns handles to both puzzle wings, the rig, the loader and the faders. The
 * checkpoint tests pass LoadLastCheckpoint a callback that rebuilds the mansion and reassigns the
 * handle, so the checks after a reload read the new objects. The other tests wire each event
 * component by hand, filling its fields with Set before activating its object, and then check
 * sounds, positions and lock flags over timed runs.
 */
using StandIn;
using UnityEngine;
using Xunit;
using Mansion = Game.Tests.Levels34Scene.Mansion;

namespace Game.Tests
{
    public class J29_Level03Tests : EngineTest
    {
        [Fact]
        public void APlacedPuzzlePieceAndTheCheckpointAreRestoredWhenTheCheckpointIsLoaded()
        {
            // m is reassigned inside the reload callback below, so every later check reads the
            // rebuilt scene rather than the one destroyed by the load.
            var m = Mansion.Build();
            // Two steps run before any input so the built objects are already running when the
            // player acts.
            Driver.Step(2);

            // The piece is picked up, taken from the inventory and put in its slot behind.
            EarlyLevelsScene.Click();
            // The first click only picks the piece up; it is placed after it has been taken from
            // the inventory and clicked again.
            Assert.Equal(new[] { InventoryItem.Level3LeftWingPickup }, Inventory.Items);
            Levels34Scene.TakeFromInventory();
            EarlyLevelsScene.Click();
            Assert.True(m.Left.missingPuzzlePiece.enabled);
            Assert.Empty(Inventory.Items);
            // Placing the piece opens the occlusion portal at once, while the roots' _Amount only
            // reaches 1 after the 1.5 s run.
            Assert.True(m.Left.occlusionPortal.open);
            Driver.Run(1.5f);
            Assert.Equal(1f, m.LeftRoots.material.GetFloat("_Amount"));

            // The left painting fades as the player walks past its trigger; the checkpoint saves.
            EarlyLevelsScene.WalkTo(m.Rig, new Vector3(0f, 0f, -4f));
            Driver.Run(1.2f);
            Assert.Equal(1f, m.LeftPainting.material.GetVector("_CurrentFrame").x);
            // The checkpoint trigger sits at z -8, beyond the painting trigger at -4, so walking
            // to -8 saves a state in which the left piece is already placed.
            Levels34Scene.Checkpoint(CheckpointIdentifier.Level03RightWingStart, new Vector3(0f, 1f, -8f));
            EarlyLevelsScene.WalkTo(m.Rig, new Vector3(0f, 0f, -8f));
            Assert.Equal(new[] { InventoryItem.Level3LeftWingPickup }, BootScene.Saved().level3CompletedPuzzlePieces);

            // The reload must restore the left slot from the saved completed-pieces list, since
            // the scene is built anew.
            Levels34Scene.LoadLastCheckpoint(() => m = Mansion.Build());

            Assert.True(m.Left.missingPuzzlePiece.enabled);
            Assert.False(m.Left.itemInWorld.gameObject.activeSelf);
            Assert.True(m.Left.occlusionPortal.open);
            Assert.Equal(1f, m.LeftRoots.material.GetFloat("_Amount"));
            // The right wing was never touched, so its slot stays empty and its pickup stays in
            // the world.
            Assert.False(m.Right.missingPuzzlePiece.enabled);
            Assert.True(m.Right.itemInWorld.gameObject.activeSelf);
            // The player is expected at the loader's rightWingStartSpawnPoint, the spawn for the
            // saved checkpoint identifier.
            Assert.Equal(m.Loader.transform.Find("rightWingStartSpawnPoint").position, m.Rig.Player.transform.position);
            Assert.False(m.StartSlide.activeSelf);
            Assert.False(m.LeftFader.gameObject.activeSelf);
            Assert.False(m.LeftPainting.enabled);
            Assert.False(m.RightPainting.enabled);
            Assert.True(m.LeftWingEnd.gameObject.activeSelf);
            Assert.False(m.RightWingEnd.gameObject.activeSelf);
            // The reload must not log any exception, which the state checks above could otherwise
            // hide.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void APieceFitsOnlyItsOwnSlotAndPickingUpTheRightWingPieceUnlocksTheAirDuct()
        {
            var m = Mansion.Build();
            // The air duct is looked up by name in the puzzle's table and cast, so that its lock
            // can be checked.
            var duct = (DoorBehaviour)m.Puzzle.Get("kidRoomAirduct");
            EarlyLevelsScene.WalkTo(m.Rig, new Vector3(3f, 0f, 0f));
            EarlyLevelsScene.Click();
            // The duct unlocks as soon as the right-wing piece is picked up, before it is placed
            // anywhere.
            Assert.False(duct.IsLocked);
            Levels34Scene.TakeFromInventory();

            // At the origin, the left slot is in front of the player, and it must refuse the
            // right-wing piece.
            EarlyLevelsScene.WalkTo(m.Rig, Vector3.zero);
            EarlyLevelsScene.Click();
            Assert.False(m.Left.missingPuzzlePiece.enabled);
            Assert.Equal(new[] { InventoryItem.Level3RightWingPickup }, Inventory.Items);
            // The refused piece stays in the inventory and stays selected, so it can be carried
            // straight to its own slot.
            Assert.True(Inventory.IsItemCurrentlySelected(InventoryItem.Level3RightWingPickup));

            EarlyLevelsScene.WalkTo(m.Rig, new Vector3(3f, 0f, 0f));
            EarlyLevelsScene.Click();
            Assert.True(m.Right.missingPuzzlePiece.enabled);
            Assert.Empty(Inventory.Items);
            // Only the placed right-wing piece appears in the puzzle's serialisable state.
            Assert.Equal(new[] { InventoryItem.Level3RightWingPickup }, m.Puzzle.GetSerializableState());
        }

        [Fact]
        public void WithNoCheckpointReachedTheLevelLoadsAsNewAndAPlacedPieceIsNotKept()
        {
            // This test repeats the placing from the first test, but no checkpoint is ever
            // created, so nothing is saved.
            var m = Mansion.Build();
            Driver.Step(2);
            EarlyLevelsScene.Click();
            Levels34Scene.TakeFromInventory();
            EarlyLevelsScene.Click();
            Assert.True(m.Left.missingPuzzlePiece.enabled);
            EarlyLevelsScene.WalkTo(m.Rig, new Vector3(0f, 0f, -4f));

            // With no checkpoint, the reload gives a fresh level: the piece is back in the world,
            // the start slide and left fader are on, and the player is at the origin.
            Levels34Scene.LoadLastCheckpoint(() => m = Mansion.Build());

            Assert.False(m.Left.missingPuzzlePiece.enabled);
            Assert.True(m.Left.itemInWorld.gameObject.activeSelf);
            Assert.Empty(Inventory.Items);
            Assert.True(m.StartSlide.activeSelf);
            Assert.True(m.LeftFader.gameObject.activeSelf);
            Assert.True(m.LeftPainting.enabled);
            Assert.False(m.LeftWingEnd.gameObject.activeSelf);
            Assert.False(m.RightWingEnd.gameObject.activeSelf);
            Assert.Equal(Vector3.zero, m.Rig.Player.transform.position);
            Assert.Equal(CheckpointIdentifier.None, BootScene.Saved().gameProgress.currentCheckpoint);
        }

        /// <summary>
        /// Each clip is given a 5 s length, longer than any gap in these tests between a sound
        /// starting and its isPlaying check.
        /// </summary>
        static AudioSource Sound(string name)
        {
            var source = Scene.Add<AudioSource>(name);
            source.clip = new AudioClip { length = 5f };
            return source;
        }

        // Job: the knife the player pulls out of the tree trunk (with the carry, stepping back) shuffles the painting
        // room's four paintings, and three seconds later the water splashes and the woman mumbles.
        [Fact]
        public void TheKnifePulledOutOfTheTrunkShufflesThePaintingsThenTheWaterSplashes()
        {
            var rig = EarlyLevelsScene.Level("Level03");
            var knife = InteractionScene.Prop("Knife", new Vector3(0f, 1.1f, 0.45f), Vector3.one * 0.2f, Tag.GravityGunPickup);
            // The fixed joint holds the knife in the trunk until a pull exceeds its break force of
            // 20.
            knife.gameObject.AddComponent<FixedJoint>().breakForce = 20f;
            var paintings = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                paintings[i] = Scene.Object("Painting " + i).transform;
                // The paintings start at x 0 to 3, so their order after the shuffle can be read
                // from their x positions.
                paintings[i].position = new Vector3(i, 2f, 10f);
            }
            var splash = Sound("Splashing water");
            var room = EarlyLevelsScene.Zone<Level03Event03_PaintingRoomWaterSplash>("Painting room", new Vector3(0f, 1f, 10f));
            room.Set("knifeInTreeTrunk", knife.gameObject.AddComponent<JointBreakReporter>()).Set("splashingWater", splash)
                .Set("mumblingWomanVoice", Sound("Mumbling")).Set("paintings", paintings);
            // The zone is activated only after every field has been set, so the component sees
            // them filled when it starts.
            room.gameObject.SetActive(true);
            Driver.Run(0.5f);

            // Holding the button carries the knife; stepping back 0.5 m then pulls hard enough to
            // break the joint.
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, -0.5f));
            Driver.SetMouseButton(0, false);
            // The result is exact: painting 0 ends at x 2, painting 1 at 0, painting 2 at 3 and
            // painting 3 at 1.
            Assert.Equal(new[] { 2f, 0f, 3f, 1f }, System.Array.ConvertAll(paintings, p => p.position.x));
            Driver.Run(2.5f);
            // At 2.5 s the splash is still silent; by 3.1 s it plays, which brackets the
            // three-second delay.
            Assert.False(splash.isPlaying);
            Driver.Run(0.6f);
            Assert.True(splash.isPlaying);
        }

        [Fact]
        public void TheHydaWalksThroughTheKitchenFromItsTriggerWithItsSoundsAndIsGoneAtTheEnd()
        {
            var rig = EarlyLevelsScene.Level("Level03");
            var hyda = Scene.Object("Hyda");
            hyda.transform.position = new Vector3(10f, 0f, 10f);
            Scene.Object("Hyda mesh", hyda.transform).AddComponent<Animator>();
            var mover = EarlyLevelsScene.Zone<Level03Event06_MoveHyda>("Kitchen Hyda trigger", new Vector3(0f, 1f, 4f));
            // With speed 3, each 3 m leg of the path (5,5)→(5,8)→(8,8) takes about a second.
            mover.Set("hyda", hyda.transform).Set("movementSpeed", 3f);
            mover.startPosition = MonsterScene.Point("Start", 5f, 5f).transform;
            mover.path = new[] { MonsterScene.Point("Door", 5f, 8f).transform, MonsterScene.Point("Out", 8f, 8f).transform };
            // The kitchen object stays inactive until its fields, including the mover under its
            // own field name, have been set.
            var kitchen = EarlyLevelsScene.Inactive("Kitchen").AddComponent<Level03Event_Kitchen>();
            var starts = Sound("Hyda starts moving");
            var done = Sound("Hyda done moving");
            kitchen.Set("hydraMoverKitchen", mover).Set("hydaStartsMovingSound", starts).Set("hydaDoneMovingSound", done);
            mover.gameObject.SetActive(true);
            kitchen.gameObject.SetActive(true);
            Driver.Step(2);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 4f));
            Assert.True(starts.isPlaying);
            // Entering the trigger snaps the Hyda from (10,0,10) to within 1 m of the start point
            // and starts its sound.
            Assert.InRange(Vector3.Distance(hyda.transform.position, mover.startPosition.position), 0f, 1f);
            Driver.Run(0.9f);
            Assert.InRange(Vector3.Distance(hyda.transform.position, mover.path[0].position), 0f, 0.1f);
            Assert.True(hyda.activeSelf);
            Assert.False(done.isPlaying);
            Driver.Run(1.3f);
            // After the last leg, the Hyda is deactivated and the done sound plays.
            Assert.False(hyda.activeSelf);
            Assert.True(done.isPlaying);
        }

        [Fact]
        public void TheHydaDoorKeyUsedOnThePadlockUnlocksTheDoor()
        {
            var rig = Levels34Scene.Level("Level03", InventoryItem.Level3HydaDoorKey);
            // The door starts locked with a key, and the padlock sits at (0,1.1,0.4), close in
            // front of the player at the origin.
            var door = EarlyLevelsScene.Door("Hyda door", new Vector3(3f, 1f, 3f), lockedWithKey: true);
            var padlock = Levels34Scene.Target("Padlock", new Vector3(0f, 1.1f, 0.4f));
            var ev = EarlyLevelsScene.Inactive("Hyda door event").AddComponent<Level03Event_HydaDoor>();
            ev.Set("padlock", padlock).Set("door", door);
            ev.gameObject.SetActive(true);
            Inventory.AddItem(InventoryItem.Level3HydaDoorKey);
            Driver.Step(2);

            Levels34Scene.TakeFromInventory();
            EarlyLevelsScene.Click();
            // Using the key hides the padlock, consumes the key and clears both lock flags on the
            // door.
            Assert.False(padlock.gameObject.activeSelf);
            Assert.Empty(Inventory.Items);
            Assert.False(door.IsLockedWithKey);
            Assert.False(door.IsLocked);
        }
    }
}
