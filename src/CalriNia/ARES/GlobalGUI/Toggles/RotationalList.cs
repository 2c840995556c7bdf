using System;
using System.Collections;
using System.Collections.Generic;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    /// <summary>
    /// A list with a cursor that wraps in both directions. Index is public and not range-checked,
    /// so CurrentValue throws when Index is outside 0..Count-1.
    /// </summary>
    [Serializable]
    public class RotationalList<T> : List<T>
    {
        public int Index;

        public T CurrentValue => this[Index];

        /// <summary>
        /// Mutates and returns the same instance. Needs at least one element, because the modulo by
        /// a Count of 0 throws DivideByZeroException.
        /// </summary>
        public static RotationalList<T> operator ++(RotationalList<T> list)
        {
            list.Index = (list.Index + 1) % list.Count;
            return list;
        }

        public static RotationalList<T> operator --(RotationalList<T> list)
        {
            // Wraps by adding Count once, e.g. Index 0 with Count 3 becomes 2. This assumes Index
            // started in range.
            list.Index--;

            if (list.Index < 0)
            {
                list.Index += list.Count;
            }

            return list;
        }

        /// <summary>
        /// Initializes a new instance of the RotationalList class
        /// </summary>
        /// <param name="index">The default index of this list</param>
        public RotationalList(int index = 0)
        {
            Index = index;
        }

        /// <summary>
        /// Initializes a new instance of RotationalList class that contains elements copied from the
        /// specified collection and has sufficient capacity.
        /// </summary>
        /// <param name="list">The rotational list</param>
        /// <param name="index">The default index of this list</param>
        public RotationalList(IEnumerable<T> list, int index = 0) :
            base(list)
        {
            Index = index;
        }

        /// <summary>
        /// Initializes a new instance of the RotationalList class that is empty and
        /// has the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of this list</param>
        /// <param name="index">The default Index of this list</param>
        public RotationalList(int capacity, int index = 0) :
            base(capacity)
        {
            Index = index;
        }
    }
}
