/*
 * Checks achievements: a bowling strike, museum drawings, and the collection of all drawings. Each
 * one is checked in the trophy list TrophiesPS4.achievementData, in the profile file stored under
 * the Steam id, and in the achievements sent to the Steam client. The constructor gives every case
 * an empty trophy list with Level00 as the loaded level. Dispose clears Steam's static initialized
 * flag so a client connected in one case does not carry over into the next. Pin and Drawing build
 * the scene objects that the achievement components watch.
 */
using System.Collections.Generic;
using System.IO;
using Facepunch.Steamworks;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J10_AchievementTests : EngineTest
    {
        public J10_AchievementTests()
        {
            TrophiesPS4.achievementData = new List<string>();
            // Each case starts in Level00; the last drawing case changes it to Level04.
            Driver.LoadedLevel = "Level00";
        }

        public override void Dispose()
        {
            // Steam's state is static in the game: a connected client stays "initialized" after its object.
            typeof(SteamIntegration).GetProperty("IsSteamInitialized").SetValue(null, false);
            base.Dispose();
        }

        static Transform Pin(string name, float x)
        {
            var pin = Scene.Object(name);
            // Pins stand on the line z = 5 at the x given.
            pin.transform.position = new Vector3(x, 0f, 5f);
            return pin.transform;
        }

        [Fact]
        public void AStrikeUnlocksTheTrophyInTheProfileAndOnSteam()
        {
            // With the Steam service available, a client is expected to connect and receive the
            // unlock.
            Client.ServiceAvailable = true;
            InteractionScene.PlainPlayer(Vector3.zero);
            InteractionScene.Inventory();
            var pins = new[] { Pin("Pin1", 0f), Pin("Pin2", 0.2f) };
            // The pins' "up" is their local forward: standing, it points up.
            foreach (var pin in pins)
            {
                // -90 degrees about x turns the local forward to world up, which counts as
                // standing.
                pin.rotation = Quaternion.Euler(-90f, 0f, 0f);
            }
            Scene.Add<AchievementLevel00BowlingStrike>("Bowling").Set("bowlingPins", pins);
            Driver.Run(1f);
            Assert.Empty(TrophiesPS4.achievementData);

            // One pin down is no strike.
            pins[0].rotation = Quaternion.identity;
            Driver.Run(1f);
            Assert.Empty(TrophiesPS4.achievementData);

            // 80 degrees about z leaves the forward axis along z, so the second pin is down too
            // and both pins count.
            pins[1].rotation = Quaternion.Euler(0f, 0f, 80f);
            Driver.Run(1f);

            Assert.Contains("Strike", TrophiesPS4.achievementData);
            var steamId = SteamIntegration.steamClient.SteamId.ToString();
            // The profile lies under the persistent data path, then the Steam id, then
            // profile.json.
            var profile = File.ReadAllText(Path.Combine(Application.persistentDataPath, steamId, "profile.json"));
            Assert.Contains("\"Strike\"", profile);
            // Steam receives Level00BowlingStrike, while the profile and the trophy list hold
            // Strike.
            Assert.Equal(new[] { "Level00BowlingStrike" }, Client.TriggeredAchievements);
        }

        [Fact]
        public void TheMuseumShowsTheDrawingsCollectedInAnyLevel()
        {
            // Of these three entries, only Level03_Drawing7 leads to its drawing being shown, as
            // the assertions below require.
            TrophiesPS4.achievementData = new List<string> { "Level03_Drawing7", "Level03Drawing8", "Level00_Drawing9" };
            var drawings = new List<GameObject> { Scene.Object("Drawing7"), Scene.Object("Drawing8"), Scene.Object("Drawing9") };
            var wall = Scene.Object("Museum wall");
            wall.SetActive(false);
            wall.AddComponent<SetActiveAchievementDrawings>().Set("drawings", drawings);

            // Activating the wall runs the component, which sets each drawing in the list active
            // or inactive.
            wall.SetActive(true);

            Assert.True(drawings[0].activeSelf);
            Assert.False(drawings[1].activeSelf);
            Assert.False(drawings[2].activeSelf);
        }

        static Drawing Drawing(string name, float x, PlayerAudioSource pickupSound)
        {
            // The zone is a 2 m box, with the paper just in front of its centre at y 1.1.
            var zone = InteractionScene.Zone<Drawing>(name, new Vector3(x, 1f, 0.5f), new Vector3(2f, 2f, 2f));
            var paper = InteractionScene.Prop(name + " paper", new Vector3(x, 1.1f, 0.4f), new Vector3(0.3f, 0.3f, 0.02f));
            paper.gameObject.AddComponent<MeshRenderer>();
            paper.transform.parent = zone.transform;
            zone.drawing = paper;
            zone.audioPickup = pickupSound;
            // The zone is activated only after its drawing and pickup sound are set.
            zone.gameObject.SetActive(true);
            return zone;
        }

        [Fact]
        public void TheLastDrawingOfTheLastLevelUnlocksTheLevelAndTheOverallTrophy()
        {
            Client.ServiceAvailable = true;
            Driver.LoadedLevel = "Level04";
            // The other four levels' drawings are already recorded as completed, and Drawing A of
            // Level04 was collected earlier.
            TrophiesPS4.achievementData = new List<string>
            {
                "Level01_achievement_drawings_completed", "Level03_achievement_drawings_completed",
                "Level02_achievement_drawings_completed", "LevelDLC_achievement_drawings_completed", "Level04_Drawing A",
            };
            var rig = InteractionScene.Player();
            var sound = AudioScene.Source("Pickup_major", AudioType.Effect, "Effects/Player/Inventory");
            var seen = Drawing("Drawing A", 5f, sound);
            // Drawing B sits at x 0 and Drawing A at x 5.
            var last = Drawing("Drawing B", 0f, sound);
            Scene.Add<AchievementDrawings>("AchievementDrawings");
            // The level's saver, which the profile save reads; its key doors are not part of this.
            var keyDoors = Scene.Object("Key doors");
            keyDoors.SetActive(false);
            var saver = Scene.Object("Level04Saver");
            saver.SetActive(false);
            saver.AddComponent<Level04Saver>().Set("moonDoor", keyDoors.AddComponent<ClickableLockedDoor>()).Set("starDoor", keyDoors.AddComponent<ClickableLockedDoor>());
            saver.SetActive(true);
            // 0.2 s lets the components start and hide the drawing already in the trophy list.
            Driver.Run(0.2f);
            // Collected in an earlier session: hidden at once.
            Assert.True(seen.collected);
            Assert.False(seen.gameObject.activeSelf);
            Assert.Empty(Client.TriggeredAchievements);

            // A left click collects Drawing B; a second later it is hidden and recorded as
            // "Level04_Drawing B".
            Driver.SetMouseButton(0, true);
            Driver.Step(2);
            Driver.SetMouseButton(0, false);
            Driver.Run(1f);

            Assert.False(last.gameObject.activeSelf);
            Assert.Contains("Level04_Drawing B", TrophiesPS4.achievementData);
            // Collecting the last Level04 drawing unlocks Drawings04, and with the other four
            // levels already done DrawingsAll follows, in that order.
            Assert.Equal(new[] { "Drawings04", "DrawingsAll" }, Client.TriggeredAchievements);
            var steamId = SteamIntegration.steamClient.SteamId.ToString();
            Assert.Contains("\"DrawingsAll\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, steamId, "profile.json")));
        }
    }
}
