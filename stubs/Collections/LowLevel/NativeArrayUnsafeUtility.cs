// Stand-in for Unity.Collections.LowLevel.Unsafe.NativeArrayUnsafeUtility (Unity engine): the address of a NativeArray's memory.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class NativeArrayUnsafeUtility
    {
        public static void* GetUnsafePtr<T>(this NativeArray<T> nativeArray) where T : struct =>
            NativeBuffer.AddressOf(nativeArray.m_Buffer, nativeArray.m_Offset);

        public static void* GetUnsafeReadOnlyPtr<T>(this NativeArray<T> nativeArray) where T : struct =>
            NativeBuffer.AddressOf(nativeArray.m_Buffer, nativeArray.m_Offset);

        public static void* GetUnsafeBufferPointerWithoutChecks<T>(NativeArray<T> nativeArray) where T : struct =>
            NativeBuffer.AddressOf(nativeArray.m_Buffer, nativeArray.m_Offset);
    }
}
