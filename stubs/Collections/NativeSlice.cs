// Stand-in for Unity.Collections.NativeSlice<T> (Unity engine): a view on a range of a NativeArray.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeSlice<T> : IEnumerable<T> where T : struct
    {
        private NativeArray<T> m_Array;

        public NativeSlice(NativeArray<T> array) : this(array, 0, array.Length)
        {
        }

        public NativeSlice(NativeArray<T> array, int start) : this(array, start, array.Length - start)
        {
        }

        public NativeSlice(NativeArray<T> array, int start, int length)
        {
            m_Array = array.GetSubArray(start, length);
        }

        public NativeSlice(NativeSlice<T> slice, int start, int length)
        {
            m_Array = slice.m_Array.GetSubArray(start, length);
        }

        public static implicit operator NativeSlice<T>(NativeArray<T> array) => new NativeSlice<T>(array);

        public int Length => m_Array.Length;

        public T this[int index]
        {
            get => m_Array[index];
            set => m_Array[index] = value;
        }

        /// <summary>
        /// A shorter source is copied into the front of this slice without error, because
        /// Span.CopyTo throws only when the destination is too short. Unity's NativeSlice requires
        /// equal lengths and throws ArgumentException otherwise.
        /// </summary>
        public void CopyFrom(NativeSlice<T> slice) => slice.m_Array.AsSpan().CopyTo(m_Array.AsSpan());

        public void CopyFrom(T[] array) => m_Array.CopyFrom(array);

        public void CopyTo(NativeArray<T> array) => m_Array.CopyTo(array);

        public void CopyTo(T[] array) => m_Array.CopyTo(array);

        public T[] ToArray() => m_Array.ToArray();

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Array).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
