using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J18_InteractionTests : EngineTest
    {
        PlayerRig rig;

        void Start()
        {
            rig = InteractionScene.Player();
            Driver.Step(2);
        }

        static void Click(bool held)
        {
            Driver.SetMouseButton(0, held);
            Driver.Step(2);
        }

        /// <summary>Walks the player by the offset over the given number of frames.</summary>
        void Walk(Vector3 offset, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                rig.Player.transform.position += offset / frames;
                Driver.Step();
            }
        }

        [Fact]
        public void ThePlayerPicksUpAnObjectCarriesItAndDropsIt()
        {
            var toy = InteractionScene.Prop("Toy", new Vector3(0f, 1f, 0.6f), Vector3.one * 0.3f, Tag.GravityGunPickup);
            Start();
            var gun = Object.FindObjectOfType<GravityGunSingular>();

            Click(true);
            Assert.Equal(toy, gun.CurrentObject);
            Walk(new Vector3(1f, 0f, 0f), 60);
            Driver.Run(0.5f);
            Assert.Equal(toy, gun.CurrentObject);
            Assert.InRange(toy.position.x, 0.9f, 1.1f);

            Click(false);
            Assert.Null(gun.CurrentObject);
        }

        static DoorBehaviour Door(Vector3 at, bool locked)
        {
            var body = InteractionScene.Prop("Door", at, new Vector3(0.8f, 2f, 0.05f));
            body.gameObject.AddComponent<HingeJoint>().axis = Vector3.up;
            var door = body.gameObject.AddComponent<DoorBehaviour>();
            door.IsLocked = locked;
            return door;
        }

        [Fact]
        public void ADoorSwingsOpenWhenDraggedButALockedDoorStaysShut()
        {
            var door = Door(new Vector3(0f, 1f, 0.5f), false);
            var lockedDoor = Door(new Vector3(3f, 1f, 0.5f), true);
            Start();
            var opener = rig.Player.GetComponent<DoorOpener>();

            Click(true);
            Assert.True(opener.IsActive);
            Driver.SetAxis("mouse y", 1f);
            Driver.Run(0.5f);
            Assert.True(door.IsOpen);
            Driver.SetAxis("mouse y", 0f);
            Click(false);
            Assert.False(opener.IsActive);

            rig.Player.transform.position = new Vector3(3f, 0f, 0f);
            Driver.Step(2);
            Click(true);
            Driver.SetAxis("mouse y", 1f);
            Driver.Run(0.5f);
            Assert.False(opener.IsActive);
            Assert.True(lockedDoor.IsLocked);
            Assert.False(lockedDoor.IsOpen);
            Assert.True(((PlayerAudioSource)opener.Get("audioLocked")).AreAnyonePlaying());
        }

        [Fact]
        public void ADrawerSlidesOutAsThePlayerStepsBack()
        {
            Start();
            var cabinet = Scene.Object("Cabinet drawer");
            cabinet.SetActive(false);
            cabinet.transform.position = new Vector3(0f, 1.1f, 0.5f);
            var front = InteractionScene.Prop("Drawer box", cabinet.transform.position, new Vector3(0.5f, 0.2f, 0.3f), Tag.Drawer);
            front.transform.parent = cabinet.transform;
            var drawer = cabinet.AddComponent<Drawer>();
            drawer.direction = Vector3.forward;
            drawer.distance = 0.4f;
            cabinet.SetActive(true);
            Driver.Step(2);

            Click(true);
            Assert.True(rig.Player.GetComponent<DrawerOpener>().IsActive);
            Walk(new Vector3(0f, 0f, -0.3f), 30);
            Driver.Run(0.5f);
            Click(false);

            Assert.InRange(front.position.z, 0.2f, 0.4f);
            Assert.Equal(0f, front.position.x, 3);
        }

        [Fact]
        public void APushedWardrobeFollowsThePlayer()
        {
            var wardrobe = InteractionScene.Prop("Wardrobe", new Vector3(0f, 0.7f, 0.8f), new Vector3(0.8f, 1.4f, 0.6f), Tag.Pushable);
            Start();
            var pushing = rig.Player.GetComponent<Pushing>();

            Click(true);
            Driver.Run(0.5f);
            Walk(new Vector3(0f, 0f, 0.5f), 60);
            Driver.Run(0.3f);
            Assert.InRange(wardrobe.position.z, 1.2f, 1.4f);

            Click(false);
            Walk(new Vector3(0f, 0f, -0.5f), 60);
            Assert.InRange(wardrobe.position.z, 1.2f, 1.4f);
        }

        [Fact]
        public void ACrankTurnsWhenTheMouseCircles()
        {
            Start();
            Settings.MouseSmoothing = 0f;
            // A tall wheel, so that its centre is within reach of the player's feet.
            var crank = InteractionScene.Prop("Crank", new Vector3(0f, 0.7f, 0.4f), new Vector3(0.3f, 0.9f, 0.1f));
            var axle = Scene.Object("Crank forward");
            axle.transform.position = crank.position;
            crank.gameObject.SetActive(false);
            var handle = crank.gameObject.AddComponent<RotatableCrank>();
            handle.crank = crank;
            handle.Set("crankForward", axle.transform).Set("lookAtPoint", crank.transform);
            crank.gameObject.SetActive(true);
            Driver.Step(2);

            Click(true);
            Assert.True(handle.isCrankBeingRotated);
            for (int i = 0; i < 90; i++)
            {
                float angle = i * 0.2f;
                Driver.SetAxis("mouse x", Mathf.Sin(angle));
                Driver.SetAxis("mouse y", -Mathf.Cos(angle));
                Driver.Step();
            }
            Assert.True(Mathf.Abs(crank.angularVelocity.z) > 0.1f);
            Click(false);
            Assert.False(handle.isCrankBeingRotated);
        }
    }
}
