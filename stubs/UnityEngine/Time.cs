// Engine stand-in: Time, advanced by a fixed step each frame (Engine.FrameTime); realtimeSinceStartup follows the same simulated clock.
namespace UnityEngine
{
    public static class Time
    {
        static float s_time, s_unscaledTime, s_deltaTime, s_unscaledDeltaTime, s_fixedTime;
        static bool s_inFixed;
        static int s_frameCount;

        /// <summary>
        /// Any value is kept here, whereas Unity rejects a timeScale outside 0 to 100 with an
        /// error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float time => s_inFixed ? s_fixedTime : s_time;
        public static float unscaledTime => s_unscaledTime;
        public static float realtimeSinceStartup => s_unscaledTime;
        public static int frameCount => s_frameCount;

        internal static void BeginFrame()
        {
            s_frameCount++;
            s_unscaledDeltaTime = Engine.FrameTime;
            s_deltaTime = Engine.FrameTime * timeScale;
            s_unscaledTime += s_unscaledDeltaTime;
            s_time += s_deltaTime;
        }
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || s_fixedTime + fixedDeltaTime > s_time + 1e-5f) return false;
            s_fixedTime += fixedDeltaTime;
            s_inFixed = true;
            return true;
        }
        internal static void EndFixed() { s_inFixed = false; }
        internal static void Reset()
        {
            s_time = s_unscaledTime = s_deltaTime = s_unscaledDeltaTime = s_fixedTime = 0f;
            s_frameCount = 0; s_inFixed = false; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }
}
