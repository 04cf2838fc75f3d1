// Stand-in for UnityEngine's Time: the clocks, stepped by the stand-in's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_FixedTime;
        internal static float s_LevelLoadTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;

        internal static void ResetStatics()
        {
            s_Time = 0f;
            s_DeltaTime = 0f;
            s_UnscaledTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FixedTime = 0f;
            s_LevelLoadTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }

        // Inside FixedUpdate, time and deltaTime are the fixed clock's, as in Unity.
        public static float time
        {
            get { return s_InFixedStep ? s_FixedTime : s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float smoothDeltaTime
        {
            // This stub returns the raw frame delta, unlike Unity, which smooths it over frames.
            get { return s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float realtimeSinceStartup
        {
            // Here this is the unscaled clock, which advances only as the frame loop steps it,
            // unlike Unity, which reads real elapsed time.
            get { return s_UnscaledTime; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }
    }
}
