/*
 * Drives the player's climbing through the engine Driver. Each test builds a player rig, places a
 * box ledge in front of it, feeds key input and then asserts on the climb events, Climbing's
 * static and per-segment state, the animation action state, the motor's control locks and the
 * final position. AddClimbHeight registers one height segment whose clips carry hip curves. Ledge
 * advances the clock itself, so it is called after PlayerRig.Build. The last test does the same
 * with ClimbingSystem, whose hip offset is set directly rather than taken from clips.
 */
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J17_ClimbingTests : EngineTest
    {
        /// <summary>
        /// Ledge height used by most tests. It lies inside the segment's 0.6 to 1.0 m band, and the
        /// climb's hip y curve rises by exactly this much (0.6 to 1.4), so tests can assert that
        /// the final position.y equals it.
        /// </summary>
        const float LedgeTop = 0.8f;

        // One height segment of Climbing, as the player prefab holds it: ledges whose top is 0.6 to 1.0 m up.
        // The climb clip ends with the hip 0.8 m up and 0.6 m ahead of where the reposition clip ends.
        static void AddClimbHeight(PlayerRig r)
        {
            var climb = PlayerRig.Clip("Kid_Climb", 1f);
            climb.SetCurve("Reference/Hip", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0.6f, 1f, 0.6f + LedgeTop));
            climb.SetCurve("Reference/Hip", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, 1f, 0.6f));
            var reposition = PlayerRig.Clip("Kid_Climb_Reposition", 0.5f);
            reposition.SetCurve("Reference/Hip", typeof(Transform), "localPosition.y", AnimationCurve.Linear(0f, 0.6f, 1f, 0.6f));
            reposition.SetCurve("Reference/Hip", typeof(Transform), "localPosition.z", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            // startHeight 0.6 plus height 0.4 gives the band that LedgeTop falls in. maxCancelTime
            // 0.4 is longer than the 0.3 s that the cancel test waits into the climb before
            // stepping back.
            r.Climbing.heights.Add(new Climbing.HeightSegment
            {
                startHeight = 0.6f,
                height = 0.4f,
                maxCancelTime = 0.4f,
                animations = new[]
                {
                    new Climbing.AnimationSet
                    {
                        climbingClip = climb,
                        climbingRepositionClip = reposition,
                        ableToClimbClip = PlayerRig.Clip("Kid_AbleToClimb", 1f),
                        sound = PlayerRig.Sound("ClimbSound", r.Player.transform),
                    },
                },
            });
        }

        // A box ledge in front of the player (front face at z = 0.4), standable on top. It is put there after
        // the first 0.2 s of play: Climbing retries a start during its first attemptAutoClimbDuration seconds.
        static GameObject Ledge(PlayerRig r, float top, bool climbable = true)
        {
            // Every later Run adds to these 0.25 s, so tests that wait before holding jump count
            // from here.
            Driver.Run(0.25f);
            var ledge = new GameObject("Ledge");
            // Centring at half the height makes the box span y 0 to top. A 1 m depth centred on z
            // 0.9 spans z 0.4 to 1.4.
            ledge.transform.position = new Vector3(0f, top / 2f, 0.9f);
            ledge.AddComponent<BoxCollider>().size = new Vector3(2f, top, 1f);
            if (climbable)
            {
                // Without this tag, CanStartClimbing reports RaycastHitNotClimbable, as the second
                // test checks.
                ledge.AddComponent<MultiTag>().tags = Tag.Climbable;
            }
            ledge.AddComponent<SolidGround>().body = r.Body;
            return ledge;
        }

        [Fact]
        public void HoldingJumpAtAClimbableLedgeClimbsThePlayerOntoIt()
        {
            // Facing +x, with the ledge turned the same way: the climb's hip offset is along the player's facing.
            var r = PlayerRig.Build(rig =>
            {
                AddClimbHeight(rig);
                rig.Player.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            });
            var ledge = Ledge(r, LedgeTop);
            // Centre x 0.9 puts the front face at x 0.4, which is the default layout moved onto
            // the player's +x facing.
            ledge.transform.position = new Vector3(0.9f, LedgeTop / 2f, 0f);
            // Turning the box 90° swaps its 2 m width and 1 m depth, so its depth now runs along x
            // from 0.4 to 1.4.
            ledge.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            bool started = false, finished = false;
            r.Climbing.StartedClimb += () => started = true;
            r.Climbing.FinishedClimb += () => finished = true;
            // Half a second with no input: the segment reports that it could start, yet nothing
            // starts, so the climb waits for the jump key.
            Driver.Run(0.5f);
            Assert.True(r.Climbing.heights[0].canCurrentlyStart);
            Assert.False(started);

            // Jump is held for two frames only and then released, and the test expects the climb
            // to carry on by itself.
            Driver.SetKey(KeyCode.Space, true);
            Driver.Step(2);
            Driver.SetKey(KeyCode.Space, false);
            Assert.True(started);
            Assert.True(Climbing.isCurrentlyClimbing);
            Assert.Equal(AnimationStateMachine.ActionState.Climb, AnimationStateMachine.CurrentActionState);
            // Some control flag is set during the climb, which blocks normal movement.
            Assert.False(r.Motor.canControl.NoneSet());

            Driver.Run(2.5f);
            Assert.True(finished);
            Assert.False(Climbing.isCurrentlyClimbing);
            Assert.Equal(AnimationStateMachine.ActionState.None, AnimationStateMachine.CurrentActionState);
            Assert.True(r.Motor.canControl.NoneSet());
            Assert.False(r.Body.isKinematic);
            // One decimal is enough here. The player ends at the ledge top, with x between 0.5 and
            // 1.2 on a surface spanning 0.4 to 1.4, and z unchanged.
            Assert.Equal(LedgeTop, r.Player.transform.position.y, 1);
            Assert.InRange(r.Player.transform.position.x, 0.5f, 1.2f);
            Assert.Equal(0f, r.Player.transform.position.z, 1);
            Assert.True(r.Motor.IsGrounded);
            // A logged exception fails the test even if every state check passes.
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void LedgesThatAreNotClimbableOrLackHeadroomAreNotClimbed()
        {
            var r = PlayerRig.Build(AddClimbHeight);
            var ledge = Ledge(r, LedgeTop, climbable: false);
            Driver.Run(0.2f);
            // CanStartClimbing is queried directly and returns a Result value. The untagged ledge
            // fails it.
            Assert.Equal(Climbing.Result.RaycastHitNotClimbable, r.Climbing.CanStartClimbing(r.Climbing.heights[0]));

            ledge.AddComponent<MultiTag>().tags = Tag.Climbable;
            // The shelf spans y 1.25 to 1.35 and z 0.25 to 0.75, which is half a metre above the
            // ledge top and over its front edge.
            var shelf = new GameObject("Shelf").AddComponent<BoxCollider>();
            shelf.transform.position = new Vector3(0f, LedgeTop + 0.5f, 0.5f);
            shelf.size = new Vector3(2f, 0.1f, 0.5f);
            // With the tag now in place, the shelf above the ledge is what the result reports.
            Assert.Equal(Climbing.Result.BlockersFound, r.Climbing.CanStartClimbing(r.Climbing.heights[0]));
            Driver.SetKey(KeyCode.Space, true);
            // Holding jump for half a second starts nothing, and the player stays on the floor at
            // y 0.
            Driver.Run(0.5f);
            Assert.False(Climbing.isCurrentlyClimbing);
            Assert.Equal(0f, r.Player.transform.position.y, 1);
        }

        [Fact]
        public void SteppingBackEarlyCancelsTheClimbAndGivesControlBack()
        {
            var r = PlayerRig.Build(AddClimbHeight);
            Ledge(r, LedgeTop);
            bool stopped = false;
            r.Climbing.StoppedClimb += () => stopped = true;
            Driver.Run(0.5f);
            Driver.SetKey(KeyCode.Space, true);
            Driver.Step(2);
            Driver.SetKey(KeyCode.Space, false);
            // This is 0.3 s into the climb, inside the segment's 0.4 s maxCancelTime.
            Driver.Run(0.3f);
            Assert.True(Climbing.isCurrentlyClimbing);

            Driver.PressKey(KeyCode.S);
            Driver.Run(1.5f);
            Assert.True(stopped);
            Assert.False(Climbing.isCurrentlyClimbing);
            Assert.Equal(AnimationStateMachine.ActionState.None, AnimationStateMachine.CurrentActionState);
            Assert.True(r.Motor.canControl.NoneSet());
            // A cancelled climb leaves the player back on the floor, not on the ledge top.
            Assert.Equal(0f, r.Player.transform.position.y, 1);
        }

        [Fact]
        public void ClimbingWithTheTeddyLightOnSwitchesItOffAndOnAgain()
        {
            var r = PlayerRig.Build(AddClimbHeight);
            Ledge(r, LedgeTop);
            Driver.PressKey(KeyCode.F);
            // 2.5 s is long enough for the light to finish turning on.
            Driver.Run(2.5f);
            Assert.Equal(TeddyLight3.State.Enabled, r.Teddy.CurrentState);

            Driver.SetKey(KeyCode.Space, true);
            Driver.Step(2);
            Driver.SetKey(KeyCode.Space, false);
            Assert.True(Climbing.isCurrentlyClimbing);
            // Starting the climb switches the lit teddy off straight away.
            Assert.Equal(TeddyLight3.State.Disabled, r.Teddy.CurrentState);

            Driver.Run(2.5f);
            Assert.False(Climbing.isCurrentlyClimbing);
            Assert.Equal(LedgeTop, r.Player.transform.position.y, 1);
            // The light is back on only after a further run once the climb has ended.
            Driver.Run(2.5f);
            Assert.Equal(TeddyLight3.State.Enabled, r.Teddy.CurrentState);
        }

        [Fact]
        public void ClimbingSystemClimbsOntoALowClimbableLedgeByItsBakedHipOffset()
        {
            ClimbingSystem climber = null;
            var r = PlayerRig.Build(rig =>
            {
                // Reuses the movement tests' locomotion setup on this rig.
                J15_MovementTests.AddLocomotion(rig);
                climber = rig.Player.AddComponent<ClimbingSystem>();
                climber.upper = new ClimbingSystem.SphereCastDetails();
                // The hip offset is given directly as 0.5 up and 0.5 forward, which matches the
                // 0.5 m ledge that follows.
                climber.unrotatedDeltaHipPositonNormal = new Vector3(0f, 0.5f, 0.5f);
            });
            Ledge(r, 0.5f);
            Driver.Run(0.2f);
            // TryStart sets the action state within the same call, but IsClimbing is only checked
            // after one more step.
            Assert.True(climber.TryStart());
            Assert.Equal(AnimationStateMachine.ActionState.Climb, AnimationStateMachine.CurrentActionState);
            Driver.Step();
            Assert.True(climber.IsClimbing);
            Assert.False(r.Motor.canControl.NoneSet());

            Driver.Run(2f);
            Assert.False(climber.IsClimbing);
            Assert.True(r.Motor.canControl.NoneSet());
            Assert.Equal(AnimationStateMachine.ActionState.None, AnimationStateMachine.CurrentActionState);
            // The player ends at y 0.5, the ledge top, with z between 0.5 and 1.2 on a surface
            // that spans z 0.4 to 1.4.
            Assert.Equal(0.5f, r.Player.transform.position.y, 1);
            Assert.InRange(r.Player.transform.position.z, 0.5f, 1.2f);
        }
    }
}
