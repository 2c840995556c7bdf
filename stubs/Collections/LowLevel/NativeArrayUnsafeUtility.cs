// Stand-in for Unity.Collections.LowLevel.Unsafe.NativeArrayUnsafeUtility (Unity engine): the address of a NativeArray's memory.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class NativeArrayUnsafeUtility
    {
        /// <summary>
        /// Skips Unity's safety-handle access check and just returns the pointer.
        /// </summary>
        public static void* GetUnsafePtr<T>(this NativeArray<T> nativeArray) where T : struct =>
            nativeArray.GetPointer();

        public static void* GetUnsafeReadOnlyPtr<T>(this NativeArray<T> nativeArray) where T : struct =>
            nativeArray.GetPointer();

        public static void* GetUnsafeBufferPointerWithoutChecks<T>(NativeArray<T> nativeArray) where T : struct =>
            nativeArray.GetPointer();
    }
}
