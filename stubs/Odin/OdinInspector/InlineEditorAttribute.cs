// Stand-in for Odin Inspector's Sirenix.OdinInspector.InlineEditorAttribute: inspector hint; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class InlineEditorAttribute : Attribute
    {
    }
}
