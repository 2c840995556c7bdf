// Stand-in for Unity's Unity.Profiling.ProfilerMarker (profiler module): named markers; Begin/End/Auto count calls and time per marker (read by ProfilerRecorder).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Unity.Profiling
{
    public struct ProfilerMarker
    {
        internal sealed class Stats
        {
            public long Count;
            public long Ticks;
            [ThreadStatic] public static Stopwatch Clock;
        }

        internal static readonly ConcurrentDictionary<string, Stats> s_Stats = new ConcurrentDictionary<string, Stats>();

        readonly string m_Name;

        public ProfilerMarker(string name) { m_Name = name ?? ""; }
        /// <summary>
        /// These overloads drop the category and flags; only the name is kept.
        /// </summary>
        public ProfilerMarker(ProfilerCategory category, string name) : this(name) { }
        public ProfilerMarker(string name, MarkerFlags flags) : this(name) { }
        public ProfilerMarker(ProfilerCategory category, string name, MarkerFlags flags) : this(name) { }

        public IntPtr Handle => IntPtr.Zero;

        [ThreadStatic] static System.Collections.Generic.Stack<(string, long)> t_Open;

        [Conditional("ENABLE_PROFILER")]
        public void Begin() => BeginImpl();

        [Conditional("ENABLE_PROFILER")]
        public void Begin(UnityEngine.Object contextUnityObject) => BeginImpl();

        [Conditional("ENABLE_PROFILER")]
        public void End() => EndImpl();

        internal void BeginImpl()
        {
            t_Open ??= new System.Collections.Generic.Stack<(string, long)>();
            t_Open.Push((m_Name, Stopwatch.GetTimestamp()));
        }

        internal void EndImpl()
        {
            // Records under the name pushed last on this thread, not this marker's own; an End
            // with nothing open is ignored.
            if (t_Open == null || t_Open.Count == 0) return;
            var (name, start) = t_Open.Pop();
            var s = s_Stats.GetOrAdd(name, _ => new Stats());
            System.Threading.Interlocked.Increment(ref s.Count);
            System.Threading.Interlocked.Add(ref s.Ticks, Stopwatch.GetTimestamp() - start);
        }

        public AutoScope Auto() => new AutoScope(this);

        public struct AutoScope : IDisposable
        {
            readonly ProfilerMarker m_Marker;

            internal AutoScope(ProfilerMarker marker)
            {
                m_Marker = marker;
                marker.BeginImpl();
            }

            public void Dispose() => m_Marker.EndImpl();
        }
    }

    [Flags]
    public enum MarkerFlags : ushort
    {
        Default = 0, Script = 2, ScriptInvoke = 32, ScriptDeepProfiler = 64, AvailabilityEditor = 4, Warning = 16, Counter = 128, SampleGPU = 256
    }
}
