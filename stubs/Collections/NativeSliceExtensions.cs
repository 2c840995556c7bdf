// Stand-in for Unity.Collections.NativeSliceExtensions (Unity engine): slices taken from a NativeArray.
namespace Unity.Collections
{
    public static class NativeSliceExtensions
    {
        public static NativeSlice<T> Slice<T>(this NativeArray<T> thisArray) where T : struct => new(thisArray);

        public static NativeSlice<T> Slice<T>(this NativeArray<T> thisArray, int start) where T : struct => new(thisArray, start);

        public static NativeSlice<T> Slice<T>(this NativeArray<T> thisArray, int start, int length) where T : struct => new(thisArray, start, length);
    }
}
