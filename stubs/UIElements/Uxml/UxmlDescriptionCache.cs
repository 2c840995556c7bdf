// Stand-in for Unity's UnityEngine.UIElements.UxmlDescriptionCache (UI Toolkit): the UXML attribute names of each serialized-data type.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public static class UxmlDescriptionCache
    {
        private static readonly Dictionary<Type, UxmlAttributeNames[]> s_Names = new Dictionary<Type, UxmlAttributeNames[]>();

        public static void RegisterType(Type type, params UxmlAttributeNames[] attributeNames)
        {
            s_Names[type] = attributeNames ?? Array.Empty<UxmlAttributeNames>();
        }

        public static bool TryGetAttributeNames(Type type, out UxmlAttributeNames[] attributeNames)
        {
            return s_Names.TryGetValue(type, out attributeNames);
        }
    }
}
