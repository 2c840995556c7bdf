// Stand-in for Unity.Collections.IUTF8Bytes (com.unity.collections): a container of UTF-8 bytes with a stable address.
namespace Unity.Collections
{
    public interface IUTF8Bytes
    {
        bool IsEmpty { get; }

        unsafe byte* GetUnsafePtr();

        bool TryResize(int newLength, NativeArrayOptions clearOptions = NativeArrayOptions.ClearMemory);
    }
}
