/*
 * Checks localization. The chosen language sets the menu strings and subtitles, a level without a
 * file in that language falls back to English, and Arabic lines are shaped and reversed around a
 * key's name. Shape calls ArabicFixer.Fix with one fixed set of options to build expected strings.
 * SetLevel adds a LocalizationLevelSetter set to a level, and Tag is the material markup that ends
 * each shown line.
 */
using ArabicSupport;
using StandIn;
using Xunit;

namespace Game.Tests
{
    public class J08_LocalizationTests : EngineTest
    {
        const string Tag = "<material=1></material>";

        static string Shape(string s)
        {
            return ArabicFixer.Fix(s, true, false);
        }

        static LocalizationLevelSetter SetLevel(LocalizationLevelSetter.Levels level)
        {
            // The setter is added through the scene helper and its level field is set before the
            // steps that let it load.
            return Scene.Add<LocalizationLevelSetter>("LocalizationLevelSetter").Set("level", level);
        }

        [Fact]
        public void MenuStringsAndSubtitlesComeInTheChosenLanguage()
        {
            TextScene.Build("English");
            Driver.Step(3);
            Assert.Equal("New Story", LocalizationManager.GetMenuString("NewStory"));

            LocalizationManager.SetLanguage("Arabic");
            // The language is switched first, then the level is set, and three steps pass before
            // any string is read.
            SetLevel(LocalizationLevelSetter.Levels.Level00);
            Driver.Step(3);

            Assert.Equal(Shape("قصة جديدة"), LocalizationManager.GetMenuString("NewStory"));
            ScreenTextManager.PostToScreen("VA_00_Mother_00");
            Driver.Run(1f);
            Assert.Contains(Shape("تصبح على خير يا حبيبي.") + Tag, TextScene.Shown());
        }

        [Fact]
        public void LevelWithoutFileInTheLanguageFallsBackToTheFirstLanguage()
        {
            TextScene.Build("Arabic");
            SetLevel(LocalizationLevelSetter.Levels.Level01);
            Driver.Step(3);

            // Level01 has no Arabic file, so the active language becomes English, the log names
            // the path it tried, and English strings follow.
            Assert.Equal("English", LocalizationManager.ActiveLanguage.language);
            Assert.Contains(Driver.Log, l => l.Contains("Language path was not found(Language Scripts/Arabic/Language_Level01_AR)"));
            Assert.Equal("New Story", LocalizationManager.GetMenuString("NewStory"));
            ScreenTextManager.PostToScreen("VA_01_Teddy_06");
            Driver.Run(1f);
            Assert.Contains(TextScene.Shown(), t => t.StartsWith("This is your parents' room."));
        }

        [Fact]
        public void ArabicLineIsShapedAndReversedAroundTheBoundKey()
        {
            TextScene.Build("Arabic");
            Driver.Step(3);

            ScreenTextManager.PostToScreen("Tutorial_Sprint", false, 0f, PostToScreenType.Hint);
            Driver.Run(1f);

            // "اضغط مطولا {Sprint} للركض": the last words come first, the key's Arabic name between.
            Assert.Contains(Shape("للركض") + " [" + ArabicFixer.Fix("Shift الأيسر") + "] " + Shape("اضغط مطولا") + Tag, TextScene.Shown());
        }
    }
}
