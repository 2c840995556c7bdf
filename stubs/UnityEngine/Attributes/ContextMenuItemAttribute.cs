// Stand-in for Unity's UnityEngine.ContextMenuItemAttribute (core module): inspector hint, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ContextMenuItemAttribute : PropertyAttribute
    {
        public readonly string name;
        public readonly string function;
        public ContextMenuItemAttribute(string name, string function) { this.name = name; this.function = function; }
    }
}
