// Stand-in for Unity.Collections.NativeArrayExtensions (com.unity.collections): search helpers on native containers.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public static class NativeArrayExtensions
    {
        public static int IndexOf<T, U>(this NativeArray<T> array, U value) where T : struct, IEquatable<U>
        {
            for (var i = 0; i < array.Length; i++)
                if (array[i].Equals(value))
                    return i;
            return -1;
        }

        public static bool Contains<T, U>(this NativeArray<T> array, U value) where T : struct, IEquatable<U> => IndexOf(array, value) != -1;

        public static int IndexOf<T, U>(this NativeList<T> list, U value) where T : unmanaged, IEquatable<U> => IndexOf(list.AsArray(), value);

        public static bool Contains<T, U>(this NativeList<T> list, U value) where T : unmanaged, IEquatable<U> => IndexOf(list.AsArray(), value) != -1;

        public static bool ArraysEqual<T>(this NativeArray<T> container, NativeArray<T> other) where T : unmanaged, IEquatable<T>
        {
            if (container.Length != other.Length)
                return false;
            for (var i = 0; i < container.Length; i++)
                if (!container[i].Equals(other[i]))
                    return false;
            return true;
        }

        public static bool ArraysEqual<T>(this NativeList<T> container, ref NativeList<T> other) where T : unmanaged, IEquatable<T> =>
            ArraysEqual(container.AsArray(), other.AsArray());

        public static bool ArraysEqual<T>(this NativeList<T> container, NativeArray<T> other) where T : unmanaged, IEquatable<T> =>
            ArraysEqual(container.AsArray(), other);

        /// <summary>A view of the same memory as elements of type U.</summary>
        public static unsafe NativeArray<U> Reinterpret<T, U>(this NativeArray<T> array) where T : struct where U : struct
        {
            var bytes = (long)array.Length * System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
            // When the byte count is not a whole multiple of the size of U, this stub silently
            // drops the leftover bytes. For example, three 4-byte elements viewed as an 8-byte
            // type give a length of 1. The collections package throws in that case instead.
            return new NativeArray<U>(array.GetPointer(), IntPtr.Zero, 0, (int)(bytes / System.Runtime.CompilerServices.Unsafe.SizeOf<U>()), Allocator.None);
        }
    }
}
