// Stand-in helper for Unity's native container memory (Unity.Collections): unmanaged memory that never moves, freed on Dispose.
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    internal static unsafe class NativeBuffer
    {
        /// <summary>Live allocations: a second Dispose through a copy of a container frees nothing twice.</summary>
        private static readonly ConcurrentDictionary<IntPtr, byte> Live = new ConcurrentDictionary<IntPtr, byte>();

        public static void* Allocate(long bytes, bool clear)
        {
            var size = (nuint)Math.Max(bytes, 1);
            var ptr = clear ? NativeMemory.AllocZeroed(size) : NativeMemory.Alloc(size);
            Live[(IntPtr)ptr] = 0;
            return ptr;
        }

        public static void Free(void* ptr)
        {
            if (ptr != null && Live.TryRemove((IntPtr)ptr, out _))
                NativeMemory.Free(ptr);
        }

        /// <summary>Types holding managed references cannot live in native memory; they are kept in a GC array behind a handle.</summary>
        public static bool IsManaged<T>() => RuntimeHelpers.IsReferenceOrContainsReferences<T>();

        public static IntPtr AllocateManaged<T>(int length)
        {
            var handle = GCHandle.ToIntPtr(GCHandle.Alloc(new T[length]));
            Live[handle] = 0;
            return handle;
        }

        public static T[] Managed<T>(IntPtr handle) => (T[])GCHandle.FromIntPtr(handle).Target;

        public static void FreeManaged(IntPtr handle)
        {
            if (handle != IntPtr.Zero && Live.TryRemove(handle, out _))
                GCHandle.FromIntPtr(handle).Free();
        }
    }
}
