// Stand-in for Unity.Collections.CopyError (com.unity.collections): result of copying text into a fixed string.
namespace Unity.Collections
{
    public enum CopyError : byte
    {
        None,
        Truncation
    }
}
