using System;

/// <summary>
/// Marks an assembly as the host for the service provider
/// </summary>
[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
public sealed class ServiceProviderHostAttribute : Attribute {
}
