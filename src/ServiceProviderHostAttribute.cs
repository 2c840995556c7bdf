using System;

/// <summary>
/// Marks an assembly as the host of a service provider.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
public sealed class ServiceProviderHostAttribute : Attribute
{
    /// <summary>
    /// Takes no arguments. AllowMultiple is false, so an assembly carries this marker once.
    /// </summary>
    public ServiceProviderHostAttribute()
    {
    }
}
