/*
 * Tests the teddy's scripted behaviours with a player rig, a teddy from MonsterScene and stepped
 * time. A MecanimTeddyTrigger spawns the teddy, walks it along a path and disables it. The hub
 * follow script keeps the teddy, and a krill beside it, close to the player until told to stop.
 * Clicking picks the teddy up only once the follow script allows it. Follow wires a
 * LevelHub_TeddyFollow to the teddy's rigidbody and locomotion and to a disabled back mesh under
 * the player, which the pick-up test expects to be enabled once the teddy is taken.
 */
using StandIn;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    public class J25_TeddyTests : EngineTest
    {
        /// <summary>
        /// Straight-line distance between two objects' positions, used for the follow checks.
        /// </summary>
        static float Distance(Component a, Component b)
        {
            return Vector3.Distance(a.transform.position, b.transform.position);
        }

        static LevelHub_TeddyFollow Follow(PlayerRig r, AgentMecanimTeddy teddy)
        {
            var follow = Scene.Object("TeddyFollow").AddComponent<LevelHub_TeddyFollow>();
            follow.teddyRB = teddy.GetComponent<Rigidbody>();
            follow.teddyLocomotion = teddy.GetComponent<AgentLocomotion>();
            // The back mesh is a child of the player and starts disabled; picking up the teddy is
            // expected to enable it.
            follow.teddyBackMesh = Scene.Object("TeddyBack", r.Player.transform).AddComponent<SkinnedMeshRenderer>();
            follow.teddyBackMesh.enabled = false;
            return follow;
        }

        [Fact]
        public void ATeddyTriggerSpawnsTheTeddyWalksItAlongItsPathAndPutsItAwayAtTheEnd()
        {
            var r = PlayerRig.Build();
            var teddy = MonsterScene.Teddy(20f, 20f, false);
            var spawn = MonsterScene.Point("TeddySpawn", 3f, 0f);
            var p1 = MonsterScene.Point("T1", 3f, 4f);
            var p2 = MonsterScene.Point("T2", 6f, 4f);
            var trigger = InteractionScene.Zone<MecanimTeddyTrigger>("Teddy trigger", new Vector3(0f, 1f, 5f), new Vector3(2f, 2f, 2f));
            trigger.Set("mecanimTeddy", teddy).Set("spawnPosition", spawn).Set("path", new[] { p1, p2 });
            // Events 1 to 3: spawn at the spawn point, follow the path T1 then T2, then disable.
            trigger.event1 = MecanimTeddyTrigger.Events.SpawnAtPos;
            trigger.event2 = MecanimTeddyTrigger.Events.SetPath;
            trigger.event3 = MecanimTeddyTrigger.Events.Disable;
            trigger.gameObject.SetActive(true);
            Driver.Step(2);

            // Moving the body onto the trigger at z = 5 spawns the teddy within the move, less
            // than 0.2 from its spawn point.
            InteractionScene.MoveTo(r.Body, new Vector3(0f, 0f, 5f));
            Assert.True(teddy.gameObject.activeSelf);
            Assert.True(Vector3.Distance(teddy.transform.position, spawn.transform.position) < 0.2f);
            var nearestT1 = float.MaxValue;
            // Up to 240 steps, ending early once the teddy is disabled; the closest approach to T1
            // is kept because the teddy goes past T1 without stopping there.
            for (int i = 0; i < 240 && teddy.gameObject.activeSelf; i++)
            {
                Driver.Step();
                nearestT1 = Mathf.Min(nearestT1, Vector3.Distance(teddy.transform.position, p1.transform.position));
            }
            Assert.True(nearestT1 <= 0.35f, "the teddy passes T1");
            Assert.False(teddy.gameObject.activeSelf);
            // The teddy is disabled at the end of its path, so its last position should be within
            // 1 of T2.
            Assert.True(Vector3.Distance(teddy.transform.position, p2.transform.position) < 1f);
        }

        [Fact]
        public void TheHubTeddyFollowsThePlayerUntilToldToStop()
        {
            var r = PlayerRig.Build();
            var teddy = MonsterScene.Teddy(5f, 0f);
            var follow = Follow(r, teddy);
            var krill = Scene.Object("Krill");
            krill.SetActive(false);
            krill.transform.position = new Vector3(-5f, 0f, 0f);
            krill.AddComponent<NavMeshAgent>();
            krill.AddComponent<Animator>();
            var krillFollow = krill.AddComponent<KrillFollow>();
            krill.SetActive(true);
            Driver.Step(2);

            follow.StartFollowPlayer();
            krillFollow.StartFollow();
            Driver.Run(2f);
            Assert.True(Distance(teddy, r.Body) < 0.9f);

            // The player jumps 8 units at once, and five seconds must bring both followers back
            // within range.
            r.Player.transform.position = new Vector3(0f, 0f, 8f);
            Driver.Run(5f);
            Assert.True(Distance(teddy, r.Body) < 0.9f);
            Assert.True(Distance(krill.transform, r.Body) <= 1.05f, "the krill comes after the player too");

            follow.StopFollowPlayer();
            krillFollow.StopFollow();
            // After both are stopped, moving the player to (8, 0, 8) must leave the teddy more
            // than 7 away.
            r.Player.transform.position = new Vector3(8f, 0f, 8f);
            Driver.Run(4f);
            Assert.True(Distance(teddy, r.Body) > 7f, "the teddy stays behind");
        }

        [Fact]
        public void ClickingTheTeddyPicksItUpOnlyWhenTheHubAllowsIt()
        {
            var r = InteractionScene.Player();
            r.Player.GetComponent<Animation>().AddClip(PlayerRig.Clip("Kid_PickUpTeddyStand", 1f), "Kid_PickUpTeddyStand");
            var teddy = MonsterScene.Teddy(0f, 0.6f);
            teddy.transform.position = new Vector3(0f, 0.9f, 0.6f);
            var follow = Follow(r, teddy);
            Driver.Step(2);

            // A click while canPickUp is still false must leave the teddy in the scene.
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Step(2);
            Assert.True(teddy.gameObject.activeSelf);

            follow.canPickUp = true;
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            // Within a second of the click the teddy is gone and the back mesh shows, but
            // hasPickedUpTeddy is expected only after a further 1.5 s.
            Driver.Run(1f);
            Assert.False(teddy.gameObject.activeSelf);
            Assert.True(follow.teddyBackMesh.enabled);
            Assert.False(follow.hasPickedUpTeddy);
            Driver.Run(1.5f);
            Assert.True(follow.hasPickedUpTeddy);
        }
    }
}
