// Stand-in for Unity.Collections.NativeList<T> (com.unity.collections): a growable list with reference semantics, explicit Dispose.
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Collections
{
    public struct NativeList<T> : IDisposable, IEnumerable<T> where T : unmanaged
    {
        /// <summary>Shared by every copy of the list, as Unity's UnsafeList pointer is.</summary>
        internal sealed class ListData
        {
            public T[] Items;
            public int Length;
            public Allocator Allocator;
        }

        internal ListData m_Data;

        public NativeList(Allocator allocator) : this(1, allocator)
        {
        }

        public NativeList(int initialCapacity, Allocator allocator)
        {
            m_Data = new ListData { Items = NativeBuffer.Allocate<T>(Math.Max(initialCapacity, 1)), Allocator = allocator };
        }

        public bool IsCreated => m_Data != null;

        public bool IsEmpty => Data.Length == 0;

        private ListData Data => m_Data ?? throw new ObjectDisposedException("The NativeList has been deallocated.");

        public int Length
        {
            get => Data.Length;
            set => Resize(value, NativeArrayOptions.ClearMemory);
        }

        public int Capacity
        {
            get => Data.Items.Length;
            set => SetCapacity(value);
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return m_Data.Items[index];
            }
            set
            {
                CheckIndex(index);
                m_Data.Items[index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if ((uint)index >= (uint)Data.Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range in NativeList of '{m_Data.Length}' Length.");
        }

        public ref T ElementAt(int index)
        {
            CheckIndex(index);
            return ref m_Data.Items[index];
        }

        private void EnsureCapacity(int capacity)
        {
            if (capacity > Data.Items.Length)
                SetCapacity(Math.Max(capacity, Data.Items.Length * 2));
        }

        public void SetCapacity(int capacity)
        {
            var data = Data;
            if (capacity < data.Length)
                throw new ArgumentOutOfRangeException(nameof(capacity));
            var items = NativeBuffer.Allocate<T>(Math.Max(capacity, 1));
            Array.Copy(data.Items, items, data.Length);
            data.Items = items;
        }

        public void Add(in T value)
        {
            EnsureCapacity(Data.Length + 1);
            m_Data.Items[m_Data.Length++] = value;
        }

        public void AddNoResize(T value)
        {
            if (Data.Length >= m_Data.Items.Length)
                throw new InvalidOperationException("NativeList capacity exceeded in AddNoResize.");
            m_Data.Items[m_Data.Length++] = value;
        }

        public void AddRange(NativeArray<T> array)
        {
            EnsureCapacity(Data.Length + array.Length);
            array.AsSpan().CopyTo(m_Data.Items.AsSpan(m_Data.Length));
            m_Data.Length += array.Length;
        }

        public void AddReplicate(in T value, int count)
        {
            EnsureCapacity(Data.Length + count);
            for (var i = 0; i < count; i++)
                m_Data.Items[m_Data.Length++] = value;
        }

        public void InsertRange(int index, int count)
        {
            var data = Data;
            if (index < 0 || index > data.Length)
                throw new ArgumentOutOfRangeException(nameof(index));
            EnsureCapacity(data.Length + count);
            Array.Copy(data.Items, index, data.Items, index + count, data.Length - index);
            Array.Clear(data.Items, index, count);
            data.Length += count;
        }

        public void RemoveAt(int index)
        {
            CheckIndex(index);
            Array.Copy(m_Data.Items, index + 1, m_Data.Items, index, m_Data.Length - index - 1);
            m_Data.Length--;
            m_Data.Items[m_Data.Length] = default;
        }

        public void RemoveAtSwapBack(int index)
        {
            CheckIndex(index);
            var last = m_Data.Length - 1;
            m_Data.Items[index] = m_Data.Items[last];
            m_Data.Items[last] = default;
            m_Data.Length = last;
        }

        public void RemoveRange(int index, int count)
        {
            var data = Data;
            if (index < 0 || count < 0 || index + count > data.Length)
                throw new ArgumentOutOfRangeException(nameof(index));
            Array.Copy(data.Items, index + count, data.Items, index, data.Length - index - count);
            data.Length -= count;
            Array.Clear(data.Items, data.Length, count);
        }

        public void Clear()
        {
            Array.Clear(Data.Items, 0, m_Data.Length);
            m_Data.Length = 0;
        }

        public void Resize(int length, NativeArrayOptions options)
        {
            var data = Data;
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length));
            EnsureCapacity(length);
            if (length < data.Length)
                Array.Clear(data.Items, length, data.Length - length);
            data.Length = length;
        }

        public void ResizeUninitialized(int length) => Resize(length, NativeArrayOptions.UninitializedMemory);

        /// <summary>An array view on the list's current buffer (invalid once the list grows, as in Unity).</summary>
        public NativeArray<T> AsArray() => new NativeArray<T>(Data.Items, 0, m_Data.Length, m_Data.Allocator);

        public NativeArray<T> AsDeferredJobArray() => AsArray();

        public NativeArray<T> ToArray(Allocator allocator)
        {
            var result = new NativeArray<T>(Data.Length, allocator);
            Array.Copy(m_Data.Items, result.m_Buffer, m_Data.Length);
            return result;
        }

        public T[] ToArray() => Data.Items.AsSpan(0, m_Data.Length).ToArray();

        public void CopyFrom(NativeArray<T> other)
        {
            Resize(other.Length, NativeArrayOptions.UninitializedMemory);
            other.AsSpan().CopyTo(m_Data.Items);
        }

        public void CopyFrom(in NativeList<T> other)
        {
            CopyFrom(other.AsArray());
        }

        public void Dispose()
        {
            if (m_Data != null)
            {
                m_Data.Items = Array.Empty<T>();
                m_Data.Length = 0;
            }
            m_Data = null;
        }

        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }

        public static implicit operator NativeArray<T>(NativeList<T> list) => list.AsArray();

        public NativeArray<T>.Enumerator GetEnumerator()
        {
            var array = AsArray();
            return new NativeArray<T>.Enumerator(ref array);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
