using System.Collections.Generic;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// A level as the pause menu, the options menu and the console find it (the player of PlayerRig, the
    /// managers of TextScene, plus the camera's effects, the audio manager, the inventory a save reads and
    /// the menu's sounds), and the game's statics as a new start of the game has them.
    /// </summary>
    public static class MenuScene
    {
        const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static PlayerRig Level(string level = "Level00")
        {
            NewStart();
            Driver.LoadedLevel = level;
            var rig = PlayerRig.Build();
            TextScene.AddTo(rig);
            // SettingsMenu.ApplySettingsToScene sets these on the main camera.
            foreach (var t in new[] { typeof(AntialiasingAsPostEffect), typeof(SSAOEffect), typeof(DepthOfFieldScatter), typeof(GammaCorrectionEffect) })
            {
                if (rig.Camera.GetComponent(t) == null)
                {
                    rig.Camera.gameObject.AddComponent(t);
                }
            }
            Scene.Add<AudioManager>("AudioManager");
            var inventory = Scene.Object("Inventory");
            inventory.SetActive(false);
            inventory.AddComponent<Inventory>().enabled = false;
            inventory.SetActive(true);
            var menu = Renderer(rig).settingsMenu;
            var sound = Scene.Add<PlayerAudioSource>("MenuSounds", Renderer(rig).transform);
            menu.selectSound = menu.toggleSound = menu.hoverSound = menu.sliderSound = menu.backSound = menu.startGameSound = sound;
            LoadProfile();
            return rig;
        }

        public static SettingsMenuRenderer Renderer(PlayerRig rig)
        {
            return rig.Player.transform.Find("Settings Menu Renderer").GetComponent<SettingsMenuRenderer>();
        }

        /// <summary>The developer console as the level holds it, with its key bound as a profile can bind it.</summary>
        public static ConsoleCommands Console()
        {
            KeybindingsMapper.SetKeybinding(KeyCode.BackQuote, KeybindingsMapper.Action.Console);
            return Scene.Add<ConsoleCommands>("Console").Set("skin", ScriptableObject.CreateInstance<GUISkin>());
        }

        /// <summary>
        /// What the main menu does with the profile at its start (MainMenu.DoProfileCheck): profile.json is
        /// read, or made with the defaults, and its progress, settings and key bindings become the game's.
        /// </summary>
        public static void LoadProfile()
        {
            var profile = GameFileSerializer.LoadProfile("profile");
            GameProgress.currentProgress = profile.loadedSerializer.dataToSerialize.gameProgress;
            profile.loadedSerializer.LoadSettings();
        }

        /// <summary>The game started again on the same data folder, its profile loaded.</summary>
        public static void Restart(string dataRoot)
        {
            Driver.Reset(dataRoot);
            NewStart();
            LoadProfile();
        }

        /// <summary>Opens the in-game menu with Escape and waits until it is shown.</summary>
        public static void OpenPauseMenu()
        {
            Driver.PressKey(KeyCode.Escape);
            Driver.Run(2f);
        }

        /// <summary>The game's static state as at a new start: no settings, no progress, no bindings.</summary>
        public static void NewStart()
        {
            Settings.Instance = new Settings();
            GameProgress.currentProgress = null;
            MainMenu.displayOptions = false;
            typeof(SettingsMenu).GetField("lastFrameGamepadButtonPressed", Statics).SetValue(null, -1);
            typeof(KeybindingsMapper).GetField("keyBindings", Statics).SetValue(null, new Dictionary<int, int>());
            typeof(KeybindingsMapper).GetField("reverseKeyBindings", Statics).SetValue(null, new Dictionary<int, int>());
            typeof(KeybindingsMapper).GetField("joystickKeyBindings", Statics).SetValue(null, new Dictionary<KeybindingsMapper.Action, InControl.InputControlType>());
        }
    }
}
