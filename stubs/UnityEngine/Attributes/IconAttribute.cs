// Stand-in for Unity's UnityEngine.IconAttribute (core module): editor icon, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class IconAttribute : Attribute
    {
        public string path { get; }
        public IconAttribute(string path) { this.path = path; }
    }
}
