// Stand-in for the RingBuffer package's RingBuffer<T> (fixed-size FIFO ring buffer): Add at the back, Get from the front, optional overwrite when full.
using System;
using System.Collections;
using System.Collections.Generic;

namespace RingBuffer
{
    public class RingBuffer<T> : IEnumerable<T>
    {
        private readonly T[] _items;
        private readonly bool _overflow;
        private int _head;
        private int _count;

        /// <param name="capacity">Number of items the buffer holds.</param>
        /// <param name="overflow">When true, adding to a full buffer drops the oldest item; else it throws.</param>
        public RingBuffer(int capacity, bool overflow)
        {
            if (capacity <= 0) throw new ArgumentOutOfRangeException(nameof(capacity));
            _items = new T[capacity];
            _overflow = overflow;
        }

        public RingBuffer(int capacity) : this(capacity, false)
        {
        }

        public int Count => _count;
        public int Capacity => _items.Length;
        public bool AllowOverflow => _overflow;

        public void Add(T item)
        {
            if (_count == _items.Length)
            {
                if (!_overflow) throw new InvalidOperationException("The ring buffer is full.");
                _items[_head] = item;
                _head = (_head + 1) % _items.Length;
                return;
            }
            _items[(_head + _count) % _items.Length] = item;
            _count++;
        }

        /// <summary>Removes and returns the oldest item.</summary>
        public T Get()
        {
            if (_count == 0) throw new InvalidOperationException("The ring buffer is empty.");
            var item = _items[_head];
            _items[_head] = default;
            _head = (_head + 1) % _items.Length;
            _count--;
            return item;
        }

        public void Clear()
        {
            Array.Clear(_items, 0, _items.Length);
            _head = 0;
            _count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < _count; i++) yield return _items[(_head + i) % _items.Length];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
