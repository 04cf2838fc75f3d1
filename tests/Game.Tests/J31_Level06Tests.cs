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
            var rig = EarlyLevelsScene.Level("Level06");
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
    }
}
