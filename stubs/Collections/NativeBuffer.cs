// Stand-in helper for Unity's native container memory (Unity.Collections): unmanaged memory that never moves, freed on Dispose.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    internal static unsafe class NativeBuffer
    {
        public static void* Allocate(long bytes, bool clear)
        {
            var size = (nuint)Math.Max(bytes, 1);
            return clear ? NativeMemory.AllocZeroed(size) : NativeMemory.Alloc(size);
        }

        public static void Free(void* ptr)
        {
            if (ptr != null)
                NativeMemory.Free(ptr);
        }

        /// <summary>Types holding managed references cannot live in native memory; they are kept in a GC array behind a handle.</summary>
        public static bool IsManaged<T>() => RuntimeHelpers.IsReferenceOrContainsReferences<T>();

        public static IntPtr AllocateManaged<T>(int length) => GCHandle.ToIntPtr(GCHandle.Alloc(new T[length]));

        public static T[] Managed<T>(IntPtr handle) => (T[])GCHandle.FromIntPtr(handle).Target;

        public static void FreeManaged(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                GCHandle.FromIntPtr(handle).Free();
        }
    }
}
