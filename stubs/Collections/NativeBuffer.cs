// Stand-in helper for Unity's native container memory (Unity.Collections): buffers that never move, so pointers to them stay valid.
using System;
using System.Runtime.CompilerServices;

namespace Unity.Collections
{
    internal static class NativeBuffer
    {
        /// <summary>Allocates an array that the GC never moves (when T holds no references), like Unity's native memory.</summary>
        public static T[] Allocate<T>(int length)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            return GC.AllocateArray<T>(length, pinned: !RuntimeHelpers.IsReferenceOrContainsReferences<T>());
        }

        public static unsafe void* AddressOf<T>(T[] array, int offset)
        {
            if (array == null)
                throw new ObjectDisposedException("The native container has been deallocated.");
            if (RuntimeHelpers.IsReferenceOrContainsReferences<T>())
                throw new InvalidOperationException($"{typeof(T)} holds managed references and has no native address.");
            if (array.Length == 0)
                return null;
            return Unsafe.AsPointer(ref array[offset]);
        }
    }
}
