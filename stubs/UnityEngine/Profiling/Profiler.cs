// Stand-in for Unity's UnityEngine.Profiling.Profiler (profiler module): samples are accepted; memory figures come from the .NET GC.
using System;

namespace UnityEngine.Profiling
{
    public sealed class Profiler
    {
        public static bool supported => false;
        public static bool enabled { get; set; }
        public static string logFile { get; set; } = "";
        public static bool enableBinaryLog { get; set; }
        public static int maxUsedMemory { get; set; } = 512 * 1024 * 1024;
        public static int maxNumberOfSamplesPerFrame { get; set; } = 1 << 20;
        public static long usedHeapSizeLong => GC.GetTotalMemory(false);

        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
        public static void BeginThreadProfiling(string threadGroupName, string threadName) { }
        public static void EndThreadProfiling() { }

        /// <summary>
        /// Always 0 here, as are the graphics and temp allocator figures below, where Unity reports
        /// the native memory actually used.
        /// </summary>
        public static long GetRuntimeMemorySizeLong(Object o) => 0;
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long GetTotalUnusedReservedMemoryLong() => Math.Max(0, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong());
        public static long GetAllocatedMemoryForGraphicsDriver() => 0;
        public static long GetTempAllocatorSize() => 0;
        public static bool SetTempAllocatorRequestedSize(uint size) => true;
    }

    public class Sampler
    {
        internal Sampler(string name) { this.name = name; }
        public bool isValid => true;
        public string name { get; }
        public Recorder GetRecorder() => new Recorder();
        public static Sampler Get(string name) => new Sampler(name);
    }

    public sealed class CustomSampler : Sampler
    {
        CustomSampler(string name) : base(name) { }
        public static CustomSampler Create(string name, bool collectGpuData = false) => new CustomSampler(name);
        public void Begin() { }
        public void Begin(Object targetObject) { }
        public void End() { }
    }

    public sealed class Recorder
    {
        public bool isValid => true;
        public bool enabled { get; set; }
        /// <summary>
        /// Timings and block counts are always 0, so code reading a Recorder sees no time spent,
        /// unlike Unity, which reports the sampler's last frame.
        /// </summary>
        public long elapsedNanoseconds => 0;
        public long gpuElapsedNanoseconds => 0;
        public int sampleBlockCount => 0;
        public int gpuSampleBlockCount => 0;
        public static Recorder Get(string samplerName) => new Recorder();
        public void FilterToCurrentThread() { }
        public void CollectFromAllThreads() { }
    }
}
