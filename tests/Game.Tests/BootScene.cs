using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The first scenes as the host builds them (FirstScenes), and starts of the game as a new process has them.
    /// </summary>
    public static class BootScene
    {
        /// <summary>The main menu scene of a new start, run past the half second before its buttons answer.</summary>
        public static MainMenu Menu()
        {
            MenuScene.NewStart();
            TrophiesPS4.achievementData = new List<string>();
            Driver.LoadedLevel = LevelNameConverter.MainMenuName;
            MainMenu menu = FirstScenes.BuildMainMenu();
            Driver.Run(0.6f);
            return menu;
        }

        /// <summary>The main menu of a next start on the same data folder.</summary>
        public static MainMenu Restart(string dataRoot)
        {
            Driver.Reset(dataRoot);
            return Menu();
        }

        public static void Press(KeyCode key, float seconds = 0.2f)
        {
            Driver.PressKey(key);
            Driver.Run(seconds);
        }

        public static void Click(string caption, float seconds = 0.2f)
        {
            Driver.PressGuiButton(caption);
            Driver.Run(seconds);
        }

        /// <summary>The chosen level's load: the fade and the loading screen, then a key once it is ready.</summary>
        public static void FinishLoading()
        {
            Driver.Run(1.5f);
            Press(KeyCode.Space);
        }

        public static string ProfilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Default", "profile.json"); }
        }

        /// <summary>Every level's scene holds the inventory that a finished load fills.</summary>
        public static void LevelsHoldAnInventory()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                var go = new GameObject("Inventory");
                go.SetActive(false);
                go.AddComponent<Inventory>().enabled = false;
                go.SetActive(true);
            };
        }

        /// <summary>The profile as saved on disk.</summary>
        public static GameStateSerializer.Data Saved()
        {
            var saved = new GameStateSerializer();
            saved.LoadFromJson(File.ReadAllText(ProfilePath));
            return saved.dataToSerialize;
        }

        /// <summary>A saved profile with progress: chapters up to Level01 done, Level02 the current one.</summary>
        public static void SaveProgressAtLevel02()
        {
            GameProgress progress = GameProgress.currentProgress;
            progress.currentLevel = GameLevel.Level00;
            progress.CompleteCurrentLevel();
            progress.currentLevel = GameLevel.Level01;
            progress.CompleteCurrentLevel();
            progress.currentLevel = GameLevel.Level02;
            GameFileSerializer.SaveCurrentGame();
        }
    }
}
