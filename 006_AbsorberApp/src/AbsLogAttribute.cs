using System;

/// <summary>
/// By default, one per class, and it is inherited by derived classes.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
class AbsLogAttribute : Attribute
{
    public AbsLogAttribute(AbsLogScope scope)
    {
    }

    public AbsLogAttribute(string categoryName = "")
    {
    }
}
