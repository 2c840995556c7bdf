// Stand-in for Unity's UnityEngine.UIElements.UxmlElementAttribute (UI Toolkit): marks an element type that UXML can create.
using System;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class UxmlElementAttribute : Attribute
    {
        public UxmlElementAttribute() : this(null) { }

        public UxmlElementAttribute(string name)
        {
            this.name = name;
        }

        public readonly string name;

        public string libraryPath { get; set; }

        public bool visibility { get; set; } = true;
    }
}
