// Stand-in for Unity.Collections.LowLevel.Unsafe.NativeListUnsafeUtility (Unity collections): the address of a NativeList's elements.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class NativeListUnsafeUtility
    {
        public static T* GetUnsafePtr<T>(this NativeList<T> list) where T : unmanaged =>
            list.IsCreated ? list.m_Data->Ptr : null;

        public static T* GetUnsafeReadOnlyPtr<T>(this NativeList<T> list) where T : unmanaged =>
            list.IsCreated ? list.m_Data->Ptr : null;
    }
}
