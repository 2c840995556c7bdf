using System;

/// <summary>
/// By default, one per class, and it is inherited by derived classes.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
class AbsLogAttribute : Attribute
{
    public AbsLogAttribute(string categoryName = "", string documentationUrl = null)
    {
    }

    /// <summary>
    /// The scope of the logs the generator writes around the class's methods.
    /// </summary>
    public AbsLogAttribute(AbsLogScope scope)
    {
    }

    /// <summary>
    /// False turns the generated logging of the class off.
    /// </summary>
    public AbsLogAttribute(bool enabled)
    {
    }

    /// <summary>
    /// True leaves out the logs that would be written on entering and leaving each method.
    /// </summary>
    public bool ExcludeDefaultMethodLogs { get; set; }
}
