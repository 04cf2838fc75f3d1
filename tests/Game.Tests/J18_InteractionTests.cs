/*
 * Tests the player's hand interactions: carrying props, dragging doors and drawers, pushing a
 * wardrobe, turning cranks, plugging into a socket, the crosshair's choice of texture and an
 * endless drawer's blockers. Props are laid out with InteractionScene before or after Build, which
 * spawns the player and steps two frames. Input goes through Driver's mouse button, axes and
 * pointer. Walk moves the player's transform directly rather than through movement input. Private
 * fields of the components under test are filled with the chaining Set while their object is
 * inactive, and the object is activated afterwards.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J18_InteractionTests : EngineTest
    {
        /// <summary>
        /// Set by Build, so a test calls Build before anything that reads it.
        /// </summary>
        PlayerRig rig;

        void Build()
        {
            rig = InteractionScene.Player();
            Driver.Step(2);
        }

        /// <summary>
        /// Presses or releases the left button and steps two frames so the change is seen. The
        /// button stays in that state until the next Click.
        /// </summary>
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
                // Each frame adds offset/frames. For example, (1,0,0) over 60 frames moves about
                // 0.0167 m a frame and the whole offset in total.
                rig.Player.transform.position += offset / frames;
                Driver.Step();
            }
        }

        [Fact]
        public void ThePlayerPicksUpAnObjectCarriesItAndDropsIt()
        {
            // Placed before Build so it is already in the scene when the player first aims. Prop
            // returns the prop's Rigidbody.
            var toy = InteractionScene.Prop("Toy", new Vector3(0f, 1f, 0.6f), Vector3.one * 0.3f, Tag.GravityGunPickup);
            Build();
            var gun = Object.FindObjectOfType<GravityGunSingular>();

            Click(true);
            // A press alone picks the toy up: the gun's CurrentObject becomes the toy's body.
            Assert.Equal(toy, gun.CurrentObject);
            Walk(new Vector3(1f, 0f, 0f), 60);
            Driver.Run(0.5f);
            Assert.Equal(toy, gun.CurrentObject);
            // After the player walks 1 m along x, the carried toy has followed to x 0.9 to 1.1.
            Assert.InRange(toy.position.x, 0.9f, 1.1f);

            Click(false);
            Assert.Null(gun.CurrentObject);
        }

        static DoorBehaviour Door(Vector3 at, bool locked)
        {
            // A 0.8 by 2 m slab with no tag, hinged about the vertical axis. DoorBehaviour's lock
            // is taken from locked.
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
            Build();
            var opener = rig.Player.GetComponent<DoorOpener>();

            Click(true);
            Assert.True(opener.IsActive);
            // With the button held, pushing the mouse forward on its y axis for half a second
            // swings the door open.
            Driver.SetAxis("mouse y", 1f);
            Driver.Run(0.5f);
            Assert.True(door.IsOpen);
            Driver.SetAxis("mouse y", 0f);
            Click(false);
            Assert.False(opener.IsActive);

            // Moves the player 3 m along x to face the locked door, and steps so the aim updates.
            rig.Player.transform.position = new Vector3(3f, 0f, 0f);
            Driver.Step(2);
            Click(true);
            Driver.SetAxis("mouse y", 1f);
            Driver.Run(0.5f);
            // On the locked door the opener does not stay active, and the door stays shut.
            Assert.False(opener.IsActive);
            Assert.True(lockedDoor.IsLocked);
            Assert.False(lockedDoor.IsOpen);
            // Get reads DoorOpener's private audioLocked source, which is expected to be playing.
            Assert.True(((PlayerAudioSource)opener.Get("audioLocked")).AreAnyonePlaying());
        }

        [Fact]
        public void ADrawerSlidesOutAsThePlayerStepsBack()
        {
            Build();
            var cabinet = Scene.Object("Cabinet drawer");
            // The cabinet is inactive while its box and Drawer are set up, so Drawer starts with
            // direction and distance already set.
            cabinet.SetActive(false);
            cabinet.transform.position = new Vector3(0f, 1.1f, 0.5f);
            var front = InteractionScene.Prop("Drawer box", cabinet.transform.position, new Vector3(0.5f, 0.2f, 0.3f), Tag.Drawer);
            // The box, tagged Drawer, is what the player aims at. Parenting it to the cabinet
            // makes it move with the cabinet.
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

            // The box starts at z 0.5. After the player backs 0.3 m, the test expects it at z 0.2
            // to 0.4, drawn toward the player.
            Assert.InRange(front.position.z, 0.2f, 0.4f);
            // x stays 0 to three decimals, so the drawer has moved only along z.
            Assert.Equal(0f, front.position.x, 3);
        }

        [Fact]
        public void APushedWardrobeFollowsThePlayer()
        {
            // A 0.8 by 1.4 by 0.6 box whose centre sits at half its height, so it stands on the
            // floor.
            var wardrobe = InteractionScene.Prop("Wardrobe", new Vector3(0f, 0.7f, 0.8f), new Vector3(0.8f, 1.4f, 0.6f), Tag.Pushable);
            Build();

            Click(true);
            Driver.Run(0.5f);
            Walk(new Vector3(0f, 0f, 0.5f), 60);
            Driver.Run(0.3f);
            // Walking 0.5 m forward moves it from z 0.8 to between 1.2 and 1.4.
            Assert.InRange(wardrobe.position.z, 1.2f, 1.4f);

            Click(false);
            Walk(new Vector3(0f, 0f, -0.5f), 60);
            // After release, walking back leaves it in place, so only a held push moves it.
            Assert.InRange(wardrobe.position.z, 1.2f, 1.4f);
        }

        [Fact]
        public void APushedWardrobeTurnsWithThePlayer()
        {
            var wardrobe = InteractionScene.Prop("Wardrobe", new Vector3(0f, 0.7f, 0.8f), new Vector3(0.8f, 1.4f, 0.6f), Tag.Pushable);
            Build();

            Click(true);
            Driver.Run(0.5f);
            Driver.SetAxis("mouse x", 2f);
            // Mouse x at 2 for 12 frames turns the player, and the test expects 10 to 40° of yaw.
            Driver.Step(12);
            Driver.SetAxis("mouse x", 0f);
            Driver.Run(0.5f);
            var yaw = rig.Player.transform.eulerAngles.y;
            Assert.InRange(yaw, 10f, 40f);
            // The wardrobe's yaw matches the player's to zero decimals, that is, to the nearest
            // degree.
            Assert.Equal(yaw, wardrobe.rotation.eulerAngles.y, 0);
        }

        /// <summary>
        /// A crank wheel of type T ahead of the player, turned to face the given way, hinged about its forward
        /// axis; setup sets its fields before it starts. A tall wheel, so that its centre is within reach of the
        /// player's feet.
        /// </summary>
        static T Crank<T>(Quaternion facing, System.Action<T> setup = null) where T : RotatableCrank
        {
            // A 0.3 by 0.9 by 0.1 wheel with its centre 0.7 m up and 0.4 m ahead.
            var crank = InteractionScene.Prop("Crank", new Vector3(0f, 0.7f, 0.4f), new Vector3(0.3f, 0.9f, 0.1f));
            crank.transform.rotation = facing;
            // A separate object marks the axis at the wheel's centre. It is not parented to the
            // crank, so it stays put while the wheel turns.
            var axle = Scene.Object("Crank forward");
            axle.transform.position = crank.position;
            axle.transform.rotation = facing;
            // Deactivated so that every field, including those set in setup, is in place before
            // the components start.
            crank.gameObject.SetActive(false);
            crank.gameObject.AddComponent<HingeJoint>().axis = Vector3.forward;
            crank.gameObject.AddComponent<HingeJointExtendedLimits>().Set("maxAngle", 720f);
            var handle = crank.gameObject.AddComponent<T>();
            handle.crank = crank;
            handle.Set("crankForward", axle.transform).Set("lookAtPoint", crank.transform);
            setup?.Invoke(handle);
            crank.gameObject.SetActive(true);
            Driver.Step(2);
            return handle;
        }

        [Fact]
        public void ACrankTurnsWhenTheMouseCircles()
        {
            Build();
            // Smoothing is off, so each frame's axis values reach the crank as set.
            Settings.MouseSmoothing = 0f;
            var handle = Crank<RotatableCrank>(Quaternion.identity);
            var crank = handle.crank;
            var limits = crank.GetComponent<HingeJointExtendedLimits>();

            Click(true);
            Assert.True(handle.isCrankBeingRotated);
            for (int i = 0; i < 90; i++)
            {
                // The mouse traces a circle as (sin a, -cos a) with a rising 0.2 rad a frame. Over
                // 90 frames, a reaches 17.8 rad, about 2.8 loops.
                float angle = i * 0.2f;
                Driver.SetAxis("mouse x", Mathf.Sin(angle));
                Driver.SetAxis("mouse y", -Mathf.Cos(angle));
                Driver.Step();
            }
            // The wheel spins about its z axis at more than 0.1 rad/s.
            Assert.True(Mathf.Abs(crank.angularVelocity.z) > 0.1f);
            // Its extended limits count the few degrees the wheel has turned, the way it spins.
            Assert.InRange(limits.CurrentAngle, -6f, -3f);
            Click(false);
            // Releasing the button ends the rotation.
            Assert.False(handle.isCrankBeingRotated);
        }

        /// <summary>The pointer at the angle (degrees, clockwise from up) on a circle round the screen's centre.</summary>
        static void PointAt(float degrees)
        {
            // Angle 0 puts the pointer 200 px above the centre and angle 90 puts it 200 px to the
            // right, using x = w/2 + 200 sin a and y = h/2 + 200 cos a, with y growing upward.
            float a = degrees * Mathf.Deg2Rad;
            Driver.SetPointer(Screen.width / 2f + 200f * Mathf.Sin(a), Screen.height / 2f + 200f * Mathf.Cos(a));
        }

        [Fact]
        public void ADirectInputCrankFollowsThePointerWhileHeldAndStopsOnRelease()
        {
            // While turned, the crank reads the button's release only in its physics step (the input handler takes
            // no input then): at 50 frames a second every frame holds one.
            Driver.DeltaTime = Time.fixedDeltaTime;
            Build();
            // The wheel faces the player, its handle up.
            var handle = Crank<RotatableCrankDirectInput>(Quaternion.Euler(0f, 180f, 0f), h => h
                .Set("crankCenterTransform", h.transform).Set("worldRotationAxis", h.transform.forward)
                .Set("maxDeltaAng", 45f).Set("forceMultiplierDirectInput", 10f));
            var crank = handle.crank;

            // The player grabs the handle with the pointer on it and waits for the view to settle on the wheel.
            PointAt(0f);
            Click(true);
            Driver.Run(1f);
            Assert.True(handle.isCrankBeingRotated);
            // While the handle is held, the game state switches to CrankDirectInput.
            Assert.Equal(GameManager.SystemState.CrankDirectInput, GameManager.State);

            // A quarter turn clockwise, round the wheel's centre: the handle comes round to the right.
            for (int i = 1; i <= 30; i++)
            {
                // Thirty steps of 3° move the pointer from 3° round to 90°, right of centre.
                PointAt(i * 3f);
                Driver.Step();
            }
            Driver.Run(1f);
            // Once settled, the wheel's up is (1, 0) to one decimal: a quarter turn, handle to the
            // right.
            Assert.Equal(1f, crank.transform.up.x, 1);
            Assert.Equal(0f, crank.transform.up.y, 1);

            Click(false);
            Assert.False(handle.isCrankBeingRotated);
            Assert.Equal(GameManager.SystemState.Playing, GameManager.State);
            // Release stops the wheel dead and gives control back to Playing.
            Assert.Equal(Vector3.zero, crank.angularVelocity);
            PointAt(180f);
            Driver.Run(0.5f);
            // Pointing at the bottom after release no longer turns the wheel.
            Assert.Equal(1f, crank.transform.up.x, 1);
        }

        [Fact]
        public void APlugCarriedIntoItsSocketStaysThereAndOpensTheSlidingDoor()
        {
            var plug = InteractionScene.Prop("Plug", new Vector3(0f, 1.1f, 0.5f), Vector3.one * 0.2f, Tag.GravityGunPickup);
            // AttachableRigidBody makes the carried plug one that the socket can take.
            plug.gameObject.AddComponent<AttachableRigidBody>();
            Build();
            // The socket, a 0.4 m cube, sits at z 1.6, which is 1.1 m past the plug's z of 0.5.
            var socket = InteractionScene.Zone<AttachmentPoint>("Socket", new Vector3(0f, 1.1f, 1.6f), Vector3.one * 0.4f);
            socket.Set("attachmentPoint", socket.transform);
            socket.gameObject.SetActive(true);
            var door = InteractionScene.Prop("Sliding door", new Vector3(0f, 1f, 3f), new Vector3(1f, 2f, 0.1f));
            door.isKinematic = true;
            // Closed marks the door's start, and Open lies 1 m along +x from it.
            var closed = Scene.Object("Closed");
            closed.transform.position = door.position;
            var open = Scene.Object("Open");
            open.transform.position = door.position + Vector3.right;
            var slider = door.gameObject.AddComponent<AutomaticSlidingDoor>();
            slider.Set("doorRB", door).Set("openPosition", open.transform).Set("closedPosition", closed.transform)
                .Set("attachments", new[] { socket }).Set("audioDOOR", rig.Player.GetComponent<DoorOpener>().Get("audioLocked"));
            var gun = Object.FindObjectOfType<GravityGunSingular>();
            Driver.Run(0.5f);
            // The door stays shut while the socket is empty.
            Assert.Equal(0f, door.position.x, 3);

            Click(true);
            // Walking 1.1 m forward carries the plug from z 0.5 to 1.6, into the socket.
            Walk(new Vector3(0f, 0f, 1.1f), 60);
            Driver.Run(0.2f);

            Assert.True(socket.IsCurrentlyAttached);
            // Once attached, the plug is no longer held by the gun.
            Assert.Null(gun.CurrentObject);
            Driver.Run(1.5f);
            // The door reaches Open's x of 1 within 1.5 s.
            Assert.Equal(1f, door.position.x, 3);
        }

        static string Crosshair()
        {
            // Steps two frames so the renderer picks up the current aim, then returns the
            // texture's name.
            Driver.Step(2);
            return CrosshairRenderer.Instance.CrosshairTexture.name;
        }

        [Fact]
        public void TheCrosshairShowsWhatTheAimedObjectOffers()
        {
            InteractionScene.Prop("Toy", new Vector3(0f, 1.1f, 0.5f), Vector3.one * 0.2f, Tag.GravityGunPickup);
            InteractionScene.Prop("Far toy", new Vector3(2f, 1.1f, 0.9f), Vector3.one * 0.2f, Tag.GravityGunPickup);
            // There is a near toy ahead, a far toy at x 2 and z 0.9, and a key-locked door at x 4.
            // Nothing is placed near x 6.
            Door(new Vector3(4f, 1f, 0.5f), false).IsLockedWithKey = true;
            Build();

            Assert.Equal("handInteractable", Crosshair());
            Assert.Equal(1f, CrosshairRenderer.Instance.CrosshairAlpha);
            Click(true);
            Assert.Equal("handInteracting", Crosshair());
            Click(false);

            rig.Player.transform.position = new Vector3(2f, 0f, 0f);
            Assert.Equal("handInteractable", Crosshair());
            // The far toy shows the same hand at alpha 0.2 instead of 1.
            Assert.Equal(0.2f, CrosshairRenderer.Instance.CrosshairAlpha);

            rig.Player.transform.position = new Vector3(4f, 0f, 0f);
            Assert.Equal("handLocked", Crosshair());

            rig.Player.transform.position = new Vector3(6f, 0f, 0f);
            // With nothing in front, the crosshair falls back to the centre dot.
            Assert.Equal("middleOfScreenDot", Crosshair());
        }

        [Fact]
        public void TheEndlessDrawerReachesFurtherOnceItsBlockerIsCarriedAway()
        {
            var block = InteractionScene.Prop("Blocking box", new Vector3(0f, 1.1f, 0.5f), Vector3.one * 0.3f, Tag.GravityGunPickup);
            Build();
            // The zone is a 0.6 m cube around the 0.3 m block, reaching 0.3 m from its centre on
            // each side.
            var blocker = InteractionScene.Zone<UnlockWhenRemoved>("First blocker", block.position, Vector3.one * 0.6f);
            blocker.Set("blockingRigidbody", block);
            blocker.gameObject.SetActive(true);
            var drawer = Scene.Object("Endless drawer");
            drawer.SetActive(false);
            // Placed well away from the player, so it plays no part in the aiming.
            drawer.transform.position = new Vector3(5f, 0.5f, 5f);
            drawer.AddComponent<Rigidbody>().useGravity = false;
            var joint = drawer.AddComponent<ConfigurableJoint>();
            var endless = drawer.AddComponent<EndlessDrawer>();
            endless.firstBlockerDistance = 1f;
            endless.secondBlockerDistance = 4f;
            endless.Set("firstBlocker", blocker)
                .Set("afterEndTrigger", Scene.Add<PhysicsEventForwarder>("After end"))
                .Set("secondBlocker", Scene.Add<BetterTrigger>("Second blocker"))
                .Set("secondBlockerPlayerTrigger", Scene.Add<BetterTrigger>("Second blocker player trigger"))
                .Set("secondBlockerDoor", Scene.Add<Rigidbody>("Second blocker door"));
            drawer.SetActive(true);
            Driver.Run(0.5f);
            // While the block is in place, the joint's limit equals firstBlockerDistance, 1.
            Assert.Equal(1f, joint.linearLimit.limit);

            Click(true);
            // Carries the block 1 m along -x, well past the zone's 0.3 m reach.
            Walk(new Vector3(-1f, 0f, 0f), 60);
            Click(false);

            // With the block gone, the limit becomes secondBlockerDistance, 4.
            Assert.Equal(4f, joint.linearLimit.limit);
        }
    }
}
