using CalriNia.VeldeLin.Definitions.Transforms;
using System.Xml.Serialization;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    /// <summary>
    /// Serializable object used to Load/Save a rectangle annotation item
    /// </summary>
    public class SquareDrawItem
    {
        public string Id;
        public float Thickness;
        /// <summary>
        /// The color is stored as a string.
        /// </summary>
        public string ColorValue;
        /// <summary>
        /// The item has a single transform, unlike the text item's two.
        /// </summary>
        public TransformInfo TransformInfo;
        public float Radius;
    }   
}
