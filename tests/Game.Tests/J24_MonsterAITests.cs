/*
 * Tests the monster AI against a simulated scene: heaps that patrol, chase, kill and hand the
 * player back to a checkpoint, ghosts left where a player was last seen, AI safe zones, route
 * triggers, the heap room event, a shadow's damage, a RAIN creature's spawn and failsafe, and the
 * scare effects of seeing a monster. Heap builds a heap agent through MonsterScene.Agent with an
 * Animator and AgentMecanimHeap, reserves its first target slot and makes its route loop whenever
 * it is given points; Distance measures between an agent and a waypoint or object. Each test
 * places the player first, then agents and routes, and steps time through Driver before checking
 * targets, states, positions and health.
 */
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using RAIN.Navigation.Waypoints;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J24_MonsterAITests : EngineTest
    {
        /// <summary>A heap whose first target slot the game fills with the player; a looping route when given one.</summary>
        static AgentBehaviourHeap Heap(string name, float x, float z, System.Action<AgentBehaviourHeap> setup, params GameObject[] path)
        {
            // The setup callback runs after the reserved slot and loop flag are set, so a test can
            // override either.
            return MonsterScene.Agent<AgentBehaviourHeap>(name, x, z, path, h =>
            {
                // The null entry keeps the first target slot for the player; the chase test later
                // finds r.Body as heap.target.
                h.targets.Add(null);
                // With no points the route does not loop, as for the room-event heap built without
                // a path.
                h.GetComponent<AgentLocomotion>().shouldLoop = path.Length > 0;
                setup?.Invoke(h);
            }, typeof(Animator), typeof(AgentMecanimHeap));
        }

        static float Distance(Component a, GameObject b)
        {
            // This is the straight-line distance between positions, height included.
            return Vector3.Distance(a.transform.position, b.transform.position);
        }

        [Fact]
        public void AHeapPatrolsSeesThePlayerChasesAndKillsAndThePlayerRespawnsAtTheCheckpoint()
        {
            // The static active checkpoint is cleared so one from an earlier test cannot satisfy
            // the assert that this checkpoint was taken.
            Checkpoint.activeCheckpoint = null;
            var r = InteractionScene.Player();
            InteractionScene.Spawner(r);
            // The checkpoint zone surrounds the player's start at z -6, so it is entered without
            // moving.
            var checkpoint = InteractionScene.Zone<Checkpoint>("Checkpoint", new Vector3(0f, 1f, -6f), new Vector3(2f, 2f, 2f));
            checkpoint.gameObject.SetActive(true);
            r.Player.transform.position = new Vector3(0f, 0f, -6f);
            var a = MonsterScene.Point("A", 0f, 0f);
            var b = MonsterScene.Point("B", 6f, 0f);
            var heap = Heap("Heap", 0f, 0f, h =>
            {
                // At speed 1 the heap walks from A toward B, reaching x 1 to 2 after 1.5 s.
                h.aggroDistanceFront = 5f;
                h.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 1f;
            }, a, b);
            Driver.Run(1.5f);
            Assert.Same(checkpoint, Checkpoint.activeCheckpoint);
            Assert.Null(heap.target);
            Assert.InRange(heap.transform.position.x, 1f, 2f);

            // The player steps out ahead of the heap on its route, and is seen from 5 m.
            r.Player.transform.position = new Vector3(8f, 0f, 0f);
            // The heap, now near x 2 to 3, is still 5 to 6 m from the player at x 8, so nothing is
            // seen yet.
            Driver.Run(1f);
            Assert.Null(heap.target);
            // One more second brings the gap to 4 to 5 m, inside the 5 m front distance, and the
            // player becomes the target.
            Driver.Run(1f);
            Assert.Same(r.Body, heap.target);
            Assert.Equal(heap.aggroSpeed, heap.agent.GetMovementSpeed());
            // Frames are stepped one at a time until the player dies, with a 4 s cap so a heap
            // that never reaches the player fails the health assert instead of looping.
            for (var end = Time.time + 4f; !SpawnManager.IsDead && Time.time < end;)
            {
                Driver.Step();
            }
            Assert.Equal(0, r.Player.GetComponent<CharacterCameraFX>().GetHealth());
            Assert.True(SpawnManager.IsDead);
            Assert.Equal(AgentMecanimHeap.CustomState.Kill, heap.GetComponent<AgentMecanimHeap>().customState);

            // The waiting room's "Continue" brings the player back at the checkpoint.
            Driver.Run(10f);
            // After ten seconds in the waiting room, the click stands for choosing Continue.
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Run(3f);
            Assert.False(SpawnManager.IsDead);
            Assert.Equal(100, r.Player.GetComponent<CharacterCameraFX>().GetHealth());
            // The player comes back at full health 100 with z at the checkpoint's -6.
            Assert.Equal(-6f, r.Player.transform.position.z, 1);
        }

        [Fact]
        public void LosingThePlayerLeavesAGhostAtTheLastSeenPlaceUntilItsTimeRunsOut()
        {
            var r = PlayerRig.Build();
            r.Player.transform.position = new Vector3(0f, 0f, 3.5f);
            var homeA = MonsterScene.Point("HomeA", -0.5f, 0f);
            var homeB = MonsterScene.Point("HomeB", 0.5f, 0f);
            // Both see 4 m around; only the tracker keeps a ghost (for 6 s).
            var tracker = Heap("Tracker", -0.5f, 0f, h =>
            {
                h.aggroDistanceFront = h.aggroDistanceRear = 4f;
                h.ghostObjectSettings.timeBeforeIgnoreGhost = 6f;
            }, homeA);
            var forgetful = Heap("Forgetful", 0.5f, 0f, h =>
            {
                h.aggroDistanceFront = h.aggroDistanceRear = 4f;
                h.ghostObjectSettings.timeBeforeIgnoreGhost = 0f;
            }, homeB);
            Driver.Run(0.3f);
            Assert.Same(r.Body, tracker.target);
            Assert.Same(r.Body, forgetful.target);

            // The player steps out of range, and a moment later is far away.
            r.Player.transform.position = new Vector3(0f, 0f, 5f);
            // At z 5 the player is about 5.02 m away, out of range; 0.15 s lets both heaps notice
            // the loss before the player is moved far off.
            Driver.Run(0.15f);
            var lostAt = Time.time;
            r.Player.transform.position = new Vector3(15f, 0f, 15f);
            var ghost = GameObject.Find("Ghost Object");
            Assert.NotNull(ghost);
            // The ghost sits at z 5, where the player was last seen, not at the far position.
            Assert.Equal(5f, ghost.transform.position.z, 1);
            // With a ghost time of 0 the forgetful heap drops its target at once.
            Assert.Null(forgetful.target);

            // The run stops 5 s after the loss, inside the tracker's 6 s, so the ghost is still
            // its target.
            Driver.Run(lostAt + 5f - Time.time);
            Assert.Same(ghost.GetComponent<Rigidbody>(), tracker.target);
            // The tracker stands 0.5 to 1.1 m from the ghost, looking around, while the forgetful
            // heap is back near its own point.
            Assert.InRange(Distance(tracker, ghost), 0.5f, 1.1f);
            Assert.Equal(AgentMecanimHeap.CustomState.LookAround, tracker.GetComponent<AgentMecanimHeap>().customState);
            Assert.True(Distance(forgetful, homeB) < 1.1f);

            Driver.Run(1.5f);
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see, so the comparison is made this way.
            Assert.True(ghost == null);
            Assert.Null(tracker.target);
            var z = tracker.transform.position.z;
            Driver.Run(1f);
            // The tracker's point is at z 0, so walking back lowers its z by more than 0.5 within
            // a second.
            Assert.True(tracker.transform.position.z < z - 0.5f, "the tracker walks back to its route");
        }

        [Fact]
        public void AnAISafeZoneHidesThePlayerFromTheMonstersSenses()
        {
            var r = PlayerRig.Build();
            r.Player.transform.position = new Vector3(0f, 0f, 5f);
            // The entity rig under the camera behaviour gives the player something the monster's
            // sensor can detect.
            Scene.Object("Entity", r.CameraBehaviour.transform).AddComponent<EntityRig>();
            var monster = Scene.Object("Hyda");
            var sensor = Scene.Add<AIRig>("AI", monster.transform).AI.Senses.Sensors[0];
            // The safe zone spans z 8 to 12, so z 10 is inside it and z 6 is not.
            InteractionScene.Zone<AISafeZone>("Safe zone", new Vector3(0f, 1f, 10f), new Vector3(4f, 2f, 4f)).gameObject.SetActive(true);
            Driver.Step(2);
            Assert.Single(sensor.Sense("player"));

            // Sense is queried right after each move, and returns nothing while the player is
            // inside the zone.
            InteractionScene.MoveTo(r.Body, new Vector3(0f, 0f, 10f));
            Assert.Empty(sensor.Sense("player"));

            InteractionScene.MoveTo(r.Body, new Vector3(0f, 0f, 6f));
            Assert.Single(sensor.Sense("player"));
        }

        [Fact]
        public void ARouteLoopsBackToItsFirstWaypointOrStopsAtItsLastAsTheTriggerSays()
        {
            var r = PlayerRig.Build();
            // The player starts south of the route trigger, so neither agent is given its route
            // yet.
            r.Player.transform.position = new Vector3(10f, 0f, -5f);
            var looper = MonsterScene.Agent<AgentCoreBehaviour>("Looper", 20f, 20f, null).agent;
            var stopper = MonsterScene.Agent<AgentCoreBehaviour>("Stopper", 20f, 20f, null).agent;
            var start = MonsterScene.Point("Start", 0f, 0f);
            var a = MonsterScene.Point("A", 0f, 4f);
            var b = MonsterScene.Point("B", 4f, 4f);
            var zone = InteractionScene.Zone<AIPath>("Route trigger", new Vector3(10f, 1f, 0f), new Vector3(2f, 2f, 2f));
            zone.startPosition = start;
            zone.path = new List<GameObject> { a, b };
            // Both triggers share the zone's start and path, differing only in agent and loop
            // flag.
            zone.gameObject.AddComponent<TriggerAIPath>().Set("entity", looper).Set("shouldLoopPath", true);
            zone.gameObject.AddComponent<TriggerAIPath>().Set("entity", stopper).Set("shouldLoopPath", false);
            zone.gameObject.SetActive(true);
            Driver.Step(2);
            Assert.False(looper.gameObject.activeSelf);

            // Entering the zone activates the looper and places it at Start.
            InteractionScene.MoveTo(r.Body, new Vector3(10f, 0f, 0f));
            Assert.True(looper.gameObject.activeSelf);
            Assert.True(Distance(looper, start) < 0.5f);
            Driver.Run(8f);
            // After 8 s the stopper has reached B and finished, while the looper is already nearer
            // A again.
            Assert.True(Distance(stopper, b) <= 1f);
            Assert.True(stopper.IsFinished());
            Assert.True(Distance(looper, a) < Distance(looper, b), "the looper heads back to A");
            Driver.Run(4f);
            // Four seconds later the stopper has not moved from B and the looper is still not
            // finished.
            Assert.True(Distance(stopper, b) <= 1f);
            Assert.False(looper.IsFinished());
        }

        [Fact]
        public void ARouteWithNoWaypointsLeavesTheAgentWaitingAtItsStart()
        {
            var r = PlayerRig.Build();
            r.Player.transform.position = new Vector3(10f, 0f, -5f);
            var agent = MonsterScene.Agent<AgentCoreBehaviour>("Agent", 20f, 20f, null).agent;
            var start = MonsterScene.Point("Start", 0f, 0f);
            var zone = InteractionScene.Zone<AIPath>("Route trigger", new Vector3(10f, 1f, 0f), new Vector3(2f, 2f, 2f));
            zone.startPosition = start;
            // The empty path is the case under test: the agent must still be activated and placed
            // at Start without an exception.
            zone.path = new List<GameObject>();
            zone.gameObject.AddComponent<TriggerAIPath>().Set("entity", agent);
            zone.gameObject.SetActive(true);
            Driver.Step(2);

            InteractionScene.MoveTo(r.Body, new Vector3(10f, 0f, 0f));
            Driver.Run(2f);
            Assert.True(agent.gameObject.activeSelf);
            Assert.True(Distance(agent, start) < 0.5f);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void TheRoomEventSwitchesTheHeapToItsRoomStateWhichRoamsUntilReverted()
        {
            var r = PlayerRig.Build();
            // The player waits far off at (15, 0, 15) so the heap's senses do not interfere with
            // its route.
            r.Player.transform.position = new Vector3(15f, 0f, 15f);
            var heap = Heap("Heap", 0f, 0f, null);
            var closet = MonsterScene.Point("Closet", 0f, 0f);
            var p1 = MonsterScene.Point("P1", 0f, 5f);
            var p2 = MonsterScene.Point("P2", 5f, 5f);
            var ev = Scene.Object("HeapRoomEvent");
            ev.SetActive(false);
            var e = ev.AddComponent<Level04_HeapRoomEvent_v2>();
            // Set chains over the event's fields: the heap, its normal speed 2 and aggro speed 3,
            // spawn delays of 1 s, the closet spawn point and a droplet key object.
            e.Set("heap", heap).Set("heapNormalSpeed", 2f).Set("heapAggroSpeed", 3f).Set("initialAddedSpawnDelay", 1f)
             .Set("spawnDelay", 1f).Set("heapSpawnPoint", closet.transform).Set("dropletKey", Scene.Object("DropletKey"));
            e.Get("heapPath").Set("spawnPoints", new[] { closet }).Set("pathPoints", new[] { p1, p2 });
            ev.SetActive(true);
            Driver.Step(2);
            // Before the trigger the heap is inactive and in its default state.
            Assert.False(heap.gameObject.activeSelf);
            Assert.Equal(HeapState.States.Default, heap.activeState);

            e.StartEventTrigger();
            // StartEventTrigger switches the heap to the room state at once, before it spawns.
            Assert.Equal(HeapState.States.Room, heap.activeState);
            Driver.Run(2.5f);
            Assert.True(heap.gameObject.activeSelf);
            Assert.True(heap.transform.position.magnitude < 0.1f, "the heap waits at the closet");
            // By 2.5 s the heap has spawned at the closet, the origin, moving at the normal speed
            // of 2.
            Assert.Equal(2f, heap.agent.GetMovementSpeed());

            // Closet, both rooms, closet; then the route is walked back instead of despawning.
            Driver.Run(12.5f);
            Assert.True(heap.gameObject.activeSelf);
            // After walking its route the heap is still active and more than 2 m from the closet,
            // instead of despawning.
            Assert.True(heap.transform.position.magnitude > 2f, "the heap sets out again from the closet");

            // Setting reset despawns the heap within one frame.
            e.Set("reset", true);
            Driver.Step();
            Assert.False(heap.gameObject.activeSelf);

            // The default state ends its route by despawning.
            heap.SetState(HeapState.States.Default);
            // Spawned from the closet toward P1 in the default state, the heap is gone within 6 s.
            heap.Spawn(closet.transform, p1);
            Assert.True(heap.gameObject.activeSelf);
            Driver.Run(6f);
            Assert.False(heap.gameObject.activeSelf);
        }

        [Fact]
        public void AShadowHurtsThePlayerWhileCloseAndKillsAtItsFatalDistance()
        {
            var r = InteractionScene.Player();
            // The player stands 2.8 m from the shadow's lair at the origin.
            r.Player.transform.position = new Vector3(0f, 0f, 2.8f);
            InteractionScene.Spawner(r);
            var fx = r.Player.GetComponent<CharacterCameraFX>();
            var shadow = MonsterScene.Agent<AgentBehaviourShadow>("Shadow", 0f, 0f, new[] { MonsterScene.Point("Lair", 0f, 0f) }, s =>
            {
                s.targets.Add(r.Body);
                s.fatalDistance = 0.5f;
            });
            Driver.Step();
            Assert.Equal(100, fx.GetHealth());

            // One hit on coming within the harmful distance, then one a second.
            while (fx.GetHealth() == 100 && Time.time < 3f)
            {
                Driver.Step();
            }
            // One hit takes 12 health, 100 to 88, once the shadow is under 2.45 m away.
            Assert.Equal(88, fx.GetHealth());
            Assert.True(Distance(shadow, r.Player) < 2.45f);
            Driver.Run(1.05f);
            // A second later a further 12 goes, to 76, while the slowed shadow stays over 1.5 m
            // away.
            Assert.Equal(76, fx.GetHealth());
            Assert.True(Distance(shadow, r.Player) > 1.5f, "the shadow slows down within the harmful distance");

            // The player steps up to the slowed shadow.
            r.Player.transform.position = shadow.transform.position + new Vector3(0f, 0f, 1f);
            // The player stands 1 m from the shadow and the fatal distance is raised to 2 m, so
            // two frames bring health to 0.
            shadow.fatalDistance = 2f;
            Driver.Step(2);
            Assert.Equal(0, fx.GetHealth());
        }

        [Fact]
        public void ARainTriggerSpawnsTheCreatureOnItsRouteAndTheFailsafeDespawnsAStandingCreature()
        {
            var r = PlayerRig.Build();
            r.Player.transform.position = new Vector3(10f, 0f, -5f);
            // The navigation graph covers 30 by 30 m around the origin, which holds the spawn
            // point at (3, 0, 3).
            NavigationManager.Instance.AddNavigationGraph(new RAINNavigationGraph("Floor", new Bounds(Vector3.zero, new Vector3(30f, 1f, 30f))));
            var particles = Scene.Object("Hyda Step Particles");
            Scene.Object("Splash", particles.transform).AddComponent<ParticleSystem>();
            var hyda = Scene.Object("Hyda");
            // The creature is built inactive so its AI rig and behaviour are in place before the
            // trigger shows it.
            hyda.SetActive(false);
            var memory = Scene.Add<AIRig>("AI", hyda.transform).AI.WorkingMemory;
            var mesh = Scene.Object("Mesh", hyda.transform).AddComponent<MeshRenderer>();
            var behaviour = hyda.AddComponent<RAINBehaviourHyda>();
            behaviour.despawnParticles = Scene.Object("Despawn particles");
            var route = Scene.Add<WaypointRig>("Route");
            var spawn = MonsterScene.Point("Spawn", 3f, 3f);
            var trigger = InteractionScene.Zone<RAINTrigger>("Hyda trigger", new Vector3(10f, 1f, 0f), new Vector3(2f, 2f, 2f));
            trigger.Set("behaviour", behaviour).Set("spawnPosition", spawn).Set("waypointRig", route).Set("shouldLoop", true);
            trigger.gameObject.SetActive(true);
            Driver.Step(2);

            InteractionScene.MoveTo(r.Body, new Vector3(10f, 0f, 0f));
            Assert.True(hyda.activeSelf);
            // Entering the trigger places the creature at the spawn point and writes spawn
            // position, route and patrol flags into its working memory.
            Assert.Equal(spawn.transform.position, hyda.transform.position);
            Assert.Equal(spawn.transform.position, memory.GetItem<Vector3>("spawnPosition"));
            Assert.Same(route.gameObject, memory.GetItem<GameObject>("path"));
            Assert.True(memory.GetItem<bool>("shouldLoopPatrol"));
            Assert.True(memory.GetItem<bool>("shouldPatrol"));
            Assert.False(mesh.enabled);
            // The mesh stays hidden on spawn and is shown within 0.5 s.
            Driver.Run(0.5f);
            Assert.True(mesh.enabled);

            // The creature only stands at its spawn, so the failsafe's deactivate flag is still
            // false about 9.5 s in and set by about 10.5 s.
            Driver.Run(9f);
            Assert.False(memory.GetItem<bool>("deactivate"));
            Driver.Run(1f);
            Assert.True(memory.GetItem<bool>("deactivate"));
        }

        [Fact]
        public void SeeingAMonsterStartsTheScareUntilItHasBeenOutOfSightForItsTime()
        {
            var r = PlayerRig.Build();
            var ambience = Scene.Add<AmbiencePlayer>("Monster ambience");
            ambience.Set("isActive", false).Set("sources", new List<PlayerAudioSource> { Scene.Add<PlayerAudioSource>("Drone", ambience.transform) });
            var monster = Scene.Object("Shadow being");
            monster.SetActive(false);
            // The monster stands 6 m ahead of the player with nothing between them.
            monster.transform.position = new Vector3(0f, 0.5f, 6f);
            monster.AddComponent<MonsterDetectionAction>().Set("ambiencePlayers", new List<AmbiencePlayer> { ambience });
            monster.SetActive(true);
            // The wall at z 3 sits between player and monster but starts hidden, so the monster is
            // seen on the first frames.
            var wall = InteractionScene.Prop("Wall", new Vector3(0f, 1f, 3f), new Vector3(4f, 2f, 0.2f));
            wall.isKinematic = true;
            wall.gameObject.SetActive(false);
            var scary = r.Camera.GetComponent<ScaryFXDistortAndOverlay>();
            Driver.Step(2);
            Assert.True(ambience.IsActive);
            Assert.Equal(ScaryFXDistortAndOverlay.DistortionType.Monster, scary.Get("distortionType"));

            wall.gameObject.SetActive(true);
            // Once the wall blocks sight the ambience lasts at least 2.5 s and stops by 3.5 s; the
            // distortion returns to None later.
            Driver.Run(2.5f);
            Assert.True(ambience.IsActive);
            Driver.Run(1f);
            Assert.False(ambience.IsActive);
            Driver.Run(3f);
            Assert.Equal(ScaryFXDistortAndOverlay.DistortionType.None, scary.Get("distortionType"));

            wall.gameObject.SetActive(false);
            // Removing the wall brings the ambience back within 0.2 s.
            Driver.Run(0.2f);
            Assert.True(ambience.IsActive);
        }
    }
}
