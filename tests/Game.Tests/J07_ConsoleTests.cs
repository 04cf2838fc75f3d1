/*
 * Checks the developer console. OpenConsole builds a level with a console and opens it with the
 * back-quote key. Type and Enter feed text and submit it, At compares the player position within
 * 0.05, and History finds the history window's text. The cases show that commands change the time
 * scale, position, speed, hints and loaded level, that a misspelt command is suggested with its
 * help and not run, and that bad arguments log errors or leave the player where it was.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J07_ConsoleTests : EngineTest
    {
        static PlayerRig OpenConsole()
        {
            var rig = MenuScene.Level();
            MenuScene.Console();
            // The console key is not taken within ten frames of the last open or close.
            Driver.Run(1f);
            Driver.PressKey(KeyCode.BackQuote);
            // Three frames pass so the key is read and the window drawn before GuiText is checked.
            Driver.Step(3);
            Assert.Contains("Console", Driver.GuiText);
            return rig;
        }

        static void Type(string line)
        {
            Driver.TypeText(line);
            Driver.Step();
        }

        static void Enter(string line)
        {
            Type(line);
            Driver.PressKey(KeyCode.Return);
            Driver.Step(2);
        }

        static void At(Vector3 expected, PlayerRig rig)
        {
            Assert.True(Vector3.Distance(expected, rig.Player.transform.position) < 0.05f, rig.Player.transform.position.ToString());
        }

        // The console's history window: one text of all its lines.
        static string History()
        {
            // The history is the GUI text that holds a newline followed by "["; with no such text
            // an empty string is returned, so Contains checks fail instead of throwing.
            return Driver.GuiText.FirstOrDefault(t => t.Contains("\n[")) ?? string.Empty;
        }

        [Fact]
        public void TypedCommandsTakeEffect()
        {
            var rig = OpenConsole();
            var target = new GameObject("Target");
            target.transform.position = new Vector3(4f, 1f, -2f);

            Enter("time 0.5");
            Assert.Equal(0.5f, Time.timeScale);
            Enter("pos 1 2 3");
            At(new Vector3(1f, 2f, 3f), rig);
            // A leading + makes the vector relative, and commas also separate its parts: (1,2,3)
            // plus (0,1,0) gives (1,3,3).
            Enter("pos +0,1,0");
            At(new Vector3(1f, 3f, 3f), rig);
            Enter("warp Target");
            // Warp puts the player at the target with 0.25 added to y, so (4,1,-2) becomes
            // (4,1.25,-2).
            At(new Vector3(4f, 1.25f, -2f), rig);
            Enter("speed 9");
            Assert.Equal(9f, rig.Kid.runSpeed);
            Enter("say hint Tutorial_Sprint");
            Driver.Run(0.5f);
            Assert.Contains(Driver.GuiText, t => t.StartsWith("Hold [LeftShift] to run"));
            Enter("version");
            Assert.Contains("Info: 3.0.1", History());
            // Each entered command appears in the history after ": ".
            Assert.Contains(": speed 9", History());
            Enter("loadlevel Level02");
            Assert.Equal("Level02", Driver.LoadedLevel);
        }

        [Fact]
        public void AMisspeltCommandIsSuggestedWithItsHelpAndNotRun()
        {
            OpenConsole();
            Type("tme 0.5");
            Assert.Contains("time (time)\nAdjusts the time scale.\nParameter: float representing the new time scale.", Driver.GuiText);
            Driver.PressKey(KeyCode.Return);
            Driver.Step(2);
            // Return on the misspelt line runs nothing: the time scale stays 1 and "tme" is not in
            // the history.
            Assert.Equal(1f, Time.timeScale);
            Assert.DoesNotContain("tme", History());

            // Tab completes the typed word to the suggestion.
            Type("lodlevel");
            Driver.PressKey(KeyCode.Tab);
            Driver.Step(2);
            Assert.Contains("loadlevel", Driver.GuiText);
        }

        [Fact]
        public void BadArgumentsAreReportedOrLeaveThingsAsTheyWere()
        {
            var rig = OpenConsole();
            Enter("pos 1 2");
            // pos with only two numbers leaves the player at the origin.
            At(Vector3.zero, rig);
            Enter("blow 5");
            // blow expects two floats, so a single value logs this error.
            Assert.Contains("Error: Invalid arguments, expected two comma/space-separated floats", History());
            Enter("warp Nowhere");
            Assert.Contains("Error: Gameobject with name 'Nowhere' was not found in the scene", History());
            At(Vector3.zero, rig);
        }
    }
}
