// Stand-in for Unity's UnityEngine.InputSystem.Utilities.ReadOnlyArray (Input System): a read-only view of an array.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        private readonly TValue[] m_Array;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
        }

        public int Count => m_Array?.Length ?? 0;

        /// <summary>
        /// Past the end of a non-null array this throws IndexOutOfRangeException, while Unity's
        /// ReadOnlyArray throws ArgumentOutOfRangeException.
        /// </summary>
        public TValue this[int index] => m_Array != null ? m_Array[index] : throw new ArgumentOutOfRangeException(nameof(index));

        public TValue[] ToArray() => m_Array == null ? Array.Empty<TValue>() : (TValue[])m_Array.Clone();

        public int IndexOf(Predicate<TValue> predicate) => m_Array == null ? -1 : Array.FindIndex(m_Array, predicate);

        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(m_Array ?? Array.Empty<TValue>())).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array) => new ReadOnlyArray<TValue>(array);
    }
}
