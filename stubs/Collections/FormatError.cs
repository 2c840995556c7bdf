// Stand-in for Unity.Collections.FormatError (com.unity.collections): result of appending to a fixed string.
namespace Unity.Collections
{
    public enum FormatError
    {
        None,
        Overflow
    }
}
