// Stand-in for Odin Inspector's Sirenix.OdinInspector.ShowInInspectorAttribute: inspector hint; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ShowInInspectorAttribute : Attribute
    {
    }
}
