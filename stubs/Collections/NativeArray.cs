// Stand-in for Unity.Collections.NativeArray<T> (Unity engine): a fixed-length buffer in native memory with reference semantics, explicit Dispose.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Jobs;

namespace Unity.Collections
{
    public unsafe struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        // Unmanaged element types live at m_Buffer; element types holding references live in a GC array behind m_Managed.
        internal void* m_Buffer;
        internal IntPtr m_Managed;
        internal int m_Offset;
        internal int m_Length;
        internal Allocator m_AllocatorLabel;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            if (allocator <= Allocator.None)
                throw new ArgumentException("Allocator must be Temp, TempJob, Persistent or a custom allocator", nameof(allocator));
            m_Buffer = null;
            m_Managed = IntPtr.Zero;
            // Unity's NativeArray refuses element types that hold managed references and throws,
            // but this stub accepts them and keeps them in a garbage-collected array behind
            // m_Managed instead of native memory.
            if (NativeBuffer.IsManaged<T>())
                m_Managed = NativeBuffer.AllocateManaged<T>(length);
            else
                m_Buffer = NativeBuffer.Allocate((long)length * Unsafe.SizeOf<T>(), options == NativeArrayOptions.ClearMemory);
            m_Offset = 0;
            m_Length = length;
            m_AllocatorLabel = allocator;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array));
            this = new NativeArray<T>(array.Length, allocator, NativeArrayOptions.UninitializedMemory);
            array.AsSpan().CopyTo(AsSpan());
        }

        public NativeArray(NativeArray<T> array, Allocator allocator)
        {
            this = new NativeArray<T>(array.Length, allocator, NativeArrayOptions.UninitializedMemory);
            array.AsSpan().CopyTo(AsSpan());
        }

        /// <summary>A view on memory owned elsewhere (a list or a larger array); Allocator.None views do not free it.</summary>
        internal NativeArray(void* buffer, IntPtr managed, int offset, int length, Allocator allocator)
        {
            m_Buffer = buffer;
            m_Managed = managed;
            m_Offset = offset;
            m_Length = length;
            m_AllocatorLabel = allocator;
        }

        public int Length => m_Length;

        public bool IsCreated => m_Buffer != null || m_Managed != IntPtr.Zero;

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return AsSpan()[index];
            }
            set
            {
                CheckIndex(index);
                AsSpan()[index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if (!IsCreated)
                throw new ObjectDisposedException("The NativeArray has been deallocated.");
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        internal Span<T> AsSpan()
        {
            if (m_Managed != IntPtr.Zero)
                return new Span<T>(NativeBuffer.Managed<T>(m_Managed), m_Offset, m_Length);
            if (m_Buffer == null)
                return m_Length == 0 ? Span<T>.Empty : throw new ObjectDisposedException("The NativeArray has been deallocated.");
            return new Span<T>((byte*)m_Buffer + (long)m_Offset * Unsafe.SizeOf<T>(), m_Length);
        }

        internal void* GetPointer()
        {
            if (m_Managed != IntPtr.Zero)
                throw new InvalidOperationException($"{typeof(T)} holds managed references and has no native address.");
            if (m_Buffer == null)
                throw new ObjectDisposedException("The NativeArray has been deallocated.");
            return (byte*)m_Buffer + (long)m_Offset * Unsafe.SizeOf<T>();
        }

        public void Dispose()
        {
            if (m_AllocatorLabel > Allocator.None && m_Offset == 0)
            {
                NativeBuffer.Free(m_Buffer);
                NativeBuffer.FreeManaged(m_Managed);
            }
            m_Buffer = null;
            m_Managed = IntPtr.Zero;
            m_Length = 0;
        }

        /// <summary>
        /// Unity schedules the disposal as a job that waits on inputDeps and returns that job's
        /// handle. This stub instead completes inputDeps at once, frees the memory synchronously
        /// and returns a default handle.
        /// </summary>
        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }

        public void CopyFrom(T[] array)
        {
            if (array.Length != m_Length)
                throw new ArgumentException("source and destination length must be the same");
            array.AsSpan().CopyTo(AsSpan());
        }

        public void CopyFrom(NativeArray<T> array)
        {
            if (array.Length != m_Length)
                throw new ArgumentException("source and destination length must be the same");
            array.AsSpan().CopyTo(AsSpan());
        }

        public void CopyTo(T[] array)
        {
            if (array.Length != m_Length)
                throw new ArgumentException("source and destination length must be the same");
            AsSpan().CopyTo(array);
        }

        public void CopyTo(NativeArray<T> array) => array.CopyFrom(this);

        public T[] ToArray() => AsSpan().ToArray();

        public NativeArray<T> GetSubArray(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > m_Length)
                throw new ArgumentOutOfRangeException(nameof(start));
            return new NativeArray<T>(m_Buffer, m_Managed, m_Offset + start, length, Allocator.None);
        }

        public static void Copy(NativeArray<T> src, NativeArray<T> dst) => dst.CopyFrom(src);

        public static void Copy(T[] src, NativeArray<T> dst) => dst.CopyFrom(src);

        public static void Copy(NativeArray<T> src, T[] dst) => src.CopyTo(dst);

        public static void Copy(NativeArray<T> src, int srcIndex, NativeArray<T> dst, int dstIndex, int length) =>
            src.AsSpan().Slice(srcIndex, length).CopyTo(dst.AsSpan().Slice(dstIndex, length));

        public static void Copy(T[] src, int srcIndex, NativeArray<T> dst, int dstIndex, int length) =>
            src.AsSpan(srcIndex, length).CopyTo(dst.AsSpan().Slice(dstIndex, length));

        public static void Copy(NativeArray<T> src, int srcIndex, T[] dst, int dstIndex, int length) =>
            src.AsSpan().Slice(srcIndex, length).CopyTo(dst.AsSpan(dstIndex, length));

        public Enumerator GetEnumerator() => new Enumerator(ref this);

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(NativeArray<T> other) => m_Buffer == other.m_Buffer && m_Managed == other.m_Managed && m_Offset == other.m_Offset && m_Length == other.m_Length;

        public override bool Equals(object obj) => obj is NativeArray<T> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine((IntPtr)m_Buffer, m_Managed, m_Offset, m_Length);

        public static bool operator ==(NativeArray<T> left, NativeArray<T> right) => left.Equals(right);

        public static bool operator !=(NativeArray<T> left, NativeArray<T> right) => !left.Equals(right);

        public struct Enumerator : IEnumerator<T>
        {
            private NativeArray<T> m_Array;
            private int m_Index;

            public Enumerator(ref NativeArray<T> array)
            {
                m_Array = array;
                m_Index = -1;
            }

            public bool MoveNext() => ++m_Index < m_Array.m_Length;

            public void Reset() => m_Index = -1;

            public T Current => m_Array[m_Index];

            object IEnumerator.Current => Current;

            public void Dispose()
            {
            }
        }
    }
}
