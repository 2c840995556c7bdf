// Stand-in for Unity's Unity.Profiling.Memory.MemoryProfiler (profiler module): this player cannot take memory snapshots; TakeSnapshot reports failure.
using System;

namespace Unity.Profiling.Memory
{
    [Flags]
    public enum CaptureFlags : uint
    {
        ManagedObjects = 1, NativeObjects = 2, NativeAllocations = 4, NativeAllocationSites = 8, NativeStackTraces = 16
    }

    public static class MemoryProfiler
    {

        public static void TakeSnapshot(string path, Action<string, bool> finishCallback, CaptureFlags captureFlags = CaptureFlags.ManagedObjects | CaptureFlags.NativeObjects)
            => finishCallback?.Invoke(path, false);

        /// <summary>
        /// screenshotCallback is never called and captureFlags are ignored; only failure is
        /// reported.
        /// </summary>
        public static void TakeSnapshot(string path, Action<string, bool> finishCallback, Action<string, bool, DebugScreenCapture> screenshotCallback, CaptureFlags captureFlags = CaptureFlags.ManagedObjects | CaptureFlags.NativeObjects)
            => finishCallback?.Invoke(path, false);

        public static void TakeTempSnapshot(Action<string, bool> finishCallback, CaptureFlags captureFlags = CaptureFlags.ManagedObjects | CaptureFlags.NativeObjects)
            => finishCallback?.Invoke("", false);
    }

    public struct DebugScreenCapture
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public UnityEngine.TextureFormat ImageFormat { get; set; }
    }
}
