using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class W9Scratch : EngineTest
    {
        readonly ITestOutputHelper o;
        public W9Scratch(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Scratch()
        {
            var rig = PlayerRig.Build();
            var twist = rig.CameraBehaviour.transform;
            o.WriteLine("0 " + twist.localPosition);
            for (int i = 0; i < 3; i++) { Driver.Step(); o.WriteLine(i + " " + twist.localPosition + " cam " + rig.Camera.transform.position); }
        }
    }
}
