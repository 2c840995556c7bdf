/*
 * Wraps an int priority that orders by its Value, so 1 sorts before 5.
 */
using System;

namespace _Absorber.Core.Utility.PriorityHelper
{
    public readonly record struct GroupPriority(int Value) : IPriority<int>, IComparable<GroupPriority>
    {
        public int Value { get; init; } = Value;

        public int CompareTo(GroupPriority other)
        {
            return Value.CompareTo(other.Value);
        }
    }
}
