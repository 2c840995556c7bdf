// Stand-in for Unity's UnityEngine.PropertyAttribute (core module): base of inspector property attributes, metadata only.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public abstract class PropertyAttribute : Attribute
    {
        protected PropertyAttribute() { }
        protected PropertyAttribute(bool applyToCollection) { this.applyToCollection = applyToCollection; }
        public int order { get; set; }
        public bool applyToCollection { get; }
    }
}
