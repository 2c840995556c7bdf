// Stand-in for Odin Inspector's Sirenix.OdinInspector.ReadOnlyAttribute: inspector hint (shown greyed out); no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class ReadOnlyAttribute : Attribute
    {
    }
}
