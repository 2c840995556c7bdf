/*
 * Wraps an int priority value; equality compares Value, and no ordering is defined.
 */
namespace _Absorber.Core.Utility.PriorityHelper
{
    public readonly record struct ToolBoxItemPriority(int Value) : IPriority<int>
    {
        public int Value { get; init; } = Value;
    }

}
