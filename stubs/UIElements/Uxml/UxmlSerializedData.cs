// Stand-in for Unity's UnityEngine.UIElements.UxmlSerializedData (UI Toolkit): the data UXML holds for one element; creates the element and writes the set attributes into it.
using System;

namespace UnityEngine.UIElements
{
    [Serializable]
    public abstract class UxmlSerializedData
    {
        public const UxmlAttributeFlags DefaultFlags = UxmlAttributeFlags.DefaultValue;

        public int uxmlAssetId { get; set; }

        public abstract object CreateInstance();

        public abstract void Deserialize(object obj);

        public static bool ShouldWriteAttributeValue(UxmlAttributeFlags attributeFlags)
        {
            return (attributeFlags & UxmlAttributeFlags.OverriddenInUxml) != 0;
        }
    }
}
