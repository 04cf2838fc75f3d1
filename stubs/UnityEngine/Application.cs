// Stand-in for UnityEngine's Application: paths under the driver's data root, platform, level loading, quit, log event.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_PersistentDataPath = "";
        internal static string s_DataPath = "";
        internal static RuntimePlatform s_Platform = RuntimePlatform.WindowsPlayer;
        internal static bool s_QuitRequested;

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        internal static void ResetStatics()
        {
            logMessageReceived = null;
            s_Platform = RuntimePlatform.WindowsPlayer;
            s_QuitRequested = false;
            targetFrameRate = -1;
        }

        public static string persistentDataPath
        {
            get { StandIn.Driver.Touch(); return s_PersistentDataPath; }
        }

        public static string dataPath
        {
            get { StandIn.Driver.Touch(); return s_DataPath; }
        }

        public static RuntimePlatform platform
        {
            get { return s_Platform; }
            set { s_Platform = value; }
        }

        public static bool isEditor
        {
            // Always false in this stub, whereas Unity gives true when run inside the Editor.
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            // Only sets a flag here; Unity closes the running player.
            s_QuitRequested = true;
        }

        public static void CaptureScreenshot(string filename, int superSize)
        {
        }

        public static string loadedLevelName
        {
            get { return Scenes.s_ActiveName; }
        }

        public static int loadedLevel
        {
            get { return Scenes.IndexOf(Scenes.s_ActiveName); }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            // True for any non-empty name here; Unity also checks that the level is in the build.
            return !string.IsNullOrEmpty(levelName);
        }

        public static void LoadLevel(string name)
        {
            Scenes.Request(name, false);
        }

        public static void LoadLevel(int index)
        {
            Scenes.Request(Scenes.NameOf(index), false);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Scenes.RequestAsync(levelName, false);
        }
    }
}
