/*
 * Declares a parameterless marker attribute that can be applied at most once per assembly.
 */
using System;

namespace Absorber.Infrastructure
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class ServiceProviderHostAttribute : Attribute
    {
        public ServiceProviderHostAttribute()
        {
            
        }
    }
}
