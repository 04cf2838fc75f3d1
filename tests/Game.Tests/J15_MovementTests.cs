/*
 * Exercises the player's movement components in the simulated engine: each test builds a player
 * rig or a bare scene object, drives keys, mouse axes and frames through Driver, then asserts on
 * speeds, positions, movement states and animation weights. Speed turns the motor's last-frame
 * velocity into a horizontal speed for comparison with the kid's walk, run and crawl speeds, and
 * Box places plain box colliders that serve as ceilings, thresholds and trigger zones.
 * AddLocomotion fills LocomotionV2's private clip set by reflection, and other tests pass it as
 * the build callback when they need that component's animation.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J15_MovementTests : EngineTest
    {
        static float Speed(PlayerRig r)
        {
            // The y component is dropped, so a velocity of (3, -9.8, 4) yields 5; gravity and
            // steps never affect the speed asserts.
            var v = r.Motor.VelocityLastFrame;
            return new Vector2(v.x, v.z).magnitude;
        }

        static BoxCollider Box(string name, Vector3 center, Vector3 size)
        {
            // The collider is solid by default; callers that want a trigger set isTrigger
            // themselves, as the no-running-zone tests do.
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.position = center;
            box.size = size;
            return box;
        }

        [Fact]
        public void KeysWalkRunCrawlAndStandThePlayer()
        {
            var r = PlayerRig.Build();
            Driver.Run(1f);
            Assert.True(r.Motor.IsGrounded);
            Assert.Equal(AnimationStateMachine.MovementState.Idle, AnimationStateMachine.CurrentMovementState);

            // Each key state is held for a full second so speed and movement state settle before
            // they are checked.
            Driver.SetKey(KeyCode.W, true);
            Driver.Run(1f);
            Assert.Equal(AnimationStateMachine.MovementState.Walk, AnimationStateMachine.CurrentMovementState);
            Assert.Equal(r.Kid.walkSpeed, Speed(r), 2);
            // More than 1 m along +z after a second of walking shows that forward input moves the
            // player along z.
            Assert.True(r.Player.transform.position.z > 1f);

            Driver.SetKey(KeyCode.LeftShift, true);
            Driver.Run(1f);
            Assert.True(r.Kid.IsSprinting);
            Assert.Equal(AnimationStateMachine.MovementState.Run, AnimationStateMachine.CurrentMovementState);
            Assert.Equal(r.Kid.runSpeed, Speed(r), 2);
            // Shift is released before the crawl so the crawl check compares against crawlSpeed
            // and not a sprint.
            Driver.SetKey(KeyCode.LeftShift, false);

            // A single press, not a held key, is enough to enter the crawl; Space later ends it.
            Driver.PressKey(KeyCode.LeftControl);
            Driver.Run(1f);
            Assert.True(CrawlingController.IsCrawling);
            Assert.Equal(AnimationStateMachine.MovementState.Crawl, AnimationStateMachine.CurrentMovementState);
            Assert.Equal(r.Kid.crawlSpeed, Speed(r), 2);

            Driver.SetKey(KeyCode.W, false);
            Driver.Run(1f);
            Assert.Equal(AnimationStateMachine.MovementState.CrawlIdle, AnimationStateMachine.CurrentMovementState);
            Driver.PressKey(KeyCode.Space);
            Driver.Run(1.5f);
            Assert.False(CrawlingController.IsCrawling);
            Assert.Equal(AnimationStateMachine.MovementState.Idle, AnimationStateMachine.CurrentMovementState);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void CrawlingKidCannotStandUpUnderALowCeiling()
        {
            var r = PlayerRig.Build();
            Driver.PressKey(KeyCode.LeftControl);
            Driver.Run(1f);
            // The box spans y 0.65 to 0.75 and is added only after the kid is already crawling, so
            // the crawl itself is not blocked by it.
            var table = Box("Table", new Vector3(0f, 0.7f, 0f), new Vector3(1f, 0.1f, 1f));

            Driver.PressKey(KeyCode.Space);
            Driver.Run(1.5f);
            Assert.True(CrawlingController.IsCrawling);
            // The log line names the blocking collider, which is why the box is called Table.
            Assert.Contains(Driver.Log, l => l.Contains("Cant Stand Up, Blocking Object: Table"));

            // DestroyImmediate removes the collider at once, so the second Space press finds
            // nothing overhead and the kid stands.
            Object.DestroyImmediate(table.gameObject);
            Driver.PressKey(KeyCode.Space);
            Driver.Run(1.5f);
            Assert.False(CrawlingController.IsCrawling);
        }

        [Fact]
        public void SprintingPastTheLevelLimitMakesTheKidFallOver()
        {
            var r = PlayerRig.Build();
            // The current level selects which sprint limit applies; 4.5 s of sprinting stays under
            // it while the camera effects build, one more second passes it.
            GameProgress.currentProgress.currentLevel = GameLevel.Level00;
            Driver.SetKey(KeyCode.W, true);
            Driver.SetKey(KeyCode.LeftShift, true);
            Driver.Run(4.5f);
            Assert.True(r.Kid.IsSprinting);
            Assert.False(CrawlingController.IsCrawling);
            // Sprinting narrows the view by 8 to 10 degrees from Settings.FieldOfView and raises
            // motion blur to between 0.3 and 0.5.
            Assert.InRange(r.Camera.fieldOfView, Settings.FieldOfView - 10f, Settings.FieldOfView - 8f);
            Assert.InRange(r.Camera.GetComponent<MotionBlur>().blurAmount, 0.3f, 0.5f);

            Driver.Run(1f);
            Assert.True(CrawlingController.IsCrawling);
            Assert.False(r.Kid.IsSprinting);
            // Falling over ends in a crawl at crawlSpeed, not in the idle state.
            Assert.Equal(r.Kid.crawlSpeed, Speed(r), 2);
        }
    
        // LocomotionV2 with every clip of its set, as the player prefab holds it.
        internal static void AddLocomotion(PlayerRig r)
        {
            var loco = r.Player.AddComponent<LocomotionV2>();
            // The clip set is a private instance field, so it is found by reflection and its type
            // is read at runtime rather than named here.
            var clipsField = typeof(LocomotionV2).GetField("animationClips", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var clips = System.Activator.CreateInstance(clipsField.FieldType);
            foreach (var f in clipsField.FieldType.GetFields())
            {
                // Each AnimationClip field gets a 1-second clip named "Kid_" plus the field name,
                // so a field named idle yields Kid_idle, which the idle-blend test looks up; every
                // other field gets an empty clip array.
                f.SetValue(clips, f.FieldType == typeof(AnimationClip) ? PlayerRig.Clip("Kid_" + f.Name, 1f) : (object)new AnimationClip[0]);
            }
            // The filled set is written back onto the component only after all of its fields are
            // set.
            clipsField.SetValue(loco, clips);
        }

        [Fact]
        public void RunningIntoALowStepTripsTheKidAndSlowsTheRunForTheTripClip()
        {
            var r = PlayerRig.Build(rig =>
            {
                AddLocomotion(rig);
                rig.Motor.Set("useTripping", true);
            });
            // A 4 cm high, 20 cm deep box across the path 1.5 m ahead forms the low step the
            // running kid trips on.
            Box("Threshold", new Vector3(0f, 0.02f, 1.5f), new Vector3(2f, 0.04f, 0.2f));
            var runSpeed = r.Kid.runSpeed;
            Driver.SetKey(KeyCode.W, true);
            Driver.SetKey(KeyCode.LeftShift, true);
            // The slowdown lasts only for the trip clip, so the lowest runSpeed over 60 frames is
            // tracked instead of reading it afterwards.
            var slowest = runSpeed;
            for (int i = 0; i < 60; i++)
            {
                Driver.Step();
                slowest = Mathf.Min(slowest, r.Kid.runSpeed);
            }
            // The trip halves the run speed exactly, e.g. 6 becomes 3.
            Assert.Equal(runSpeed * 0.5f, slowest);
            Driver.Run(1.5f);
            // Within 1.5 s after that, runSpeed is back at its starting value.
            Assert.Equal(runSpeed, r.Kid.runSpeed);
        }

        [Fact]
        public void StandingStillBlendsTheIdleClipInFully()
        {
            var r = PlayerRig.Build(AddLocomotion);
            // Eight seconds of standing still leaves the blend time to bring Kid_idle to full
            // weight.
            Driver.Run(8f);
            Assert.Equal(1f, r.Player.GetComponent<Animation>()["Kid_idle"].weight, 2);
        }

        [Fact]
        public void NoRunningZoneBlocksSprintingAndSlowsWalkingInside()
        {
            var r = PlayerRig.Build();
            // The zone spans z 2 to 4 in front of the player, so the sprint starts outside it and
            // runs into it.
            var zone = Box("NoRunning", new Vector3(0f, 0.5f, 3f), new Vector3(4f, 1f, 2f));
            zone.isTrigger = true;
            zone.gameObject.AddComponent<NoRunningZone>().Set("playerWalkSpeed", 0.5f);
            var walkSpeed = r.Kid.walkSpeed;
            Driver.SetKey(KeyCode.W, true);
            Driver.SetKey(KeyCode.LeftShift, true);
            Driver.Run(0.25f);
            Assert.True(r.Kid.IsSprinting);

            Driver.Run(0.75f);
            // A position between 1.8 and 4 puts the player at or inside the zone when sprinting is
            // checked.
            Assert.InRange(r.Player.transform.position.z, 1.8f, 4f);
            Assert.False(r.Kid.IsSprinting);
            // A walk speed below the start but not yet at half shows the slowdown fades in rather
            // than jumping to the 0.5 factor.
            Assert.True(r.Kid.walkSpeed < walkSpeed);
            Assert.True(r.Kid.walkSpeed >= walkSpeed * 0.5f);
        }

        [Fact]
        public void NoRunningZoneSlowsWalkingFullyToItsFactorWithinTheFade()
        {
            var r = PlayerRig.Build();
            // This 4 by 4 zone is centred on the player, who is inside it from the start without
            // moving.
            var zone = Box("NoRunning", new Vector3(0f, 0.5f, 0f), new Vector3(4f, 1f, 4f));
            zone.isTrigger = true;
            zone.gameObject.AddComponent<NoRunningZone>().Set("playerWalkSpeed", 0.5f);
            var walkSpeed = r.Kid.walkSpeed;
            Driver.Run(1f);
            // After one second the fade is complete: a walkSpeed of 2 would read 1.
            Assert.Equal(walkSpeed * 0.5f, r.Kid.walkSpeed, 2);
        }

        [Fact]
        public void StairsCutsceneScrubsWithArrowsAndHandsTheKidBack()
        {
            var r = PlayerRig.Build();
            Driver.Step();
            // The stairs lock flag and the inactive player set up the state the cutscene later
            // undoes; the final asserts check both are cleared.
            r.Motor.canControl.AddFlag(CharacterMotor.CanControlLockMasks.KidStairsMergeTrigger);
            r.Player.SetActive(false);
            var target = Scene.Object("StairsBottom");
            target.transform.position = new Vector3(2f, 0f, 5f);
            var stairs = Scene.Object("StairsCutscene");
            var anim = stairs.AddComponent<Animation>();
            anim.AddClip(PlayerRig.Clip("Take 001", 3f), "Take 001");
            anim.Play("Take 001");
            var down = stairs.AddComponent<MovementDownStairs>();
            down.animationclipname = "Take 001";
            down.playerPrefab = r.Player;
            down.target = target;
            // With speed 0 the clip speed depends on input alone; holding A sets it to 0.1.
            down.speed = 0f;

            Driver.SetKey(KeyCode.A, true);
            Driver.Step(2);
            Assert.Equal(0.1f, anim["Take 001"].speed, 3);
            Assert.False(r.Player.activeSelf);

            // Stopping the clip stands for its end: on the next frame the player is reactivated at
            // the target, the cutscene object is deactivated and every lock flag is cleared.
            anim.Stop();
            Driver.Step();
            Assert.True(r.Player.activeSelf);
            Assert.False(stairs.activeSelf);
            Assert.Equal(target.transform.position, r.Player.transform.position);
            Assert.True(r.Motor.canControl.NoneSet());
        }

        [Fact]
        public void SideScrollerMovesAlongTheHeldArrowSide()
        {
            var mover = Scene.Object("SideScroller");
            mover.AddComponent<CharacterController>();
            mover.AddComponent<SideScrollerMove>().movementSpeed = 2f;
            Driver.SetKey(KeyCode.D, true);
            Driver.Run(1f);
            // At movementSpeed 2, one second with D held moves about 2 m along +x; half a second
            // with A brings it back by about 1 m.
            Assert.InRange(mover.transform.position.x, 1.8f, 2.2f);
            Driver.SetKey(KeyCode.D, false);
            Driver.SetKey(KeyCode.A, true);
            Driver.Run(0.5f);
            Assert.InRange(mover.transform.position.x, 0.8f, 1.2f);
        }
    
        [Fact]
        public void KeyOneBlendsTheArmsTowardTheRagdollTargets()
        {
            var rig = Scene.Object("Rig");
            // The rig stays inactive while its bones and targets are wired, so the component first
            // runs with every field set.
            rig.SetActive(false);
            var ragdoll = rig.AddComponent<OverrideRagdoll>();
            ragdoll.blend = 1f;
            foreach (var bone in new[] { "rArm", "rForearm", "rPalm", "lArm", "lForearm", "lPalm" })
            {
                // Each bone field gets its own child object, and the matching field named bone +
                // "Target" gets a target turned 90 degrees about y.
                typeof(OverrideRagdoll).GetField(bone).SetValue(ragdoll, Scene.Object(bone, rig.transform));
                var target = Scene.Object(bone + "Target", rig.transform);
                target.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                typeof(OverrideRagdoll).GetField(bone + "Target").SetValue(ragdoll, target);
            }
            rig.SetActive(true);
            Driver.Step(2);
            // Before key 1 is pressed the bones keep their rotation even though blend is 1.
            Assert.Equal(0f, ragdoll.rArm.transform.eulerAngles.y);

            // Key 1 turns on bBlend, after which the right arm and left palm both reach the
            // targets' 90 degree yaw.
            Driver.PressKey(KeyCode.Alpha1);
            Driver.Step(2);
            Assert.True(ragdoll.bBlend);
            Assert.Equal(90f, ragdoll.rArm.transform.eulerAngles.y, 2);
            Assert.Equal(90f, ragdoll.lPalm.transform.eulerAngles.y, 2);
        }
    
        [Fact]
        public void TurningOnTheSpotBlendsInTheSideStepAndWalkingFadesItOut()
        {
            var r = PlayerRig.Build(rig =>
            {
                var steps = rig.Player.AddComponent<StepWhileRotating>();
                var p = rig.Player.transform;
                // Set returns the component so the calls chain; the leg objects are created under
                // the rig's hip and the ribcage is looked up along the rig's spine.
                steps.Set("stepLeftClip", PlayerRig.Clip("Kid_StepLeft", 1f)).Set("stepRightClip", PlayerRig.Clip("Kid_StepRight", 1f))
                    .Set("stepLeftCrawlingClip", PlayerRig.Clip("Kid_Crawl_StepLeft", 1f)).Set("stepRightCrawlingClip", PlayerRig.Clip("Kid_Crawl_StepRight", 1f))
                    .Set("leftUpLeg", Scene.Object("LeftUpLeg", p.Find("Reference/Hip")).transform)
                    .Set("rightUpLeg", Scene.Object("RightUpLeg", p.Find("Reference/Hip")).transform)
                    .Set("ribcage", p.Find("Reference/Hip/Spine1/Spine2/Spine3/Spine4/Ribcage"));
            });
            var stepRight = r.Player.GetComponent<Animation>()["Kid_StepRight"];
            Driver.Run(0.5f);
            // Turning with mouse x at 5 for ten frames turns the player without walking, which
            // enables the right side-step clip.
            Driver.SetAxis("mouse x", 5f);
            Driver.Step(10);
            Assert.True(stepRight.enabled);
            Assert.True(stepRight.weight > 0.05f);

            Driver.SetAxis("mouse x", 0f);
            Driver.SetKey(KeyCode.W, true);
            Driver.Run(1f);
            // Walking forward fades the side-step out until its weight is exactly zero.
            Assert.Equal(0f, stepRight.weight);
        }
    }
}
