using System;

/// <summary>
/// Marks a service to be auto-discovered and registered in the dependency injection container.
/// Classes with this attribute will be automatically registered as either a keyed or non-keyed service
/// depending on whether a name is provided.
/// </summary>
/// <param name="name">
/// Optional name for the service. If provided, the service will be registered with this key.
/// If null or empty, the service will be registered as a default service.
/// </param>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class RegisterServiceAttribute : Attribute {
	/// <summary>
	/// This can be null when the attribute has no argument.
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// Marks a service to be auto-discovered and registered in the dependency injection container.
	/// Classes with this attribute will be automatically registered as either a keyed or non-keyed service
	/// depending on whether a name is provided.
	/// </summary>
	/// <param name="name">
	/// Optional name for the service. If provided, the service will be registered with this key.
	/// If null or empty, the service will be registered as a default service.
	/// </param>
	public RegisterServiceAttribute(string name = null) {
		// The name is kept exactly as passed. Null is not turned into an empty string, so code
		// reading the name must treat both as the default case.
		Name = name;
	}
}
