// Stand-in for the game engine: frame and fixed-step times, advanced by the player loop's fixed frame step.
namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;
        internal static bool inFixedStep;
        internal static double scaledTime;
        internal static double fixedTimeValue;
        internal static double unscaledTimeValue;
        internal static double levelLoadTime;
        internal static float frameDeltaTime;
        internal static float frameUnscaledDeltaTime;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;

        public static float unscaledDeltaTime => inFixedStep ? fixedUnscaledDeltaTime : frameUnscaledDeltaTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedUnscaledDeltaTime => scale == 0f ? fixedDeltaTime : fixedDeltaTime / scale;

        public static float time => (float)timeAsDouble;

        internal static double timeAsDouble => inFixedStep ? fixedTimeValue : scaledTime;

        public static float unscaledTime => (float)unscaledTimeValue;

        /// <summary>
        /// In Unity realtimeSinceStartup is read from the clock and keeps moving within a frame,
        /// but here it is the same stored value as unscaledTime.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledTimeValue;

        public static float timeSinceLevelLoad => (float)(scaledTime - levelLoadTime);

        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            scale = 1f;
            inFixedStep = false;
            scaledTime = fixedTimeValue = unscaledTimeValue = levelLoadTime = 0d;
            frameDeltaTime = frameUnscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
