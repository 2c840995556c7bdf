// Stand-in for Unity.Collections.IIndexable<T> (com.unity.collections): a length and by-reference element access.
namespace Unity.Collections
{
    public interface IIndexable<T> where T : unmanaged
    {
        int Length { get; set; }

        ref T ElementAt(int index);
    }
}
