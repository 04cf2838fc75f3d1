using StandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class J18_InteractionTests : EngineTest
    {
        readonly ITestOutputHelper o;
        public J18_InteractionTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Explore()
        {
            Debug.isDebugBuild = true;
            var rig = PlayerRig.Build();
            var box = GameObject.CreatePrimitive(PrimitiveType.Cube);
            box.name = "Box";
            box.transform.localScale = Vector3.one * 0.3f;
            box.transform.position = new Vector3(0f, 1f, 0.6f);
            var rb = box.AddComponent<Rigidbody>();
            rb.useGravity = false;
            box.AddComponent<MultiTag>().tags = Tag.GravityGunPickup;
            Driver.Step(10);
            o.WriteLine(rig.Camera.transform.parent.parent.name + rig.Camera.transform.parent.localPosition + " twist " + rig.Camera.transform.parent.position + " " + rig.Player.transform.Find("CameraCatParent").position + rig.Player.transform.position + " cam " + rig.Camera.transform.position + " fwd " + rig.Camera.transform.forward);
            var rc = rig.Player.GetComponent<PlayerRaycaster>();
            o.WriteLine("hit " + rc.HasHit + " close " + rc.HasCloseHit);
            Driver.SetMouseButton(0, true);
            Driver.Step(3);
            var gun = Object.FindObjectOfType<GravityGunSingular>();
            o.WriteLine("held " + gun.CurrentObject);
            rig.Player.transform.position = new Vector3(1, 0, 0);
            Driver.Run(1f);
            o.WriteLine("box " + box.transform.position + " held " + gun.CurrentObject);
            foreach (var l in Driver.Log) o.WriteLine(l);
        }
    }
}
