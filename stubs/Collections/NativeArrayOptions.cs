// Stand-in for Unity.Collections.NativeArrayOptions (Unity engine): whether new native memory is cleared.
namespace Unity.Collections
{
    public enum NativeArrayOptions
    {
        UninitializedMemory = 0,
        ClearMemory = 1
    }
}
