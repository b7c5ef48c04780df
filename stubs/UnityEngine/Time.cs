// Stand-in of the Unity engine: Time, driven by the host's frames (not the wall clock).
namespace UnityEngine
{
    /// <summary>
    /// Advances scaled and unscaled clocks by each BeginFrame's frame time, and runs fixed steps
    /// between NextFixedStep and EndFixedStep.
    /// </summary>
    public static class Time
    {
        private static double timeValue;
        private static double unscaledTimeValue;
        private static double fixedTimeValue;
        private static float deltaTimeValue;
        private static float unscaledDeltaTimeValue;
        private static float timeScaleValue = 1f;
        private static bool inFixedStep;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static int frameCount { get; private set; }

        /// <summary>Scaled seconds since start; during FixedUpdate, the fixed step's time.</summary>
        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeValue : timeValue); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : deltaTimeValue; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeValue; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDeltaTimeValue; }
        }

        public static float realtimeSinceStartup
        {
            // Counts host frame time, not wall-clock time as in Unity.
            get { return (float)unscaledTimeValue; }
        }

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        internal static double timeAsDouble
        {
            get { return inFixedStep ? fixedTimeValue : timeValue; }
        }

        internal static double unscaledTimeAsDouble
        {
            get { return unscaledTimeValue; }
        }

        internal static void BeginFrame(float frameTime)
        {
            frameCount++;
            unscaledDeltaTimeValue = frameTime;
            // Unity caps deltaTime at maximumDeltaTime. This stub does not.
            deltaTimeValue = frameTime * timeScaleValue;
            unscaledTimeValue += frameTime;
            timeValue += deltaTimeValue;
        }

        // Starts the next fixed step if the fixed clock is behind the frame's time.
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedTimeValue + fixedDeltaTime > timeValue + 1e-6)
            {
                return false;
            }
            fixedTimeValue += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }

        internal static void EndFixedStep()
        {
            inFixedStep = false;
        }

        internal static void Reset()
        {
            timeValue = 0;
            unscaledTimeValue = 0;
            fixedTimeValue = 0;
            deltaTimeValue = 0f;
            unscaledDeltaTimeValue = 0f;
            timeScaleValue = 1f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
