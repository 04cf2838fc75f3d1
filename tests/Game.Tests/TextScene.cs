using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The managers that localization and the screen texts live on, as a scene holds them: one object with the
    /// GameManager (its menu skin), DelayedExecution, SavingIndicatorRenderer, LocalizationManager and
    /// ScreenTextManager (its hint and subtitle skins); the AssetManager with the icon materials; the camera rig
    /// the text plane hangs under. Starts from a new Settings with the default key bindings.
    /// </summary>
    public static class TextScene
    {
        public static ScreenTextManager Build(string language = "English")
        {
            Settings.Instance = new Settings();
            Scene.Add<CameraRigReferences>("CameraRig");
            Scene.Add<AssetManager>("AssetManager");
            var go = new GameObject("GameManager");
            go.SetActive(false);
            go.AddComponent<GameManager>();
            var text = AddTo(go, language);
            go.SetActive(true);
            return text;
        }

        /// <summary>The same managers on the level's managers object of a player rig (PlayerRig.Build first).</summary>
        public static ScreenTextManager AddTo(PlayerRig rig, string language = "English")
        {
            return AddTo(Object.FindObjectOfType<GameManager>().gameObject, language);
        }

        static ScreenTextManager AddTo(GameObject go, string language)
        {
            Settings.SelectedLanguage = language;
            KeybindingsMapper.LoadDefaultConfig();
            AssetManager.getInstance.PS4Icons = new[] { Blank(), Blank(), Blank() };
            go.GetComponent<GameManager>().menuSkin = ScriptableObject.CreateInstance<GUISkin>();
            if (go.GetComponent<DelayedExecution>() == null)
            {
                go.AddComponent<DelayedExecution>();
            }
            go.AddComponent<SavingIndicatorRenderer>().skin = ScriptableObject.CreateInstance<GUISkin>();
            // The serializer fills a scene component's [Serializable] fields with blank objects.
            var localization = go.AddComponent<LocalizationManager>();
            foreach (var field in new[] { "activeLanguage", "activeAudioLanguage" })
            {
                localization.Set(field, new Language("", ""));
            }
            foreach (var field in new[] { "activeLevel", "activeHint", "activeMenu" })
            {
                localization.Set(field, new Level(""));
            }
            var text = go.AddComponent<ScreenTextManager>();
            text.Subtitle.skin = ScriptableObject.CreateInstance<GUISkin>();
            text.Hint.skin = ScriptableObject.CreateInstance<GUISkin>();
            return text;
        }

        /// <summary>The texts on screen this frame (a screen text's outline copy counted once).</summary>
        public static List<string> Shown()
        {
            return StandIn.Driver.GuiText.Distinct().ToList();
        }

        // The style tag a shown hint or subtitle ends with.
        public const string Tag = "<material=1></material>";

        // Runs the given seconds and returns the screen texts in the order they appeared, each with the seconds
        // it stayed on screen.
        public static List<(string text, float seconds)> Watch(float seconds)
        {
            var seen = new List<(string text, float seconds)>();
            for (float t = 0f; t < seconds; t += StandIn.Driver.DeltaTime)
            {
                StandIn.Driver.Step();
                foreach (var text in Shown())
                {
                    int i = seen.FindIndex(s => s.text == text);
                    if (i < 0)
                    {
                        seen.Add((text, StandIn.Driver.DeltaTime));
                    }
                    else
                    {
                        seen[i] = (text, seen[i].seconds + StandIn.Driver.DeltaTime);
                    }
                }
            }
            return seen;
        }

        static Material Blank()
        {
            return new Material((Shader)null);
        }
    }
}
