// Stand-in for TriLib's TriLibCore.General.NativeList<T>: a growable list over a NativeArray, shared by the copies a job struct makes.
using System;
using Unity.Collections;

namespace TriLibCore.General
{
    public struct NativeList<T> : IDisposable where T : struct
    {
        private sealed class Storage
        {
            public NativeArray<T> Array;
            public int Count;
            public Allocator Allocator;
        }

        private readonly Storage _storage;

        public NativeList(int capacity, Allocator allocator)
        {
            _storage = new Storage { Array = new NativeArray<T>(capacity, allocator), Allocator = allocator };
        }

        /// <summary>The backing array; its length is the capacity, the first Count elements are the list.</summary>
        public NativeArray<T> NativeArray => _storage.Array;

        public int Count => _storage.Count;

        public T this[int index]
        {
            get
            {
                if ((uint)index >= (uint)_storage.Count)
                    throw new ArgumentOutOfRangeException(nameof(index));
                return _storage.Array[index];
            }
            set
            {
                if ((uint)index >= (uint)_storage.Count)
                    throw new ArgumentOutOfRangeException(nameof(index));
                _storage.Array[index] = value;
            }
        }

        public void Add(T item)
        {
            if (_storage.Count == _storage.Array.Length)
            {
                var grown = new NativeArray<T>(Math.Max(4, _storage.Count * 2), _storage.Allocator);
                NativeArray<T>.Copy(_storage.Array, grown.GetSubArray(0, _storage.Count));
                if (_storage.Array.IsCreated)
                    _storage.Array.Dispose();
                _storage.Array = grown;
            }
            _storage.Array[_storage.Count++] = item;
        }

        public void Dispose()
        {
            if (_storage.Array.IsCreated)
                _storage.Array.Dispose();
            _storage.Count = 0;
        }
    }
}
