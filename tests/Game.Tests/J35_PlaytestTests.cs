using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J35_PlaytestTests : EngineTest
    {
        // The feedback build's scene: the version holder "GameLogic", the version sign, the name prompt, the
        // main camera at the origin looking along +z and the feedback computer at the given distance in front of
        // it, writing to the folder its setting names.
        LevelCCArea1_Feedback Build(string folder, float distance)
        {
            Scene.Add<LevelCCMaster>("GameLogic").version = "0.9";
            Scene.Add<TextMesh>("VersionSign").gameObject.AddComponent<LevelCCArea1_VersionText>();
            Scene.Add<LevelCCArea1_Name>("NamePrompt");
            Scene.Add<Camera>("Camera").tag = "MainCamera";
            var computer = Scene.Object("Computer");
            computer.transform.position = new Vector3(0f, 0f, distance);
            computer.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            var feedback = computer.AddComponent<LevelCCArea1_Feedback>();
            feedback.fileName = "Tester";
            feedback.purpose = "How was the level?";
            return feedback.Set("pathName", folder);
        }

        static PositionLogging Logger(string savePath)
        {
            var logger = Scene.Add<PositionLogging>("PlayerPrefab");
            logger.savePath = savePath;
            return logger;
        }

        // Job: the tester types a name, clicks the computer, writes feedback and submits it with Return twice:
        // the entry (version, date, name, text) is appended to the file in the folder the setting names; the
        // player's position log goes to the path its setting names when the level ends.
        [Fact]
        public void FeedbackAndPositionLogAreWrittenToTheFoldersTheSettingsName()
        {
            var folder = Path.Combine(DataRoot, "playtest") + "/";
            Directory.CreateDirectory(folder);
            Build(folder, 0.7f);
            var logger = Logger(folder + "PositionLog.txt");
            Driver.Step();
            Assert.Contains("VERSION 0.9", Driver.GuiText);

            Driver.TypeText(new string('\b', "YOUR NAME HERE!".Length) + "Ann");
            Driver.Step();
            Driver.PressKey(KeyCode.Return);
            Driver.Step(2);
            Driver.PressKey(KeyCode.Mouse0);
            Driver.Step(2);
            Assert.Contains("How was the level? (press enter twice to submit)", Driver.GuiText);
            Driver.TypeText("The door is stuck");
            Driver.Step();
            Driver.PressKey(KeyCode.Return);
            Driver.Step(3);
            Assert.False(File.Exists(folder + "Tester.txt"));
            Driver.PressKey(KeyCode.Return);
            Driver.Step(3);

            var entry = File.ReadAllText(folder + "Tester.txt");
            Assert.Equal(string.Format("v: 0.9 [{0:yyyy-MM-dd}] Ann:\nThe door is stuck\n\n", System.DateTime.Now), entry);
            Assert.DoesNotContain("How was the level? (press enter twice to submit)", Driver.GuiText);

            logger.transform.position = new Vector3(2f, 0f, 3f);
            Driver.Run(1.5f);
            Object.Destroy(logger.gameObject);
            Driver.Step();
            var log = JsonConvert.DeserializeObject<Dictionary<float, Float3>>(File.ReadAllText(folder + "PositionLog.txt"));
            Assert.Equal(2, log.Count);
            Assert.Contains(log.Values, p => p.x == 2f && p.z == 3f);
        }

        // The computer opens only when the screen centre falls on it within one unit; Escape closes the box
        // without writing anything.
        [Fact]
        public void AFarClickOpensNothingAndEscapeClosesWithoutWriting()
        {
            var folder = Path.Combine(DataRoot, "playtest") + "/";
            Directory.CreateDirectory(folder);
            var feedback = Build(folder, 2f);
            Driver.PressKey(KeyCode.Mouse0);
            Driver.Step(2);
            Assert.False((bool)feedback.Get("feedbackActive"));

            feedback.transform.position = new Vector3(0f, 0f, 0.7f);
            Driver.PressKey(KeyCode.Mouse0);
            Driver.Step(2);
            Assert.True((bool)feedback.Get("feedbackActive"));
            Driver.TypeText("never sent");
            Driver.Step();
            Driver.PressKey(KeyCode.Escape);
            Driver.Step(3);
            Assert.False((bool)feedback.Get("feedbackActive"));
            Assert.Empty(Directory.GetFiles(folder));
        }

        // Walking into the end area loads level 1, and ten seconds later the first scene again.
        [Fact]
        public void TheEndAreaLoadsLevelOneThenReturnsToTheFirstScene()
        {
            var player = InteractionScene.PlainPlayer(Vector3.zero);
            var end = InteractionScene.Zone<LevelCCArea7_EndGame>("EndGame", new Vector3(4f, 1f, 0f), Vector3.one * 2f);
            end.transform.parent = Scene.Object("Area7").transform;
            end.gameObject.SetActive(true);
            Driver.Step(2);

            InteractionScene.MoveTo(player, new Vector3(4f, 0.5f, 0f));
            Driver.Step();
            Assert.Equal("Level1", Driver.LoadedLevel);
            Driver.Run(10.2f);
            Assert.Equal("", Driver.LoadedLevel);
        }

        // A player standing still adds no new samples; C writes the heat map beside the position log.
        [Fact]
        public void StandingStillLogsOnceAndTheHeatMapGoesBesideTheLog()
        {
            var folder = Path.Combine(DataRoot, "playtest");
            Directory.CreateDirectory(folder);
            var logger = Logger(Path.Combine(folder, "PositionLog.txt"));
            Scene.Object("FarCorner").transform.position = new Vector3(1f, 0f, 0.5f);
            Driver.Run(3.5f);
            Assert.Single((Dictionary<float, Float3>)logger.Get("logDictionary"));

            Driver.PressKey(KeyCode.C);
            Driver.Step(2);
            var png = File.ReadAllBytes(Path.Combine(folder, "Test.png"));
            Assert.Equal(0x89, png[0]);
        }
    }
}
