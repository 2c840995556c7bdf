// Stand-in for Unity.Collections.Allocator (Unity engine/Collections): allocator labels; memory here is GC-managed.
namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
        AudioKernel = 5,
        Domain = 6,
        FirstUserIndex = 64
    }
}
