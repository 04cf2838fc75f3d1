// Stand-in for UnityEngine's Screen, Resolution, Cursor, CursorLockMode and QualitySettings (a 1920x1080 screen;
// settings are stored and read back; the screen mode set is kept for the next start).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;

        public static int height { get; internal set; } = 1080;

        public static bool fullScreen { get; set; } = true;

        // The display modes, the largest (1920x1080 at 60 Hz) last.
        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 800, height = 600, refreshRate = 60 },
                    new Resolution { width = 1024, height = 768, refreshRate = 60 },
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1366, height = 768, refreshRate = 60 },
                    new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 },
                };
            }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        // As in a standalone player, the mode set here is also the screen of the next start (kept in PlayerPrefs).
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            PlayerPrefs.SetString(WidthKey, width.ToString());
            PlayerPrefs.SetString(HeightKey, height.ToString());
            PlayerPrefs.SetString(FullscreenKey, fullscreen ? "1" : "0");
            PlayerPrefs.Save();
        }

        const string WidthKey = "Screenmanager Resolution Width";
        const string HeightKey = "Screenmanager Resolution Height";
        const string FullscreenKey = "Screenmanager Is Fullscreen mode";

        // After PlayerPrefs are loaded: the mode last set, else 1920x1080 full screen.
        internal static void ResetStatics()
        {
            int kept;
            width = int.TryParse(PlayerPrefs.GetString(WidthKey), out kept) ? kept : 1920;
            height = int.TryParse(PlayerPrefs.GetString(HeightKey), out kept) ? kept : 1080;
            fullScreen = PlayerPrefs.GetString(FullscreenKey) != "0";
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }

        internal static void ResetStatics()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }
    }

    public static class QualitySettings
    {
        static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        // The active level, for the host and the tests.
        internal static int Level { get; private set; } = 4;

        public static string[] names
        {
            get { return (string[])levelNames.Clone(); }
        }

        public static int vSyncCount { get; set; } = 1;

        public static void SetQualityLevel(int index)
        {
            SetQualityLevel(index, true);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            if (index >= 0 && index < levelNames.Length)
            {
                Level = index;
            }
        }

        internal static void ResetStatics()
        {
            Level = 4;
            vSyncCount = 1;
        }
    }
}
