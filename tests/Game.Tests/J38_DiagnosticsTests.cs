using System.Diagnostics;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J38_DiagnosticsTests : EngineTest
    {
        static string InfoPath
        {
            get { return Application.persistentDataPath + "/ComputerInfo.txt"; }
        }

        // Job: on a console the computer check writes ComputerInfo.txt under the persistent data path and reports
        // the system as an error; F11 prints the number of looping sources a second later; the main menu's
        // version button copies the checkout's commit hash.
        [Fact]
        public void ComputerInfoIsWrittenSourcesCountedAndTheVersionHashCopied()
        {
            Application.platform = RuntimePlatform.PS4;
            Scene.Add<CheckComputerInfo>("Diagnostics");
            var lines = File.ReadAllLines(InfoPath);
            Assert.Equal("Info version: 0.2", lines[0]);
            Assert.Contains("deviceType: Console", lines);
            Assert.Contains(Driver.Log, l => l.StartsWith("Error: SystemInfo: Info version: 0.2\r\n"));

            Scene.Add<AudioSourceDebug>("AudioDebug");
            Scene.Add<AudioSource>("Loop").loop = true;
            Scene.Add<AudioSource>("Once");
            Driver.PressKey(KeyCode.F11);
            Driver.Run(0.5f);
            Assert.DoesNotContain("1", Driver.Log);
            Driver.Run(0.7f);
            Assert.Contains("1", Driver.Log);

            Application.platform = RuntimePlatform.WindowsPlayer;
            BootScene.Menu();
            BootScene.Press(KeyCode.Return);
            BootScene.Click("ATS 3.0.1");
            // The build writes the checkout's short commit hash as the version.
            var git = Process.Start(new ProcessStartInfo("git", "rev-parse --short HEAD") { RedirectStandardOutput = true });
            string hash = git.StandardOutput.ReadToEnd().Trim();
            Assert.Contains("Copied version hash to clipboard: " + hash, Driver.Log);
            Assert.Equal(hash, GUIUtility.systemCopyBuffer);
        }

        // A desktop only reports; a file already there is kept as it is.
        [Fact]
        public void DesktopsOnlyReportAndAnExistingFileIsKept()
        {
            Scene.Add<CheckComputerInfo>("Diagnostics");
            Assert.False(File.Exists(InfoPath));
            Assert.Contains(Driver.Log, l => l.StartsWith("Error: SystemInfo: "));

            Application.platform = RuntimePlatform.XboxOne;
            File.WriteAllText(InfoPath, "earlier");
            Scene.Add<CheckComputerInfo>("Diagnostics");
            Assert.Equal("earlier", File.ReadAllText(InfoPath));
        }

        // An error reporter throws its first error only.
        [Fact]
        public void AnErrorIsReportedOnce()
        {
            var reporter = new ErrorReporter();
            Assert.Equal("first", Assert.Throws<DebugUtils.RuntimeError>(() => reporter.ErrorOnce("first")).Message);
            reporter.ErrorOnce("second");
        }
    }
}
