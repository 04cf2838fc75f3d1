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
            pin.transform.position = new Vector3(x, 0f, 5f);
            return pin.transform;
        }

        [Fact]
        public void AStrikeUnlocksTheTrophyInTheProfileAndOnSteam()
        {
            Client.ServiceAvailable = true;
            InteractionScene.PlainPlayer(Vector3.zero);
            InteractionScene.Inventory();
            var pins = new[] { Pin("Pin1", 0f), Pin("Pin2", 0.2f) };
            // The pins' "up" is their local forward: standing, it points up.
            foreach (var pin in pins)
            {
                pin.rotation = Quaternion.Euler(-90f, 0f, 0f);
            }
            Scene.Add<AchievementLevel00BowlingStrike>("Bowling").Set("bowlingPins", pins);
            Driver.Run(1f);
            Assert.Empty(TrophiesPS4.achievementData);

            // One pin down is no strike.
            pins[0].rotation = Quaternion.identity;
            Driver.Run(1f);
            Assert.Empty(TrophiesPS4.achievementData);

            pins[1].rotation = Quaternion.Euler(0f, 0f, 80f);
            Driver.Run(1f);

            Assert.Contains("Strike", TrophiesPS4.achievementData);
            var steamId = SteamIntegration.steamClient.SteamId.ToString();
            var profile = File.ReadAllText(Path.Combine(Application.persistentDataPath, steamId, "profile.json"));
            Assert.Contains("\"Strike\"", profile);
            Assert.Equal(new[] { "Level00BowlingStrike" }, Client.TriggeredAchievements);
        }

        [Fact]
        public void TheMuseumShowsTheDrawingsCollectedInAnyLevel()
        {
            TrophiesPS4.achievementData = new List<string> { "Level03_Drawing7", "Level03Drawing8", "Level00_Drawing9" };
            var drawings = new List<GameObject> { Scene.Object("Drawing7"), Scene.Object("Drawing8"), Scene.Object("Drawing9") };
            var wall = Scene.Object("Museum wall");
            wall.SetActive(false);
            wall.AddComponent<SetActiveAchievementDrawings>().Set("drawings", drawings);

            wall.SetActive(true);

            Assert.True(drawings[0].activeSelf);
            Assert.False(drawings[1].activeSelf);
            Assert.False(drawings[2].activeSelf);
        }
    }
}
