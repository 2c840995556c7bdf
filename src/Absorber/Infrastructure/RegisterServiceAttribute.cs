using System;
namespace Absorber.Infrastructure
{
    /// <summary>
    /// Marks a class as a service that should be automatically registered
    /// into a specific IServiceProvider branch.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class RegisterServiceAttribute : Attribute
    {
        /// <summary>
        /// The target service provider name (e.g. "RemoteManagers", "Pilots").
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Name defaults to null when no provider name is given.
        /// </summary>
        public RegisterServiceAttribute(string name = null)
        {
	        Name = name;
            
        }
    }
}
