// Stand-in for Unity.Collections.NativeArray<T> (Unity engine): a fixed-length buffer with reference semantics, explicit Dispose.
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Collections
{
    public struct NativeArray<T> : IDisposable, IEnumerable<T>, IEquatable<NativeArray<T>> where T : struct
    {
        internal T[] m_Buffer;
        internal int m_Offset;
        internal int m_Length;
        internal Allocator m_AllocatorLabel;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            m_Buffer = NativeBuffer.Allocate<T>(length);
            m_Offset = 0;
            m_Length = length;
            m_AllocatorLabel = allocator;
        }

        public NativeArray(T[] array, Allocator allocator)
        {
            if (array == null)
                throw new ArgumentNullException(nameof(array));
            this = new NativeArray<T>(array.Length, allocator);
            Array.Copy(array, 0, m_Buffer, 0, array.Length);
        }

        public NativeArray(NativeArray<T> array, Allocator allocator)
        {
            this = new NativeArray<T>(array.Length, allocator);
            Array.Copy(array.m_Buffer, array.m_Offset, m_Buffer, 0, array.m_Length);
        }

        internal NativeArray(T[] buffer, int offset, int length, Allocator allocator)
        {
            m_Buffer = buffer;
            m_Offset = offset;
            m_Length = length;
            m_AllocatorLabel = allocator;
        }

        public int Length => m_Length;

        public bool IsCreated => m_Buffer != null;

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return m_Buffer[m_Offset + index];
            }
            set
            {
                CheckIndex(index);
                m_Buffer[m_Offset + index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if (m_Buffer == null)
                throw new ObjectDisposedException("The NativeArray has been deallocated.");
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        internal Span<T> AsSpan() => m_Buffer == null ? Span<T>.Empty : new Span<T>(m_Buffer, m_Offset, m_Length);

        public void Dispose()
        {
            m_Buffer = null;
            m_Length = 0;
        }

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
            return new NativeArray<T>(m_Buffer, m_Offset + start, length, m_AllocatorLabel);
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

        public bool Equals(NativeArray<T> other) => m_Buffer == other.m_Buffer && m_Offset == other.m_Offset && m_Length == other.m_Length;

        public override bool Equals(object obj) => obj is NativeArray<T> other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(m_Buffer, m_Offset, m_Length);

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
