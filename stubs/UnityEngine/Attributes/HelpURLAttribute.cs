// Stand-in for Unity's UnityEngine.HelpURLAttribute (core module): documentation link, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class HelpURLAttribute : Attribute
    {
        public string URL { get; }
        public HelpURLAttribute(string url) { URL = url; }
    }
}
