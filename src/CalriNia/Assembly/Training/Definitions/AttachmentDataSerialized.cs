/*
 * Serializable record of one part's index, name, identifier and part type, written under an XML
 * root element of the same name.
 */
using System;
using System.Xml.Serialization;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;

namespace CalriNia.Assembly.Training.Definitions
{
    [XmlRoot(ElementName = "AttachmentDataSerialized")]
    [Serializable]
    public class AttachmentDataSerialized
    {
        public int Index;
        public string Name;
        public string Identifier;
        public AttachedPartType PartType;
    }
}
