using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Writes the signalling messages sent through the cloud relay as single XML elements, in the
    /// form AresXmlReader reads: an Sdp element with a Type attribute, and an IceCandidate
    /// element with sdp-mid and mline-index attributes. The text is the element content.
    /// </summary>
    internal class AresCloudXmlWriter
    {
        private static readonly XmlWriterSettings Settings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = false,
            Encoding = new UTF8Encoding(false),
        };

        public string WriteSdpAsString(string sdpType, string sdp)
        {
            return Write(writer =>
            {
                writer.WriteStartElement(Tokens.SDP);
                writer.WriteAttributeString(Tokens.SDP_TYPE, sdpType);
                writer.WriteString(sdp);
                writer.WriteEndElement();
            });
        }

        public string WriteIceCandidateAsString(string mid, int mLineIndex, string candidate)
        {
            return Write(writer =>
            {
                writer.WriteStartElement(Tokens.ICE_CANDIDATE);
                writer.WriteAttributeString(Tokens.ICE_MID, mid);
                writer.WriteAttributeString(Tokens.ICE_MLINE_INDEX, mLineIndex.ToString(CultureInfo.InvariantCulture));
                writer.WriteString(candidate);
                writer.WriteEndElement();
            });
        }

        private static string Write(System.Action<XmlWriter> write)
        {
            using var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
            using (XmlWriter writer = XmlWriter.Create(stringWriter, Settings))
            {
                write(writer);
            }

            return stringWriter.ToString();
        }
    }
}
