// Stand-in for Unity.Collections.NativeList<T> (com.unity.collections): a growable list in native memory with reference semantics, explicit Dispose.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Unity.Jobs;

namespace Unity.Collections
{
    public unsafe struct NativeList<T> : IDisposable, IEnumerable<T> where T : unmanaged
    {
        /// <summary>Shared by every copy of the list, as Unity's UnsafeList pointer is.</summary>
        internal struct ListData
        {
            public T* Ptr;
            public int Length;
            public int Capacity;
            public Allocator Allocator;
            public bool Disposed;
        }

        internal ListData* m_Data;

        public NativeList(Allocator allocator) : this(1, allocator)
        {
        }

        public NativeList(int initialCapacity, Allocator allocator)
        {
            m_Data = (ListData*)NativeBuffer.Allocate(sizeof(ListData), true);
            m_Data->Capacity = Math.Max(initialCapacity, 1);
            m_Data->Ptr = (T*)NativeBuffer.Allocate((long)m_Data->Capacity * sizeof(T), true);
            m_Data->Allocator = allocator;
        }

        public bool IsCreated => m_Data != null && !m_Data->Disposed;

        public bool IsEmpty => Data->Length == 0;

        private ListData* Data => m_Data != null && !m_Data->Disposed ? m_Data : throw new ObjectDisposedException("The NativeList has been deallocated.");

        private Span<T> Items => new Span<T>(Data->Ptr, m_Data->Capacity);

        public int Length
        {
            get => Data->Length;
            set => Resize(value, NativeArrayOptions.ClearMemory);
        }

        public int Capacity
        {
            get => Data->Capacity;
            set => SetCapacity(value);
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return m_Data->Ptr[index];
            }
            set
            {
                CheckIndex(index);
                m_Data->Ptr[index] = value;
            }
        }

        private void CheckIndex(int index)
        {
            if ((uint)index >= (uint)Data->Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range in NativeList of '{m_Data->Length}' Length.");
        }

        public ref T ElementAt(int index)
        {
            CheckIndex(index);
            return ref m_Data->Ptr[index];
        }

        private void EnsureCapacity(int capacity)
        {
            if (capacity > Data->Capacity)
                SetCapacity(Math.Max(capacity, m_Data->Capacity * 2));
        }

        public void SetCapacity(int capacity)
        {
            var data = Data;
            if (capacity < data->Length)
                throw new ArgumentOutOfRangeException(nameof(capacity));
            capacity = Math.Max(capacity, 1);
            var items = (T*)NativeBuffer.Allocate((long)capacity * sizeof(T), true);
            new Span<T>(data->Ptr, data->Length).CopyTo(new Span<T>(items, capacity));
            NativeBuffer.Free(data->Ptr);
            data->Ptr = items;
            data->Capacity = capacity;
        }

        public void Add(in T value)
        {
            EnsureCapacity(Data->Length + 1);
            m_Data->Ptr[m_Data->Length++] = value;
        }

        public void AddNoResize(T value)
        {
            if (Data->Length >= m_Data->Capacity)
                throw new InvalidOperationException("NativeList capacity exceeded in AddNoResize.");
            m_Data->Ptr[m_Data->Length++] = value;
        }

        public void AddRange(NativeArray<T> array)
        {
            EnsureCapacity(Data->Length + array.Length);
            array.AsSpan().CopyTo(Items.Slice(m_Data->Length));
            m_Data->Length += array.Length;
        }

        public void AddRangeNoResize(NativeList<T> list)
        {
            if (Data->Length + list.Length > m_Data->Capacity)
                throw new InvalidOperationException("NativeList capacity exceeded in AddRangeNoResize.");
            AddRange(list.AsArray());
        }

        public void AddRange(NativeList<T> list) => AddRange(list.AsArray());

        public void AddReplicate(in T value, int count)
        {
            EnsureCapacity(Data->Length + count);
            for (var i = 0; i < count; i++)
                m_Data->Ptr[m_Data->Length++] = value;
        }

        public void InsertRange(int index, int count)
        {
            var data = Data;
            if (index < 0 || index > data->Length)
                throw new ArgumentOutOfRangeException(nameof(index));
            EnsureCapacity(data->Length + count);
            var items = Items;
            items.Slice(index, data->Length - index).CopyTo(items.Slice(index + count));
            items.Slice(index, count).Clear();
            data->Length += count;
        }

        public void RemoveAt(int index)
        {
            CheckIndex(index);
            var items = Items;
            items.Slice(index + 1, m_Data->Length - index - 1).CopyTo(items.Slice(index));
            m_Data->Length--;
            items[m_Data->Length] = default;
        }

        public void RemoveAtSwapBack(int index)
        {
            CheckIndex(index);
            var last = m_Data->Length - 1;
            m_Data->Ptr[index] = m_Data->Ptr[last];
            m_Data->Ptr[last] = default;
            m_Data->Length = last;
        }

        public void RemoveRange(int index, int count)
        {
            var data = Data;
            if (index < 0 || count < 0 || index + count > data->Length)
                throw new ArgumentOutOfRangeException(nameof(index));
            var items = Items;
            items.Slice(index + count, data->Length - index - count).CopyTo(items.Slice(index));
            data->Length -= count;
            items.Slice(data->Length, count).Clear();
        }

        public void Clear()
        {
            Items.Slice(0, m_Data->Length).Clear();
            m_Data->Length = 0;
        }

        public void Resize(int length, NativeArrayOptions options)
        {
            var data = Data;
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length));
            EnsureCapacity(length);
            if (length < data->Length)
                Items.Slice(length, data->Length - length).Clear();
            data->Length = length;
        }

        public void ResizeUninitialized(int length) => Resize(length, NativeArrayOptions.UninitializedMemory);

        /// <summary>An array view on the list's current buffer (invalid once the list grows, as in Unity).</summary>
        public NativeArray<T> AsArray() => new NativeArray<T>(Data->Ptr, IntPtr.Zero, 0, m_Data->Length, Allocator.None);

        /// <summary>
        /// In Unity this returns an array whose length is read from the list only when a job using
        /// it runs. Here it is a plain view fixed at the current length, so items added after
        /// scheduling are not seen.
        /// </summary>
        public NativeArray<T> AsDeferredJobArray() => AsArray();

        public NativeArray<T> ToArray(Allocator allocator) => new NativeArray<T>(AsArray(), allocator);

        public T[] ToArray() => AsArray().ToArray();

        public void CopyFrom(NativeArray<T> other)
        {
            Resize(other.Length, NativeArrayOptions.UninitializedMemory);
            other.AsSpan().CopyTo(Items);
        }

        public void CopyFrom(in NativeList<T> other)
        {
            CopyFrom(other.AsArray());
        }

        public void Dispose()
        {
            // The small header stays allocated, so copies of this list see that it was disposed.
            if (m_Data != null && !m_Data->Disposed)
            {
                NativeBuffer.Free(m_Data->Ptr);
                m_Data->Ptr = null;
                m_Data->Length = 0;
                m_Data->Capacity = 0;
                m_Data->Disposed = true;
            }
            m_Data = null;
        }

        /// <summary>
        /// Unity schedules the disposal as a job after inputDeps and returns its handle. This stub
        /// completes inputDeps and disposes immediately, returning a default handle.
        /// </summary>
        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }

        public NativeArray<T>.Enumerator GetEnumerator()
        {
            var array = AsArray();
            return new NativeArray<T>.Enumerator(ref array);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
