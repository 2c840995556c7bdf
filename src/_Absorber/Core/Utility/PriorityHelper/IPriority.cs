namespace _Absorber.Core.Utility.PriorityHelper
{
    /// <summary>
    /// A priority with a comparable value.
    /// </summary>
    public interface IPriority<out T>
    {
        T Value { get; }
    }
}
