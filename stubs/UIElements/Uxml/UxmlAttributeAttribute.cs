// Stand-in for Unity's UnityEngine.UIElements.UxmlAttributeAttribute (UI Toolkit): marks an element property that UXML can set.
using System;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class UxmlAttributeAttribute : Attribute
    {
        public UxmlAttributeAttribute() : this(null, null) { }

        public UxmlAttributeAttribute(string name) : this(name, null) { }

        public UxmlAttributeAttribute(string name, params string[] obsoleteNames)
        {
            this.name = name;
            this.obsoleteNames = obsoleteNames;
        }

        public string name { get; set; }

        public string[] obsoleteNames { get; set; }
    }
}
