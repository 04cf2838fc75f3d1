using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests
{
    public class W8Debug : EngineTest
    {
        readonly ITestOutputHelper o;
        public W8Debug(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Dbg()
        {
            var r = PlayerRig.Build();
            var zone = new GameObject("NoRunning").AddComponent<BoxCollider>();
            zone.transform.position = new Vector3(0f, 0.5f, 3f); zone.size = new Vector3(4f, 1f, 2f);
            zone.isTrigger = true;
            zone.gameObject.AddComponent<NoRunningZone>().Set("playerWalkSpeed", 0.5f);
            Driver.SetKey(KeyCode.W, true);
            Driver.SetKey(KeyCode.LeftShift, true);
            for (int i = 0; i < 60; i++) { Driver.Step(); if (i % 5 == 0) o.WriteLine($"{i} z {r.Player.transform.position.z} sprint {r.Kid.IsSprinting} allow {r.Kid.allowSprinting} walk {r.Kid.walkSpeed} state {AnimationStateMachine.CurrentMovementState}"); }
            foreach (var l in Driver.Log) o.WriteLine(l);
        }
    }
}
