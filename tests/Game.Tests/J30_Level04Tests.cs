/*
 * Exercises Level04: the moon key door across a checkpoint reload, the held-key flag, the Heap
 * chase, hide checks and spawns matched by ID, and the endless drawer. HeapLevel.Build returns
 * handles to the doors, bottles, blockers, saver and loader, and LoadLastCheckpoint rebuilds it
 * through a callback that reassigns the handle. The other tests wire components by hand, filling
 * fields with Set before activation. The Zone helper places ID-tagged triggers, and PlaysWithin
 * steps the driver until a drawer clip plays or a time limit runs out.
 */
using RAIN.Core;
using RAIN.Entities;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using StandIn;
using UnityEngine;
using Xunit;
using HeapLevel = Game.Tests.Levels34Scene.HeapLevel;

namespace Game.Tests
{
    public class J30_Level04Tests : EngineTest
    {
        [Fact]
        public void TheMoonDoorOpenedWithItsKeyIsOpenAgainWhenTheCheckpointIsLoaded()
        {
            var l = HeapLevel.Build();
            Driver.Step(2);
            EarlyLevelsScene.WalkTo(l.Rig, new Vector3(0f, 0f, -4f));
            // Walking to z -4 crosses the level's checkpoint trigger, which saves the moon key
            // room as the current checkpoint.
            Assert.Equal(CheckpointIdentifier.Level04MoonKeyRoom, BootScene.Saved().gameProgress.currentCheckpoint);

            // The key is taken from its bottle and used on the door, which saves.
            EarlyLevelsScene.WalkTo(l.Rig, Vector3.zero);
            // Back at the origin, the first click takes the key out of its bottle, and the second
            // click, with the key selected, uses it on the door.
            EarlyLevelsScene.Click();
            Levels34Scene.TakeFromInventory();
            EarlyLevelsScene.Click();
            Assert.False(l.MoonDoor.IsLockedWithKey);
            Assert.Empty(Inventory.Items);
            // Using the key saves at once: only the moon door is recorded as opened, and the star
            // door is not.
            var saved = BootScene.Saved().level4State;
            Assert.True(saved.hasOpenedMoonKeyDoor);
            Assert.False(saved.hasOpenedStarKeyDoor);

            Levels34Scene.LoadLastCheckpoint(() => l = HeapLevel.Build());

            Assert.False(l.MoonDoor.IsLockedWithKey);
            Assert.False(l.MoonDoor.IsLocked);
            // After the reload the door must have a non-zero velocity, because it is pushed open
            // rather than simply left unlocked.
            Assert.True(l.MoonDoor.GetComponent<Rigidbody>().velocity.magnitude > 0f, "the door is pushed open");
            Assert.True(l.MoonDoorKeyPart.activeSelf);
            Assert.False(l.MoonKeyBottle.activeSelf);
            // The star door keeps its key lock, so the restored flag affects the moon door only.
            Assert.True(l.StarDoor.IsLockedWithKey);
            Assert.True(l.Saver.CurrentLevelState.hasOpenedMoonKeyDoor);
            // The blocker, the drawer bottle and the poltergeist event are all inactive in the
            // restored checkpoint state.
            Assert.False(l.FirstBlocker.activeSelf);
            Assert.False(l.DrawerBottle.activeSelf);
            Assert.False(l.PoltergeistEvent.activeSelf);
            Assert.Equal(l.Loader.transform.Find("moonKeyRoomSpawnPoint").position, l.Rig.Player.transform.position);
            Assert.DoesNotContain(Driver.Log, line => line.StartsWith("Exception"));
        }

        [Fact]
        public void WithItsKeyInHandTheAimedMoonDoorKnowsThePlayerHasTheKeyThoughTheStarDoorIsLockedToo()
        {
            var l = HeapLevel.Build();
            Driver.Step(2);
            EarlyLevelsScene.WalkTo(l.Rig, Vector3.zero);
            EarlyLevelsScene.Click();
            Levels34Scene.TakeFromInventory();
            // Two steps after selecting the key let the aimed door update its flag before it is
            // read.
            Driver.Step(2);

            // The crosshair shows the key hand, not the locked one, from this flag.
            Assert.True(l.MoonDoor.PlayerHasKey);
        }

        [Fact]
        public void TheChaseTurnsTheLightsOutThenTheHeapRunsFasterTheFartherBehindItIsAndInTheKillZoneItDoesNotKill()
        {
            var rig = EarlyLevelsScene.Level("Level04");
            var health = rig.Player.AddComponent<CharacterCameraFX>();
            // The Heap starts far away at (20,20) and is deactivated until the chase spawns it.
            var heap = MonsterScene.Agent<AgentBehaviourHeap>("Heap", 20f, 20f, null, h => h.targets.Add(null), typeof(Animator), typeof(AgentMecanimHeap));
            heap.gameObject.SetActive(false);
            var lights = new[] { Scene.Add<Light>("Hallway light 1"), Scene.Add<Light>("Hallway light 2") };
            // The kill trigger at z -6 lies behind the player, who walks onto it later to test
            // that it does not kill.
            var killTrigger = EarlyLevelsScene.Zone<PhysicsEventForwarder>("Kill trigger", new Vector3(0f, 1f, -6f));
            killTrigger.gameObject.SetActive(true);
            var chase = EarlyLevelsScene.Zone<Level04_HeapChase>("Heap chase", new Vector3(0f, 1f, 4f));
            chase.Set("killTrigger", killTrigger).Set("heap", heap.GetComponent<UnityEngine.AI.NavMeshAgent>());
            chase.Set("heapSpawnPosition", MonsterScene.Point("Heap spawn", 0f, 8f).transform).Set("lightsToTurnOff", lights);
            // A 1 s trigger delay and 1 s of darkness set the timing checked below.
            chase.Set("eventTriggerDelay", 1f).Set("darknessDuration", 1f);
            chase.gameObject.SetActive(true);
            Driver.Step(2);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 4f));
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 2f));
            // At 0.9 s the lights are still on; by 1.7 s both are out, just after the 1 s delay.
            Driver.Run(0.9f);
            Assert.True(lights[0].enabled);
            Driver.Run(0.8f);
            Assert.False(lights[0].enabled || lights[1].enabled);
            Assert.False(heap.gameObject.activeSelf);
            // The loop waits for the Heap to activate, but stops at 6 s of game time so it cannot
            // step forever.
            while (!heap.gameObject.activeSelf && Time.time < 6f)
            {
                Driver.Step();
            }
            Assert.Equal(new Vector3(0f, 0f, 8f), heap.transform.position);

            // Six metres behind: between the slowest (2 m) and the fastest (10 m) speed, by the squared distance.
            Driver.Step(2);
            float d = Vector3.Distance(heap.transform.position, rig.Player.transform.position);
            // The bounds follow speed = 3.5 + 6.5·(d²−4)/96, which gives 3.5 at d = 2 and 10 at d
            // = 10. At d = 6 this is 3.5 + 6.5·32/96 ≈ 5.67, and the upper bound uses d + 0.3 to
            // allow for movement since the last update.
            Assert.InRange(heap.aggroSpeed, 3.5f + 6.5f * (d * d - 4f) / 96f, 3.5f + 6.5f * ((d + 0.3f) * (d + 0.3f) - 4f) / 96f);

            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, -6f));
            // At the kill trigger the speed is capped at the fastest 10, and after 3 s the Heap is
            // within 1.5 m, yet health stays at 100.
            Assert.Equal(10f, heap.aggroSpeed);
            Driver.Run(3f);
            Assert.InRange(Vector3.Distance(heap.transform.position, rig.Player.transform.position), 0f, 1.5f);
            Assert.Equal(10f, heap.aggroSpeed);
            Assert.Equal(100, health.GetHealth());
        }

        [Fact]
        public void AKeyTakenButNotUsedLeavesTheMoonDoorLockedOnLoadAndTheBottleGone()
        {
            var l = HeapLevel.Build();
            Driver.Step(2);
            // The click right after start takes the key, but it is never used, so the saved flag
            // stays false.
            EarlyLevelsScene.Click();
            EarlyLevelsScene.WalkTo(l.Rig, new Vector3(0f, 0f, -4f));
            Assert.False(BootScene.Saved().level4State.hasOpenedMoonKeyDoor);

            Levels34Scene.LoadLastCheckpoint(() => l = HeapLevel.Build());

            // The reload keeps the key in the inventory and the bottle gone, while the door stays
            // locked and shows no key part.
            Assert.Equal(new[] { InventoryItem.Level4MoonShapedKey }, Inventory.Items);
            Assert.False(l.MoonKeyBottle.activeSelf);
            Assert.True(l.MoonDoor.IsLockedWithKey);
            Assert.False(l.MoonDoorKeyPart.activeSelf);
            Assert.False(l.Saver.CurrentLevelState.hasOpenedMoonKeyDoor);
            Assert.Equal(l.Loader.transform.Find("moonKeyRoomSpawnPoint").position, l.Rig.Player.transform.position);
        }

        /// <summary>
        /// The int is cast to HeapSpawnEventID, so a trigger answers only to the spawn carrying the
        /// same ID.
        /// </summary>
        static T Zone<T>(string name, float x, float z, int id) where T : Component
        {
            var zone = EarlyLevelsScene.Zone<T>(name, new Vector3(x, 1f, z));
            zone.Set("spawnEventID", (HeapSpawnEventID)id);
            return zone;
        }

        [Fact]
        public void HideChecksAndImpactsReachOnlyTheHeapSpawnOfTheirOwnID()
        {
            var rig = EarlyLevelsScene.Level("Level04");
            // A 30 m by 30 m navigation graph centred on the origin covers every point the test
            // uses.
            NavigationManager.Instance.AddNavigationGraph(new RAINNavigationGraph("Floor", new Bounds(Vector3.zero, new Vector3(30f, 1f, 30f))));
            var entity = Scene.Object("Entity", rig.CameraBehaviour.transform).AddComponent<EntityRig>();
            var go = EarlyLevelsScene.Inactive("Heap");
            var memory = Scene.Add<AIRig>("AI", go.transform).AI.WorkingMemory;
            var heap = go.AddComponent<RAINBehaviourHeap>();
            heap.despawnParticles = Scene.Object("Despawn particles");
            heap.Set("cameraShakeData", new CameraShake.CameraShakeData(0f, 0f, 0f));
            foreach (var sound in new[] { "audioHeapKills", "audioArguments", "audioArgumentsNorwegian" })
            {
                heap.Set(sound, EarlyLevelsScene.Sound(sound));
            }
            var blocker = Scene.Object("Blocker");
            // Only spawn ID 1 exists, at spawn point (10,0,0), and spawning disables the blocker.
            var spawn = Zone<Level04_HeapSpawn>("Heap spawn 1", 15f, 15f, 1);
            spawn.Set("heap", heap).Set("playerEntity", entity).Set("spawnPoint", MonsterScene.Point("Spawn point", 10f, 0f).transform);
            spawn.Set("objectsToDisable", new System.Collections.Generic.List<GameObject> { blocker });
            spawn.gameObject.SetActive(true);
            // Hide 1 and Bottle 1 carry ID 1, Hide 2 and Bottle 2 carry ID 2, so the ID-2 triggers
            // must have no effect.
            foreach (var zone in new Component[] { Zone<HideCheckTrigger>("Hide 1", 0f, 4f, 1), Zone<HideCheckTrigger>("Hide 2", 0f, 8f, 2),
                Zone<HeapSpawnObject>("Bottle 2", 4f, 0f, 2), Zone<HeapSpawnObject>("Bottle 1", 8f, 0f, 1) })
            {
                zone.gameObject.SetActive(true);
            }
            Driver.Step(2);
            var aspect = entity.Entity.Aspects[0];

            // Hide 2 leaves the aspect active, Hide 1 turns it off, and leaving it turns it back
            // on.
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 8f));
            Assert.True(aspect.IsActive);
            EarlyLevelsScene.WalkTo(rig, new Vector3(0f, 0f, 4f));
            Assert.False(aspect.IsActive);
            EarlyLevelsScene.WalkTo(rig, Vector3.zero);
            Assert.True(aspect.IsActive);

            EarlyLevelsScene.WalkTo(rig, new Vector3(4f, 0f, 0f));
            // Bottle 2 does not spawn the Heap, and the blocker stays active.
            Assert.False(go.activeSelf);
            Assert.True(blocker.activeSelf);
            EarlyLevelsScene.WalkTo(rig, new Vector3(8f, 0f, 0f));
            Assert.True(go.activeSelf);
            Assert.Equal(new Vector3(10f, 0f, 0f), go.transform.position);
            Assert.True(memory.GetItem<bool>("shouldMoveToPosition"));
            // The Heap is told to move to bottle 1 at x 8, checked to one decimal place.
            Assert.Equal(8f, memory.GetItem<Vector3>("moveTarget").x, 1);
            Assert.False(blocker.activeSelf);
        }

        static bool PlaysWithin(Animation animation, string clip, float seconds)
        {
            // The check comes before each step, so a clip already playing returns true at once,
            // and a limit of zero returns false without stepping.
            for (float end = Time.time + seconds; Time.time < end; Driver.Step())
            {
                if (animation.IsPlaying("Endless_Drawer_" + clip))
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void TheEndlessDrawerSmashesAtItsBlockerUntilItIsTakenAwayThenExtendsAndRetractsWhenThePlayerLeaves()
        {
            var l = HeapLevel.Build();
            var drawer = l.Drawer.GetComponent<Animation>();
            Assert.True(PlaysWithin(drawer, "Smash_1", 0.1f));
            Assert.True(PlaysWithin(drawer, "Retract_1", 2.5f));
            Assert.True(PlaysWithin(drawer, "Smash_1", 1f));
            // While the blocker is in place the drawer only smashes and retracts, and it never
            // extends within 2.5 s.
            Assert.False(PlaysWithin(drawer, "Extend_1", 2.5f));

            // Moving the blocker 3 m along z clears the drawer's path, so it extends and then goes
            // to its second smash cycle.
            l.FirstBlocker.transform.position += new Vector3(0f, 0f, 3f);
            Assert.True(PlaysWithin(drawer, "Extend_1", 3.5f));
            Assert.True(PlaysWithin(drawer, "Retract_2", 2.5f));
            Assert.True(PlaysWithin(drawer, "Smash_2", 1f));

            // Walking away to (-8,0,-8) starts the final retract within 4 s.
            EarlyLevelsScene.WalkTo(l.Rig, new Vector3(-8f, 0f, -8f));
            Assert.True(PlaysWithin(drawer, "Retract_Final", 4f));
        }
    }
}
