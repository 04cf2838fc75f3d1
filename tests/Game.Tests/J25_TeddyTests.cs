using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class J25_TeddyTests : EngineTest
    {
        readonly ITestOutputHelper o;
        public J25_TeddyTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            var r = PlayerRig.Build();
            r.Player.transform.position = new Vector3(0f, 0f, 0f);
            var teddy = MonsterScene.Teddy(5f, 0f);
            var follow = Scene.Object("TeddyFollow").AddComponent<LevelHub_TeddyFollow>();
            follow.teddyRB = teddy.GetComponent<Rigidbody>();
            follow.teddyLocomotion = teddy.locomotion ?? teddy.GetComponent<AgentLocomotion>();
            follow.teddyBackMesh = Scene.Object("TeddyBack", r.Player.transform).AddComponent<SkinnedMeshRenderer>();
            Driver.Step(2);
            follow.StartFollowPlayer();
            for (int i = 0; i < 20; i++) { Driver.Run(0.25f); o.WriteLine($"{Time.time:F2} pos {teddy.transform.position} act {teddy.gameObject.activeSelf}"); }
            r.Player.transform.position = new Vector3(0f, 0f, 8f);
            for (int i = 0; i < 20; i++) { Driver.Run(0.25f); o.WriteLine($"{Time.time:F2} pos {teddy.transform.position} act {teddy.gameObject.activeSelf}"); }
            follow.StopFollowPlayer();
            r.Player.transform.position = new Vector3(8f, 0f, 8f);
            for (int i = 0; i < 20; i++) { Driver.Run(0.25f); o.WriteLine($"{Time.time:F2} pos {teddy.transform.position} act {teddy.gameObject.activeSelf}"); }
            foreach (var l in Driver.Log) o.WriteLine(l);
        }
    }
}
