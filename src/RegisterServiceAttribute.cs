using System;
using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// One per class, and subclasses don't inherit it. Name is null when omitted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class RegisterServiceAttribute : Attribute
    {
        public string Name { get; }

        /// <summary>
        /// How long a resolved instance lives in the container.
        /// </summary>
        public ServiceLifetime Lifetime { get; set; } = ServiceLifetime.Transient;

        /// <summary>
        /// The type the class is registered under; null registers it as itself.
        /// </summary>
        public Type ParentServiceType { get; set; }

        public RegisterServiceAttribute(string name = null)
        {
            Name = name;
        }
    }
