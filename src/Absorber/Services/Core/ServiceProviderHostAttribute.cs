/*
 * Assembly-level marker attribute with no data; at most one may be applied per assembly.
 */
using System;

namespace Absorber.Services.Core
{

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class ServiceProviderHostAttribute : Attribute
    {
        public ServiceProviderHostAttribute()
        {
        }
    }
}
