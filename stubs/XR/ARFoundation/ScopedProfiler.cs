// Stand-in for AR Foundation's UnityEngine.XR.ARFoundation.ScopedProfiler: a profiler sample scope; no profiler here, so it only opens and closes.
using System;

namespace UnityEngine.XR.ARFoundation
{
    public readonly struct ScopedProfiler : IDisposable
    {
        public ScopedProfiler(string name)
        {
        }

        public void Dispose()
        {
        }
    }
}
