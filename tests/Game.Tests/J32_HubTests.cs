using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;
using Hub = Game.Tests.EndLevelsScene.Hub;

namespace Game.Tests
{
    public class J32_HubTests : EngineTest
    {
        // The player turns the crank as long as it can be turned; returns the seconds it took.
        static float TurnTheCrank(Hub h)
        {
            var crank = h.Crank.GetComponent<RotatableCrank>();
            var crankBody = h.Crank.GetComponent<Rigidbody>();
            float seconds = 0f;
            for (; crank.IsUsable && seconds < 5f; seconds += 0.05f)
            {
                crankBody.angularVelocity = new Vector3(0f, 0f, 5f);
                Driver.Run(0.05f);
            }
            return seconds;
        }

        // Runs the seconds, adding each text that comes on screen to the lines (without its style tag).
        static void Play(float seconds, List<string> lines)
        {
            foreach (var (text, _) in TextScene.Watch(seconds))
            {
                var line = text.Replace(TextScene.Tag, "").Trim();
                if (!lines.Contains(line))
                {
                    lines.Add(line);
                }
            }
        }

        // Job: back from level 02, the hub saves itself as the current level, opens the second entry (its objects
        // shown, its door unlocked), shows the first level's pipe, and hands the player level 02's fragment.
        [Fact]
        public void TheHubOpensTheEntryOfTheLevelLastCompleted()
        {
            var h = Hub.Build(GameLevel.Level02);
            Driver.Run(0.5f);
            var saved = BootScene.Saved().gameProgress;
            Assert.Equal(GameLevel.LevelHub, saved.currentLevel);
            Assert.Equal(CheckpointIdentifier.None, saved.currentCheckpoint);
            Assert.Equal(new[] { false, true, false, false }, System.Array.ConvertAll(h.PostLevelObjects, o => o.activeSelf));
            Assert.Equal(new[] { true, false, false, false }, System.Array.ConvertAll(h.Pipes, o => o.activeSelf));
            Assert.False(h.Doors[1].IsLocked);
            Assert.True(h.Doors[2].IsLocked);
            Assert.True(Inventory.HasItem(InventoryItem.Level2Fragment));
            Assert.Equal(InventoryItem.Level2Fragment, h.Load.CurrentKeyObjectInventoryItem);
        }

        // Job: the input machine takes the fragment held in hand, shuts when its pipe door is closed, and once its
        // crank has turned a full round sends the item down the pipes: the level's pipe appears and the door
        // buttons open.
        [Fact]
        public void TheInputMachineTakesTheItemAndOpensTheButtonsAfterTheCrank()
        {
            var h = Hub.Build(GameLevel.Level02);
            Driver.Run(0.5f);
            h.Machine.EnableInputMachine();
            Levels34Scene.TakeFromInventory();
            EndLevelsScene.ClickAt(h.Rig, 0f);
            Driver.Run(5f);
            Assert.False(Inventory.HasItem(InventoryItem.Level2Fragment));
            var door = h.PipeDoor.GetComponent<DoorBehaviour>();
            Assert.False(door.IsLocked);

            // The player swings the pipe door shut about its hinge, then turns the crank round.
            h.PipeDoor.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(0f, -118f, 0f));
            Driver.Step(2);
            Assert.True(door.IsLocked);
            Assert.True(h.Crank.GetComponent<RotatableCrank>().IsUsable);
            // A round at the crank's top speed of 3 radians a second.
            Assert.InRange(TurnTheCrank(h), 2f, 2.5f);
            Assert.True(h.Buttons.playerButton.IsCovered);
            Driver.Run(5f);
            Assert.True(h.Pipes[1].activeSelf);
            Driver.Run(3.5f);
            Assert.False(h.Buttons.playerButton.IsCovered);
            Assert.False(h.Buttons.teddyButton.IsCovered);
        }

        // Job: on the first visit teddy comes out of the pipe and follows the kid; at its trigger it picks the toy up and
        // puts it back and explains the door and the machine; once the fragment is in and the crank turned it goes to
        // the door buttons, and when the kid presses the button after teddy holds its own the exit opens and teddy has
        // its last lines.
        [Fact]
        public void TeddysFirstVisitGoesFromTheToyToTheOpenExit()
        {
            var h = Hub.Build(GameLevel.Level01);
            h.TeddysFirstVisit();
            var lines = new List<string>();
            Driver.Run(6f);
            Assert.True(h.Teddy.gameObject.activeSelf);

            EarlyLevelsScene.WalkTo(h.Rig, new Vector3(0f, 0f, -6f));
            var toyBody = h.Toy.transform.GetChild(0).GetComponent<Rigidbody>();
            var toyAt = h.Toy.transform.position;
            Play(4.5f, lines);
            Assert.Same(h.TeddyHand.transform, h.Toy.transform.parent);
            // Teddy walks to the toy itself, not after the kid.
            Assert.InRange(Vector3.Distance(h.Teddy.transform.position, toyAt), 0f, 0.35f);
            Assert.True(toyBody.isKinematic);
            Assert.False(toyBody.GetComponent<Collider>().enabled);
            // The hand lets go 3 s after the pick-up starts, though its clip is 4 s.
            Play(3f, lines);
            Assert.Null(h.Toy.transform.parent);
            Assert.False(toyBody.isKinematic);
            Assert.True(toyBody.GetComponent<Collider>().enabled);

            Play(33f, lines);
            Assert.Equal(new[]
            {
                "Look at that strange door.", "We need to find a way to open it.", "What's that over there?", "I think something goes in here.",
                "Let's see where this pipe leads.", "Press [Tab] and pick an item to use it", "Bring me what you found.", "We can put it in the machine.",
            }, lines);

            // The kid puts the fragment in, shuts the pipe door and turns the crank.
            Levels34Scene.TakeFromInventory();
            EndLevelsScene.ClickAt(h.Rig, 0f);
            Driver.Run(5f);
            Assert.False(Inventory.HasItem(InventoryItem.Level1Fragment));
            h.PipeDoor.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(0f, -118f, 0f));
            Driver.Step(2);
            TurnTheCrank(h);
            lines.Clear();
            Play(12f, lines);
            Assert.Equal(new[] { "Over here!", "Come on, follow me.", "Press the button!" }, lines);

            // Pressed alone, the kid's button springs back, but teddy takes it as pressed and goes on well before
            // its 16 s wait ends, then holds its own button down.
            EndLevelsScene.ClickAt(h.Rig, 2f);
            Play(10f, lines);
            Assert.Equal(new[] { "Well done!", "Are you ready?" }, lines.GetRange(3, lines.Count - 3));
            Assert.True(h.Buttons.teddyButton.Pressed);
            Assert.False(h.Buttons.playerButton.Pressed);
            // It stands at its button's front mark.
            Assert.InRange(Vector3.Distance(h.Teddy.transform.position, new Vector3(4f, 0f, -0.3f)), 0f, 0.35f);

            EndLevelsScene.ClickAt(h.Rig, 2f);
            Driver.Run(1f);
            Assert.True(h.Buttons.BothButtonsActivated);
            Assert.True(h.DoorEffects.activeSelf);
            lines.Clear();
            Play(16f, lines);
            Assert.True(h.Blocker.GetComponent<Collider>().isTrigger);
            Assert.Equal(new[] { "Let's keep going.", "We did it!", "One door is open.", "There are more doors to open.", "Pick me up, please!" }, lines);
            // The scene has no SpawnManager: the subtitles' look at SpawnManager.IsDead makes an empty one, whose Start fails.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception") && !l.Contains("at SpawnManager.Start()"));
        }

        // The deposit clicked with the fragment still in the inventory, not in hand, takes nothing.
        [Fact]
        public void TheMachineTakesNothingNotHeldInHand()
        {
            var h = Hub.Build(GameLevel.Level02);
            Driver.Run(0.5f);
            h.Machine.EnableInputMachine();
            EndLevelsScene.ClickAt(h.Rig, 0f);
            Driver.Run(5f);
            Assert.True(Inventory.HasItem(InventoryItem.Level2Fragment));
            Assert.False(h.Rig.Player.GetComponent<Animation>().IsPlaying("Kid_PutInPipe"));
            Assert.True(h.Rig.Motor.canControl.NoneSet());
        }

        // The player's button pressed alone springs back up; with teddy's pressed first and the final activation
        // allowed (as teddy's hub event does) it stays down, both count as pressed, and the exit opens.
        [Fact]
        public void BothDoorButtonsOpenTheExitButOneAloneSpringsBack()
        {
            var h = Hub.Build(GameLevel.Level02);
            Driver.Run(1f);
            h.Buttons.Ready();
            Driver.Run(1f);
            EndLevelsScene.ClickAt(h.Rig, 2f);
            Driver.Run(0.3f);
            EarlyLevelsScene.WalkTo(h.Rig, Vector3.zero);
            Driver.Run(1.5f);
            Assert.False(h.Buttons.playerButton.Pressed);

            h.Buttons.AllowFinalActivation = true;
            h.Buttons.playerButton.StayPressed = true;
            h.Buttons.PressTeddyButton(true);
            Driver.Run(1f);
            EndLevelsScene.ClickAt(h.Rig, 2f);
            Driver.Run(1f);
            Assert.True(h.Buttons.BothButtonsActivated);

            h.Machine.ActivateExitVoid();
            Driver.Run(4f);
            Assert.False(h.Blocker.GetComponent<Collider>().isTrigger);
            Driver.Run(2f);
            Assert.True(h.Blocker.GetComponent<Collider>().isTrigger);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        // Job: the imagination sphere clicked shows its doors, fades them and itself away and makes the key; the key
        // comes alive once teddy's light has been on it three seconds without a break, and once picked up the
        // deposit pipe takes over.
        [Fact]
        public void TheSphereMakesTheKeyWhichTeddysLightWakesForThePipe()
        {
            var rig = EarlyLevelsScene.Level("LevelHub");
            var sphere = EndLevelsScene.Sphere(new Vector3(0f, 20f, 0f));
            var coneBox = Object.FindObjectOfType<ConeTrigger>().transform;
            Driver.Run(0.5f);
            EndLevelsScene.ClickAt(rig, -6f);
            Driver.Run(0.5f);
            Assert.True(sphere.imaginationObjects.TrueForAll(d => d.activeSelf));
            Driver.Run(6f);
            Assert.False(sphere.GetComponent<Renderer>().enabled);
            Driver.Run(4f);
            var key = sphere.GetComponentInChildren<ImaginationObject>();
            Assert.NotNull(key);

            // Teddy's light on the key for two seconds, away, then on it again: only an unbroken three seconds
            // wake it.
            coneBox.position = sphere.transform.position;
            Driver.Run(2f);
            coneBox.position = new Vector3(0f, 20f, 0f);
            Driver.Run(0.5f);
            coneBox.position = sphere.transform.position;
            Driver.Run(2f);
            var body = key.GetComponent<Rigidbody>();
            Assert.False(body.useGravity);
            for (int i = 0; i < 100 && !body.useGravity; i++)
            {
                Driver.Step();
            }
            Assert.True(body.useGravity);

            EarlyLevelsScene.Click();
            Driver.Run(0.2f);
            Assert.False(key.gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<ItemPipe>().enabled);
        }
    }
}
