using System;

/// <summary>
/// Registers a class as a service.
/// </summary>
/// <remarks>
/// <para>Provide optional service names to define different service instances implementing the same interface.</para>
/// </remarks>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class RegisterServiceAttribute : Attribute
{
    /// <summary>
    /// Null when no name is given. AllowMultiple is false, so a class carries at most one name, and
    /// subclasses do not inherit the marker.
    /// </summary>
    public string Name { get; }

    public RegisterServiceAttribute(string name = null) { Name = name; }
}
