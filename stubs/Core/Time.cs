// Stand-in for UnityEngine.Time (UnityEngine.CoreModule): scaled and unscaled frame time.
namespace UnityEngine
{
    public static class Time
    {
        private static float scaledDelta;
        private static float timeScaleValue = 1f;
        internal static bool inFixedStep;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : scaledDelta; }
        }

        internal static float unscaledDeltaTime { get; private set; }

        /// <summary>
        /// Inside a fixed step this stub still gives the frame's time, while Unity gives fixedTime
        /// there.
        /// </summary>
        public static float time { get; private set; }

        internal static float unscaledTime { get; private set; }

        internal static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        // Unity caps a frame's time step at a third of a second.
        internal static void BeginFrame(float realDelta)
        {
            unscaledDeltaTime = realDelta;
            unscaledTime += realDelta;
            scaledDelta = System.Math.Min(realDelta, 1f / 3f) * timeScaleValue;
            time += scaledDelta;
            frameCount++;
        }

        internal static void Reset()
        {
            scaledDelta = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }
}
