// Stand-in for Unity's Unity.Profiling.ProfilerRecorder (profiler module): reads counters the player knows (memory from the GC, call counts of ProfilerMarkers).
using System;

namespace Unity.Profiling
{
    public struct ProfilerRecorder : IDisposable
    {
        readonly string m_Stat;
        bool m_Running;
        bool m_Valid;

        public ProfilerRecorder(string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
        {
            m_Stat = statName ?? "";
            m_Valid = true;
            m_Running = (options & ProfilerRecorderOptions.StartImmediately) != 0;
        }

        public ProfilerRecorder(ProfilerCategory category, string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
            : this(statName, capacity, options) { }

        /// <summary>
        /// The marker argument is ignored and the recorder is keyed by an empty stat name, while
        /// Unity records samples of the given marker.
        /// </summary>
        public ProfilerRecorder(ProfilerMarker marker, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
            : this("", capacity, options) { }

        public static ProfilerRecorder StartNew(ProfilerCategory category, string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
            => new ProfilerRecorder(statName, capacity, options | ProfilerRecorderOptions.StartImmediately);

        public static ProfilerRecorder StartNew(string statName, int capacity = 1, ProfilerRecorderOptions options = ProfilerRecorderOptions.Default)
            => new ProfilerRecorder(statName, capacity, options | ProfilerRecorderOptions.StartImmediately);

        public bool Valid => m_Valid;
        public bool IsRunning => m_Running;
        public ProfilerMarkerDataType DataType => ProfilerMarkerDataType.Int64;
        public ProfilerMarkerDataUnit UnitType => m_Stat.Contains("Memory") ? ProfilerMarkerDataUnit.Bytes : ProfilerMarkerDataUnit.Count;
        /// <summary>
        /// Capacity is fixed at 1 here whatever the constructor got, while Unity keeps the
        /// requested number of samples.
        /// </summary>
        public int Capacity => 1;
        public int Count => m_Running ? 1 : 0;
        public bool WrappedAround => false;
        public long CurrentValue => Read();
        public double CurrentValueAsDouble => Read();
        public long LastValue => Read();
        public double LastValueAsDouble => Read();

        long Read()
        {
            switch (m_Stat)
            {
                case "GC Reserved Memory":
                case "System Used Memory":
                case "Total Reserved Memory":
                    return GC.GetGCMemoryInfo().HeapSizeBytes;
                case "GC Used Memory":
                case "Total Used Memory":
                    return GC.GetTotalMemory(false);
                // This stat always reads 0 here, while Unity reports the bytes allocated by
                // managed code in the current frame.
                case "GC Allocated In Frame":
                    return 0;
                default:
                    return ProfilerMarker.s_Stats.TryGetValue(m_Stat, out var s) ? s.Count : 0;
            }
        }

        public void Start() => m_Running = true;
        public void Stop() => m_Running = false;
        /// <summary>
        /// Reset does nothing here, while in Unity it clears the samples collected so far.
        /// </summary>
        public void Reset() { }
        public void Dispose() { m_Running = false; m_Valid = false; }
        public ProfilerRecorderSample GetSample(int index) => new ProfilerRecorderSample { Value = Read(), Count = 1 };
    }

    public struct ProfilerRecorderSample
    {
        public long Value { get; internal set; }
        public long Count { get; internal set; }
    }

    [Flags]
    public enum ProfilerRecorderOptions
    {
        None = 0, StartImmediately = 1, KeepAliveDuringDomainReload = 2, CollectOnlyOnCurrentThread = 4, WrapAroundWhenCapacityReached = 8,
        SumAllSamplesInFrame = 16, GpuRecorder = 64, Default = 24
    }

    public enum ProfilerMarkerDataType : byte { InstanceId = 1, Int32 = 2, UInt32 = 3, Int64 = 4, UInt64 = 5, Float = 6, Double = 7, String16 = 9, Blob8 = 11 }

    public enum ProfilerMarkerDataUnit : byte { Undefined = 0, TimeNanoseconds = 1, Bytes = 2, Count = 3, Percent = 4, FrequencyHz = 5 }
}
