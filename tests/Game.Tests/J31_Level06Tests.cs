using StandIn;
using UnityEngine;
using Xunit;
using Factory = Game.Tests.EndLevelsScene.Factory;

namespace Game.Tests
{
    public class J31_Level06Tests : EngineTest
    {
        static bool Playing(Factory f, string clip)
        {
            return f.PistonAnimations.TrueForAll(a => a.IsPlaying(clip));
        }

        // Job: items burnt in both ovens make them hot; the control panel then starts the pistons and the elevator,
        // whose lever, pulled down, takes it to the lower floor.
        [Fact]
        public void OvensThenControlPanelThenPistonsThenElevator()
        {
            var rig = EarlyLevelsScene.Level("Level06_Forest");
            var f = Factory.Build();
            Driver.Run(0.5f);
            foreach (var i in new[] { 0, 1 })
            {
                InteractionScene.MoveTo(f.Burnables[i], f.Ovens[i].transform.position);
                Assert.True(f.Ovens[i].IsAtMaxTemp);
            }

            EndLevelsScene.ClickAt(rig, 0f);
            Assert.True(f.Master.AllOvensActivated);
            Assert.Equal(Color.green, f.PanelButton.GetComponent<Renderer>().material.color);
            Driver.Run(1.5f);
            Assert.True(Playing(f, "PistonStomp Fast"));
            Assert.Equal(Color.green, f.Lever.GetComponent<Renderer>().material.color);

            // The player holds the lever and pulls it down until its handle hangs under the pivot.
            EarlyLevelsScene.WalkTo(rig, new Vector3(5f, 0f, 0f));
            Driver.SetMouseButton(0, true);
            Driver.Run(0.1f);
            f.Lever.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
            Driver.Run(0.1f);
            Driver.SetMouseButton(0, false);
            Driver.Run(2f);
            Assert.True(f.EngineRun.IsActive);
            Driver.Run(2f);
            Assert.Equal(f.LowerFloor.position, f.Elevator.transform.position);
            Assert.False(f.Elevator.isElevatorRunning);
            Assert.False(f.EngineRun.IsActive);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        // The control panel clicked before both ovens are hot does nothing: no pistons, no elevator, whose lever
        // then moves nothing; once the second oven is hot the same click works.
        [Fact]
        public void ThePanelBeforeTheOvensAndTheLeverBeforeThePanelDoNothing()
        {
            var rig = EarlyLevelsScene.Level("Level06_Forest");
            var f = Factory.Build();
            Driver.Run(0.5f);
            InteractionScene.MoveTo(f.Burnables[0], f.Ovens[0].transform.position);
            EndLevelsScene.ClickAt(rig, 0f);
            Driver.Run(1.5f);
            Assert.False(f.Master.AllOvensActivated);
            Assert.False(Playing(f, "PistonStomp Fast"));

            EarlyLevelsScene.WalkTo(rig, new Vector3(5f, 0f, 0f));
            Driver.SetMouseButton(0, true);
            f.Lever.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
            Driver.Run(0.2f);
            Driver.SetMouseButton(0, false);
            Driver.Run(3f);
            Assert.False(f.EngineRun.IsActive);
            Assert.NotEqual(f.LowerFloor.position, f.Elevator.transform.position);

            InteractionScene.MoveTo(f.Burnables[1], f.Ovens[1].transform.position);
            EndLevelsScene.ClickAt(rig, 0f);
            Assert.True(f.Master.AllOvensActivated);
        }

        // Pulling the plug out of its socket idles the pistons; the lever does nothing until the plug is put in
        // the new socket, then switches them to stomping.
        [Fact]
        public void ThePistonLeverWorksOnlyWithThePlugInTheNewSocket()
        {
            var rig = EarlyLevelsScene.Level("Level06_Forest");
            var f = Factory.Build();
            Driver.Run(0.5f);
            InteractionScene.MoveTo(f.Burnables[0], f.Ovens[0].transform.position);
            InteractionScene.MoveTo(f.Burnables[1], f.Ovens[1].transform.position);
            EndLevelsScene.ClickAt(rig, 0f);
            Driver.Run(1.5f);

            // The player takes hold of the plug and steps back: its joint breaks.
            var plug = (JointBreakReporter)f.Pistons.Get("plug");
            EarlyLevelsScene.WalkTo(rig, new Vector3(-8f, 0f, 0f));
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            EarlyLevelsScene.WalkTo(rig, new Vector3(-8f, 0f, -0.5f));
            Driver.SetMouseButton(0, false);
            Driver.Run(1.5f);
            Assert.True(Playing(f, "PistonIdle"));
            EndLevelsScene.ClickAt(rig, -3f);
            Driver.Run(1.5f);
            Assert.True(Playing(f, "PistonIdle"));

            InteractionScene.MoveTo(plug, ((Component)f.Pistons.Get("socket")).transform.position);
            EndLevelsScene.ClickAt(rig, -3f);
            Driver.Run(1.5f);
            Assert.True(Playing(f, "PistonStomp"));
        }

        // Job: a checkpoint reached in the level is where Load Last Checkpoint puts the player again, with the items
        // that checkpoint holds; the forest intro does not play again.
        [Fact]
        public void TheHubCheckpointIsRestoredWithItsItems()
        {
            var rig = EndLevelsScene.Level06(out var intro);
            GameProgress.currentProgress.currentLevel = GameLevel.Level06;
            Driver.Run(0.5f);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 5f));
            Assert.Equal(CheckpointIdentifier.Level06Hub, BootScene.Saved().gameProgress.currentCheckpoint);

            Assert.True(intro.activeSelf);
            Levels34Scene.LoadLastCheckpoint(() => rig = EndLevelsScene.Level06(out intro));
            Assert.False(intro.activeSelf);
            Assert.Equal(new Vector3(8f, 0f, -8f), rig.Player.transform.position);
            Assert.True(Inventory.HasItem(InventoryItem.Level4ToyElephant));
            Assert.True(Inventory.HasItem(InventoryItem.Level4TeddyArm));
        }

        // Job: the end trigger plays the father's last lines, records the trophy, saves the level as completed and
        // loads the credits.
        [Fact]
        public void TheEndRecordsTheTrophySavesAndLoadsTheCredits()
        {
            TrophiesPS4.achievementData = new System.Collections.Generic.List<string>();
            var rig = InteractionScene.Player();
            InteractionScene.Spawner(rig);
            GameProgress.currentProgress.currentLevel = GameLevel.Level06;
            EndLevelsScene.Ending(new Vector3(0f, 1f, 5f));
            Driver.Run(0.5f);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 5f));
            Driver.Run(0.5f);
            Assert.Contains(TextScene.Shown(), t => t.StartsWith("You're safe now."));
            Driver.Run(15f);
            Assert.Contains(((TrophiesPS4.TrophyIndex)0).ToString(), TrophiesPS4.achievementData);
            Assert.Contains(GameLevel.Level06, BootScene.Saved().gameProgress.completedMainLevels);
            Assert.Equal("_Credits", Driver.LoadedLevel);
        }

        // Job: in the dark forest each lamp the player reaches lights the next, some at once, some after their
        // delay, with the chain's switch-on sound; a lamp that hands itself to the chain's script is lit there too.
        [Fact]
        public void EachForestLampReachedLightsTheNext()
        {
            var rig = EarlyLevelsScene.Level("Level06_Forest");
            var sounds = Scene.Add<Level06bEvent01_Lights>("Lights");
            sounds.lightOnSound = new AudioClip { name = "LightOn", length = 1f };
            var light04 = EndLevelsScene.ForestLight<Level06b_Light04>("Light04", new Vector3(0f, 1f, 30f));
            var flicker = light04.gameObject.AddComponent<Animation>();
            flicker.clip = PlayerRig.Clip("Flicker", 2f);
            flicker.AddClip(flicker.clip, "Flicker");
            var light03 = EndLevelsScene.ForestLight<Level06b_Light03>("Light03", new Vector3(0f, 1f, 20f)).Set("nextLight", light04);
            var light02 = EndLevelsScene.ForestLight<Level06b_Light02>("Light02", new Vector3(0f, 1f, 10f)).Set("nextLight", light03);
            var light01 = EndLevelsScene.ForestLight<Level06b_Light01>("Light01", new Vector3(0f, 1f, 5f)).Set("nextLight", light02);
            var handOver = EndLevelsScene.ForestLight<Level06b_Light>("Clearing light", new Vector3(10f, 1f, 0f));
            foreach (var lamp in new Component[] { light01, light02, light03, handOver })
            {
                lamp.gameObject.SetActive(true);
            }
            Driver.Run(0.5f);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 5f));
            Assert.True(light02.GetComponent<Light>().enabled);
            Assert.True(light02.GetComponent<AudioSource>().isPlaying);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 10f));
            Driver.Run(4f);
            Assert.False(light03.GetComponent<Light>().enabled);
            Driver.Run(1.2f);
            Assert.True(light03.GetComponent<Light>().enabled);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 20f));
            Assert.True(light04.GetComponent<Light>().enabled);
            Assert.True(light04.GetComponent<Animation>().isPlaying);

            EarlyLevelsScene.WalkTo(rig, new Vector3(10f, 0f, 0f));
            Assert.True(handOver.GetComponent<Light>().enabled);
        }

        // The condenser: the lever pulled home lights its lamp and sets off warning batch 2 only; the handle pushed
        // home lights all its lamps; the button then starts the piston, the belt (carrying what lies on it
        // backwards) and the elevator.
        [Fact]
        public void TheCondenserLeverHandleAndButtonStartTheMachinery()
        {
            var rig = EarlyLevelsScene.Level("Level06_Forest");
            var c = EndLevelsScene.Condenser.Build();
            Driver.Run(0.5f);
            // The player pulls the lever nearly home about its hinge (it rests at its lower limit, -30).
            c.Lever.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(29f, 0f, 0f));
            Driver.Run(0.1f);
            Assert.True(c.LeverLight.activeSelf);
            Assert.True(c.WarningLights[1].enabled);
            Assert.False(c.WarningLights[0].enabled);

            EndLevelsScene.ClickAt(rig, 2f);
            Assert.False(c.Event.EventCompleted);
            c.Handle.GetComponent<Rigidbody>().MoveRotation(Quaternion.Euler(30f, 0f, 0f));
            Driver.Run(0.1f);
            EndLevelsScene.ClickAt(rig, 2f);
            Assert.True(c.Event.EventCompleted);
            Driver.Run(1f);
            Assert.True(c.Piston.isPlaying);
            Assert.True(c.Belt.IsRunning);
            Assert.True(c.Box.position.z < -10.5f);
            Assert.Equal(Color.green, c.Factory.Lever.GetComponent<Renderer>().material.color);
        }
    }
}
