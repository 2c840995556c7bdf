// Stand-in for Zenject's Zenject.InjectAttribute: marks a field, property, method or constructor the container fills.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class InjectAttribute : InjectAttributeBase
    {
    }
}
