using StandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class J14_CreditsTests : EngineTest
    {
        public J14_CreditsTests()
        {
            KeybindingsMapper.LoadDefaultConfig();
            Settings.Instance = new Settings();
        }

        // Job: the credits fade in, start scrolling after their delay, and at the end of the scroll fade out and
        // load the main menu.
        [Fact]
        public void CreditsScrollToTheirEndAndReturnToTheMenu()
        {
            var credits = MuseumScene.Credits(10f);
            var scroll = ((Animation)credits.Get("creditsTextAnimation"))["CreditsScroll"];
            Driver.Run(2.5f);
            Assert.False(scroll.enabled);
            Driver.Run(1f);
            Assert.True(scroll.enabled);
            Driver.Run(9f);
            Assert.Equal("_Credits", Driver.LoadedLevel);
            Driver.Run(2f);
            Assert.Equal("_MainMenu", Driver.LoadedLevel);
            Assert.DoesNotContain(Driver.Log, l => l.StartsWith("Exception"));
        }

        // Escape skips the credits, but only once the first two seconds have passed; holding the move-back key
        // fast-forwards the scroll.
        [Fact]
        public void EscapeSkipsOnlyAfterTheGraceTimeAndBackFastForwards()
        {
            var credits = MuseumScene.Credits(100f);
            var scroll = ((Animation)credits.Get("creditsTextAnimation"))["CreditsScroll"];
            Driver.Run(1f);
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
            Assert.Equal("_Credits", Driver.LoadedLevel);

            Driver.Run(1f);
            Driver.SetKey(KeyCode.S, true);
            Driver.Run(2f);
            Driver.SetKey(KeyCode.S, false);
            Assert.True(scroll.time > 20f);

            Driver.PressKey(KeyCode.Escape);
            Driver.Run(1.5f);
            Assert.Equal("_MainMenu", Driver.LoadedLevel);
        }

        // The intro credits show their names one after the other, each for its time and the gap after it.
        [Fact]
        public void IntroCreditsShowTheirNamesInTurn()
        {
            var texts = new[] { "Directed by", "Music by" };
            var intro = Scene.Object("IntroCredits");
            intro.SetActive(false);
            intro.AddComponent<IntroCredits>().Set("texts", System.Array.ConvertAll(texts,
                t => new IntroCredits.Text { label = new GUIContent(t), duration = 2f, delayBeforeNext = 1f }));
            intro.SetActive(true);
            Driver.Run(0.5f);
            Assert.Empty(Driver.GuiText);
            Driver.Run(1f);
            Assert.Equal(new[] { "Directed by" }, Driver.GuiText);
            Driver.Run(3f);
            Assert.Equal(new[] { "Music by" }, Driver.GuiText);
            Driver.Run(3f);
            Assert.Empty(Driver.GuiText);
        }
    }
}
