using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using CalriNia.Assembly.Core;
using CalriNia.Services.FileIOService;
using CalriNia.Assembly.Utilities;
using CalriNia.Assembly.Core.Definitions;

namespace CalriNia.Assembly.Media
{
    /// <summary>
    /// Data-structure designed to be saved in an XML-File. Add the items in the
    /// external Assembly-File in an editor to
    /// get loaded instantly on startup or the given initial scene.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "MultimediaData")]
    public class MultimediaData
    {
        /// <summary>
        /// XmlSerializer needs a parameterless constructor to deserialize this type.
        /// </summary>
        public MultimediaData()
        {
        }
        public MultimediaData(string mediaPath, TransformData transformData)
        {
            MediaPath = mediaPath;
            TransformData = transformData;
        }

        public MultimediaData(string mediaPath,Transform transform)
        {
            MediaPath = mediaPath;
            TransformData = new TransformData(transform);
        }

        /// <summary>
        /// With IsNullable false, a null path is left out of the XML instead of being written as a
        /// nil element.
        /// </summary>
        [XmlElement("MediaPath", IsNullable = false)]
        [field: SerializeField]
        public string MediaPath { get; set; }
    
        /// <summary>
        /// Same rule as MediaPath: a null value is omitted from the XML.
        /// </summary>
        [XmlElement("TransformData", IsNullable = false)]
        [field: SerializeField]
        public TransformData TransformData { get; set; }
    }
}
