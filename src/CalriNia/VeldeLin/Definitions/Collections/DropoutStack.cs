using System;
using System.Collections;
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Definitions.Collections
{
    /// <summary>
    /// Simple stack that allows a defined maximum capacity to prevent overflow.
    /// </summary>
    /// <typeparam name="T">The element type to store in the stack.</typeparam>
    [Serializable]
    public class DropoutStack<T> : IEnumerable<T>
    {
        /// <summary>
        /// The maximum number of items kept in the stack.
        /// </summary>
        private int _maxCapacity;

        /// <summary>
        /// The list where the items of the stack are stored in.
        /// </summary>
        protected readonly List<T> _items = new List<T>(200);

        /// <summary>
        /// origin is pushed in enumeration order, so its last item ends on top. If origin holds
        /// more than capacity items, only the last capacity items remain.
        /// </summary>
        public DropoutStack(int capacity, IEnumerable<T> origin = null)
        {
            _maxCapacity = capacity;
            if (origin != null)
            {
                foreach (T item in origin)
                {
                    Push(item);
                }
            }
        }

        /// <summary>
        /// Stores an item, if defined maximum capacity of the stack is reached also remove the first item which was stored
        /// </summary>
        /// <param name="item">The item to store in the stack.</param>
        public void Push(T item)
        {
            _items.Add(item);
            // The oldest item sits at index 0 and is dropped. With capacity 3, pushing 1,2,3,4
            // leaves 2,3,4. A capacity of zero or less keeps the stack empty.
            if (_items.Count > _maxCapacity)
            {
                _items.RemoveAt(0);
            }
        }

        /// <summary>
        /// Returns the last item and also removes it from the stack.
        /// </summary>
        /// <param name="result">The last item stored in the stack or null if empty.</param>
        /// <returns>True if the stack was not empty.</returns>
        public bool Pop(out T result)
        {
            // On an empty stack, result stays default and nothing is removed.
            if (!Peek(out result))
            {
                return false;
            }
            _items.RemoveAt(_items.Count - 1);
            return true;
        }

        /// <summary>
        /// Returns the last item without removing it from the stack.
        /// </summary>
        /// <param name="result">The last item stored in the stack or null if empty.</param>
        /// <returns>True if the stack was not empty.</returns>
        public bool Peek(out T result)
        {
            result = default;
            if (_items.Count == 0)
            {
                return false;
            }

            result = _items[_items.Count - 1];
            return true;
        }


        public void Clear() => _items.Clear();
        /// <summary>
        /// Enumerates from oldest to newest, which is the reverse of pop order.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
