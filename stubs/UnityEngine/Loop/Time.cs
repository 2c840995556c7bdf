// Stand-in for Unity's UnityEngine.Time (core module): frame times kept by UnityEngine.Engine's frame loop.
using System.Diagnostics;

namespace UnityEngine
{
    public class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static double s_FixedUnscaledTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_SmoothDeltaTime;
        internal static int s_FrameCount;
        internal static double s_LevelLoadTime;
        internal static bool s_InFixedTimeStep;
        static float s_TimeScale = 1f;

        public static float time => s_InFixedTimeStep ? (float)s_FixedTime : (float)s_Time;
        public static double timeAsDouble => s_InFixedTimeStep ? s_FixedTime : s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static double unscaledTimeAsDouble => s_UnscaledTime;
        public static float deltaTime => s_InFixedTimeStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float smoothDeltaTime => s_SmoothDeltaTime;
        public static float fixedTime => (float)s_FixedTime;
        public static double fixedTimeAsDouble => s_FixedTime;
        public static float fixedUnscaledTime => (float)s_FixedUnscaledTime;
        public static double fixedUnscaledTimeAsDouble => s_FixedUnscaledTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;
        public static int frameCount => s_FrameCount;
        /// <summary>
        /// This always equals frameCount. In Unity the rendered count can fall behind when frames
        /// are skipped for rendering.
        /// </summary>
        public static int renderedFrameCount => s_FrameCount;
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;
        /// <summary>
        /// When the clock is not simulated, it counts from the moment this class is first used, not
        /// from application start as in Unity.
        /// </summary>
        public static double realtimeSinceStartupAsDouble => Engine.SimulatedRealtime ? s_SimulatedRealtime : s_Clock.Elapsed.TotalSeconds;
        internal static double s_SimulatedRealtime;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        public static double timeSinceLevelLoadAsDouble => s_Time - s_LevelLoadTime;
        public static bool inFixedTimeStep => s_InFixedTimeStep;
        public static int captureFramerate { get; set; }
        public static float captureDeltaTime { get; set; }

        public static float timeScale
        {
            get => s_TimeScale;
            // A negative scale becomes 0, and no upper bound is applied. Unity reports an error
            // for a scale outside 0 to 100.
            set => s_TimeScale = value < 0 ? 0 : value;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_FixedUnscaledTime = s_LevelLoadTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = s_SmoothDeltaTime = 0;
            s_FrameCount = 0;
            s_SimulatedRealtime = 0;
            s_TimeScale = 1f;
            s_InFixedTimeStep = false;
        }
    }
}
