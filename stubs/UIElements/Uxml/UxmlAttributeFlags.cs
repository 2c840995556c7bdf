// Stand-in for Unity's UnityEngine.UIElements.UxmlAttributeFlags (UI Toolkit): whether a UXML attribute was set.
using System;

namespace UnityEngine.UIElements
{
    [Flags]
    public enum UxmlAttributeFlags : byte
    {
        Ignore = 0,
        OverriddenInUxml = 1,
        DefaultValue = 2
    }
}
