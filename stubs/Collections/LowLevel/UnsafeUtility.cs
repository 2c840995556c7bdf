// Stand-in for Unity.Collections.LowLevel.Unsafe.UnsafeUtility (Unity engine): raw memory helpers.
using System.Runtime.CompilerServices;

namespace Unity.Collections.LowLevel.Unsafe
{
    using SysUnsafe = global::System.Runtime.CompilerServices.Unsafe;

    public static unsafe class UnsafeUtility
    {
        public static int SizeOf<T>() where T : struct => SysUnsafe.SizeOf<T>();

        public static bool IsUnmanaged<T>() => !RuntimeHelpers.IsReferenceOrContainsReferences<T>();

        public static void* AddressOf<T>(ref T output) where T : struct => SysUnsafe.AsPointer(ref output);

        public static ref T AsRef<T>(void* ptr) where T : struct => ref SysUnsafe.AsRef<T>(ptr);

        /// <summary>
        /// Sizes above uint.MaxValue throw OverflowException here; Unity's version takes the full
        /// long size.
        /// </summary>
        public static void MemCpy(void* destination, void* source, long size) =>
            SysUnsafe.CopyBlockUnaligned(destination, source, checked((uint)size));

        public static void MemClear(void* destination, long size) =>
            SysUnsafe.InitBlockUnaligned(destination, 0, checked((uint)size));

        public static T ReadArrayElement<T>(void* source, int index) => SysUnsafe.Read<T>((byte*)source + index * SysUnsafe.SizeOf<T>());

        public static void WriteArrayElement<T>(void* destination, int index, T value) =>
            SysUnsafe.Write((byte*)destination + index * SysUnsafe.SizeOf<T>(), value);
    }
}
