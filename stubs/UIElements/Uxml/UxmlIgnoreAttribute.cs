// Stand-in for Unity's UnityEngine.UIElements.UxmlIgnoreAttribute (UI Toolkit): marks a serialized-data field that is not a UXML attribute.
using System;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class UxmlIgnoreAttribute : Attribute
    {
    }
}
