using CalriNia.VeldeLin.Definitions.Transforms;
using System.Xml.Serialization;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    /// <summary>
    /// Serializable object used to Load/Save a textbar annotation item
    /// </summary>
    public class TextBoxNotationItem
    {
        public string Id;

        public string Text;
        /// <summary>
        /// This is a Unity Color serialized as JSON, read back with JsonUtility.
        /// </summary>
        public string ColorValue;
        /// <summary>
        /// This restores the inner notation object, while TextbarObjectTransform restores the root.
        /// </summary>
        public TransformInfo TextbarTransform;
        public TransformInfo TextbarObjectTransform;
    }
}
