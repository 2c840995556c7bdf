// Stand-in for Unity's UnityEngine.Networking multipart form sections (web request module).
using System.Text;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        readonly string m_Name;
        readonly byte[] m_Data;
        readonly string m_ContentType;

        /// <summary>
        /// This stub stores null or empty data as given, whereas Unity throws ArgumentException for
        /// a section without body data.
        /// </summary>
        public MultipartFormDataSection(string name, byte[] data, string contentType) { m_Name = name; m_Data = data; m_ContentType = contentType; }
        public MultipartFormDataSection(string name, byte[] data) : this(name, data, null) { }
        public MultipartFormDataSection(byte[] data) : this(null, data) { }
        public MultipartFormDataSection(string name, string data, Encoding encoding, string contentType) : this(name, (encoding ?? Encoding.UTF8).GetBytes(data), contentType) { }
        public MultipartFormDataSection(string name, string data, string contentType) : this(name, data, Encoding.UTF8, contentType) { }
        public MultipartFormDataSection(string name, string data) : this(name, data, "text/plain; encoding=utf-8") { }
        public MultipartFormDataSection(string data) : this(null, data) { }

        public string sectionName => m_Name;
        public byte[] sectionData => m_Data;
        public string fileName => null;
        public string contentType => m_ContentType;
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        readonly string m_Name;
        readonly byte[] m_Data;
        readonly string m_FileName;
        readonly string m_ContentType;

        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            // This stub accepts null or empty data, whereas Unity throws ArgumentException for a
            // file section without body data.
            m_Name = name; m_Data = data; m_FileName = fileName ?? "file.dat"; m_ContentType = contentType ?? "application/octet-stream";
        }

        public MultipartFormFileSection(byte[] data) : this(null, data, null, null) { }
        public MultipartFormFileSection(string fileName, byte[] data) : this(null, data, fileName, null) { }
        public MultipartFormFileSection(string name, string data, Encoding dataEncoding, string fileName)
            : this(name, (dataEncoding ?? Encoding.UTF8).GetBytes(data), fileName, "text/plain; charset=" + (dataEncoding ?? Encoding.UTF8).WebName) { }
        public MultipartFormFileSection(string data, Encoding dataEncoding, string fileName) : this(null, data, dataEncoding, fileName) { }
        public MultipartFormFileSection(string data, string fileName) : this(data, null, fileName) { }

        public string sectionName => m_Name;
        public byte[] sectionData => m_Data;
        public string fileName => m_FileName;
        public string contentType => m_ContentType;
    }
}
