/*
 * Drives the death-and-respawn flow through frames of a scene built in code. Each test places a
 * checkpoint, a death pit and sometimes a switch zone or an immortality zone. It then moves the
 * player into them with MoveTo, advances time with the Driver and asserts on global state. The
 * first two tests share one sequence: run until the checkpoint registers, die in the pit, wait out
 * the fade, click to continue, then check that the objects given to BasicReset got their
 * checkpoint state back. Checkpoint.activeCheckpoint is static, so those tests clear it first. The
 * savable checkpoint test checks the profile file on disk.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J21_DeathTests : EngineTest
    {
        /// <summary>
        /// One box size for every zone in these tests; zones sit at least 4 units apart along x, so
        /// the player stands in one zone at a time unless a test makes a zone wider on purpose.
        /// </summary>
        static readonly Vector3 ZoneSize = new Vector3(2f, 2f, 2f);

        [Fact]
        public void DeathRespawnsAtTheLastCheckpointWithItsEventsReset()
        {
            // activeCheckpoint is static and could carry over from an earlier test; clearing it
            // lets the later Assert.Equal prove that this checkpoint made itself active.
            Checkpoint.activeCheckpoint = null;
            var rig = InteractionScene.Player();
            InteractionScene.Spawner(rig);

            var vase = InteractionScene.Prop("Vase", new Vector3(2f, 0.2f, 3f), Vector3.one * 0.2f);
            var lamp = Scene.Object("Lamp");
            lamp.SetActive(false);
            var lampZone = InteractionScene.Zone<TriggerGameObjects>("Lamp zone", new Vector3(4f, 1f, 0f), ZoneSize);
            // The enum type of newState is read off the field's current value, so the name "On"
            // can be parsed without naming that type here.
            lampZone.Set("newState", System.Enum.Parse(lampZone.Get("newState").GetType(), "On"));
            lampZone.Set("objectsToAffect", new List<GameObject> { lamp });
            lampZone.gameObject.SetActive(true);

            var checkpoint = InteractionScene.Zone<Checkpoint>("Checkpoint", new Vector3(0f, 1f, 0f), ZoneSize);
            // The test later expects each of these to be put back on respawn: the vase's position,
            // the lamp's off state, and the lamp zone so that it can fire again; the empty arrays
            // mean no drawers or doors are reset.
            checkpoint.gameObject.AddComponent<BasicReset>()
                .Set("gameObjects", new[] { vase.gameObject, lamp })
                .Set("drawerObjects", new Drawer[0])
                .Set("doorObjects", new GameObject[0])
                .Set("generalObjects", new[] { lampZone.gameObject });
            checkpoint.gameObject.SetActive(true);
            var death = InteractionScene.Zone<TriggerDeath>("Pit", new Vector3(8f, 1f, 0f), ZoneSize);
            // An empty array, so the pit has no sounds to stop when it kills.
            death.Set("soundsToStop", new PlayerAudioSource[0]);
            death.gameObject.SetActive(true);
            // Half a second of frames with no move is enough for the checkpoint to become active,
            // as the assert confirms.
            Driver.Run(0.5f);
            Assert.Equal(checkpoint, Checkpoint.activeCheckpoint);

            // Entering the lamp zone at x = 4 switches the lamp on, and the vase is then moved by
            // hand, so two things now differ from the checkpoint state.
            InteractionScene.MoveTo(rig.Player.transform, new Vector3(4f, 0f, 0f));
            Assert.True(lamp.activeSelf);
            vase.transform.position = new Vector3(3f, 0.2f, 3f);
            // Entering the pit at x = 8 kills within the move itself: health is 0 and IsDead is
            // set before any further step.
            InteractionScene.MoveTo(rig.Player.transform, new Vector3(8f, 0f, 0f));
            var health = rig.Camera.GetComponent<CameraFX>();
            Assert.Equal(0, health.health);
            Assert.True(SpawnManager.IsDead);

            // The screen fades, then the player wakes in the waiting room and clicks "Continue".
            Driver.Run(10f);
            // The dead player is expected to be held at height 100, checked to three decimal
            // places.
            Assert.Equal(100f, rig.Player.transform.position.y, 3);
            // The button is held for two steps and then released, giving a full press and release;
            // three more seconds let the respawn finish.
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Run(3f);

            // After respawn the player is alive at full health and back at the checkpoint's x = 0,
            // the lamp is off again and the vase is at its first position, (2, 0.2, 3).
            Assert.False(SpawnManager.IsDead);
            Assert.Equal(health.maxHealth, health.health);
            Assert.Equal(0f, rig.Player.transform.position.x, 3);
            Assert.False(lamp.activeSelf);
            Assert.Equal(new Vector3(2f, 0.2f, 3f), vase.transform.position);
            // The lamp's zone fires again.
            InteractionScene.MoveTo(rig.Player.transform, new Vector3(4f, 0f, 0f));
            Assert.True(lamp.activeSelf);
        }

        [Fact]
        public void AnObjectOfAnAreaSwitchedOffAtTheCheckpointIsBackWithItsAreaAfterARespawn()
        {
            Checkpoint.activeCheckpoint = null;
            var rig = InteractionScene.Player();
            InteractionScene.Spawner(rig);
            // The shelf is a child of an area that is switched off before the checkpoint exists,
            // so the shelf keeps activeSelf true while it is not active in the hierarchy.
            var cellar = Scene.Object("Area Cellar");
            var shelf = Scene.Object("Shelf", cellar.transform);
            cellar.SetActive(false);
            var checkpoint = InteractionScene.Zone<Checkpoint>("Checkpoint", new Vector3(0f, 1f, 0f), ZoneSize);
            checkpoint.gameObject.AddComponent<BasicReset>()
                .Set("gameObjects", new[] { shelf })
                .Set("drawerObjects", new Drawer[0])
                .Set("doorObjects", new GameObject[0])
                .Set("generalObjects", new GameObject[0]);
            checkpoint.gameObject.SetActive(true);
            var death = InteractionScene.Zone<TriggerDeath>("Pit", new Vector3(8f, 1f, 0f), ZoneSize);
            death.Set("soundsToStop", new PlayerAudioSource[0]);
            death.gameObject.SetActive(true);
            Driver.Run(0.5f);

            InteractionScene.MoveTo(rig.Player.transform, new Vector3(8f, 0f, 0f));
            Driver.Run(10f);
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Run(3f);
            Assert.False(SpawnManager.IsDead);

            // Switching the area on must show the shelf, so resetting the shelf on respawn must
            // not have switched the shelf itself off.
            cellar.SetActive(true);
            Assert.True(shelf.activeInHierarchy);
        }

        [Fact]
        public void ASavableCheckpointSavesOnlyWhenItIsNotTheCurrentOne()
        {
            // The level name, the player, an inventory and a current progress for the profile
            // "profile" are what the savable checkpoints write; the file is expected under Default
            // in the persistent data path.
            Driver.LoadedLevel = "Level00";
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            InteractionScene.Inventory();
            GameProgress.currentProgress = new GameProgress("profile");
            // Two savable checkpoints, at x = 4 and x = 8, each named after its own identifier.
            foreach (var (id, x) in new[] { (CheckpointIdentifier.Level00KidRoom, 4f), (CheckpointIdentifier.Level01MotherBedroom, 8f) })
            {
                var zone = InteractionScene.Zone<SavableCheckpoint>(id.ToString(), new Vector3(x, 1f, 0f), ZoneSize);
                zone.checkpointIdentifier = id;
                zone.gameObject.SetActive(true);
            }
            Driver.Step(2);
            var profile = System.IO.Path.Combine(Application.persistentDataPath, "Default", "profile.json");

            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));
            Assert.Equal(CheckpointIdentifier.Level00KidRoom, GameProgress.currentProgress.currentCheckpoint);
            Assert.Contains("\"currentCheckpoint\": \"Level00KidRoom\"", System.IO.File.ReadAllText(profile));
            // Deleting the file turns it into a marker: if re-entering the checkpoint that is
            // already current saved again, the file would reappear.
            System.IO.File.Delete(profile);

            InteractionScene.MoveTo(player, Vector3.zero);
            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));
            Assert.False(System.IO.File.Exists(profile));

            // The second checkpoint is not the current one, so entering it saves, and the file
            // comes back with the new identifier.
            InteractionScene.MoveTo(player, new Vector3(8f, 0.5f, 0f));
            Assert.Contains("\"currentCheckpoint\": \"Level01MotherBedroom\"", System.IO.File.ReadAllText(profile));
        }

        [Fact]
        public void InAnImmortalityZoneTheDeathZoneOnlyHeals()
        {
            Checkpoint.activeCheckpoint = null;
            var rig = InteractionScene.Player();
            var spawner = InteractionScene.Spawner(rig);
            // Counts the CheatingDeath events that the spawner raises.
            int cheated = 0;
            spawner.CheatingDeath += () => cheated++;
            var checkpoint = InteractionScene.Zone<Checkpoint>("Checkpoint", new Vector3(0f, 1f, 0f), ZoneSize);
            checkpoint.gameObject.AddComponent<ExampleEventReset>();
            checkpoint.gameObject.SetActive(true);
            // The immortality zone shares the pit's centre but is twice as wide in x, so stepping
            // into the pit puts the player in both zones.
            InteractionScene.Zone<ImmortalityZone>("Safe", new Vector3(8f, 1f, 0f), new Vector3(4f, 2f, 2f)).gameObject.SetActive(true);
            var pit = InteractionScene.Zone<TriggerDeath>("Pit", new Vector3(8f, 1f, 0f), ZoneSize);
            pit.Set("soundsToStop", new PlayerAudioSource[0]);
            pit.gameObject.SetActive(true);
            Driver.Step(2);

            InteractionScene.MoveTo(rig.Player.transform, new Vector3(8f, 0f, 0f));
            // Inside the immortality zone the pit raises one cheated death instead of killing: the
            // player stays alive with health at 100.
            Assert.Equal(1, cheated);
            Assert.False(SpawnManager.IsDead);
            Assert.Equal(100, rig.Camera.GetComponent<CameraFX>().health);

            // At x = 12 the player is outside the wider zone as well, and GodMode is expected to
            // be off again.
            InteractionScene.MoveTo(rig.Player.transform, new Vector3(12f, 0f, 0f));
            Assert.False(SpawnManager.GodMode);
        }
    }
}
