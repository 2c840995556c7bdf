using System;
using System.Runtime.CompilerServices;
using Unity.Collections;

namespace DynamicRaycastJobs
{
    /// <summary>
    /// Bulk copies of managed arrays into native buffers of a type with the same memory layout
    /// (Vector3[] into float3, Matrix4x4[] into float4x4, int[] into int).
    /// </summary>
    public static class NativeArrayCopyExtensions
    {
        /// <summary>
        /// Copies the bytes of source into the native array. Both must hold the same number of bytes.
        /// </summary>
        public static void CopyFromFast<T, U>(this NativeArray<T> nativeArray, U[] source) where T : struct where U : struct
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // The same memory seen as elements of U; its length matches only when the byte counts do.
            NativeArray<U> view = nativeArray.Reinterpret<T, U>();
            if (view.Length != source.Length || (long)view.Length * Unsafe.SizeOf<U>() != (long)nativeArray.Length * Unsafe.SizeOf<T>())
            {
                throw new ArgumentException($"CopyFromFast: {source.Length} x {typeof(U).Name} does not fill {nativeArray.Length} x {typeof(T).Name}");
            }

            view.CopyFrom(source);
        }
    }
}
