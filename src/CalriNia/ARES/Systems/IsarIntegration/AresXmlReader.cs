/*
 * Pulls values from the element an XmlReader is positioned on. Each method reads the attributes
 * first and then the element text, because reading the text moves the reader past the element.
 * ReadIceCandidate also parses its index attribute as an integer.
 */
using System.Xml;
using CalriNia.VeldeLin.Definitions.PlatformProvider;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    internal class XmlElement
    {
        public string Name;
        public string Content;
        public System.Collections.Generic.List<XmlAttribute> Attributes = new System.Collections.Generic.List<XmlAttribute>();
    }

    internal class XmlAttribute
    {
        public string Name;
        public string Value;
    }

    internal static class AresXmlReader
    {
        public static void ReadAresInformation(XmlReader reader, out string aresVersion, out DeviceModel headsetType)
        {
            var headsetTypeString = reader.GetAttribute("HeadsetType");
            aresVersion = reader.ReadElementContentAsString();
            // The TryParse result is ignored. A missing or unknown HeadsetType leaves headsetType
            // at the enum's default value.
            System.Enum.TryParse(headsetTypeString, out headsetType);
        }

        public static void ReadSdp(XmlReader reader, out string sdp)
        {
            sdp = reader.ReadElementContentAsString();
        }

        public static void ReadIceCandidate(XmlReader reader, out string mid, out int mLineIndex, out string candidate)
        {
            mid = reader.GetAttribute("sdp-mid");
            var mLineIndexString = reader.GetAttribute("mline-index");
            // int.Parse throws when mline-index is absent or not an integer, so a malformed
            // candidate element fails here before its text is read.
            mLineIndex = int.Parse(mLineIndexString);
            candidate = reader.ReadElementContentAsString();
        }
    }
}
