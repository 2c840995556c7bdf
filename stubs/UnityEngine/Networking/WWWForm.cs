// Stand-in for Unity's UnityEngine.WWWForm (web request module): builds url-encoded or multipart form bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string type)> m_Fields = new List<(string, byte[], string, string)>();
        readonly byte[] m_Boundary = Networking.UnityWebRequest.GenerateBoundary();
        bool m_ContainsFiles;

        public WWWForm() { }

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);

        public void AddField(string fieldName, string value, Encoding e) => m_Fields.Add((fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"" + e.WebName + "\""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_ContainsFiles = true;
            m_Fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + Encoding.UTF8.GetString(m_Boundary) + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (!m_ContainsFiles)
                {
                    var parts = new List<string>();
                    // Each value's bytes are decoded as UTF-8 and re-escaped with
                    // Uri.EscapeDataString, so a value added with another encoding changes here,
                    // while Unity URL-encodes the stored bytes as they are.
                    foreach (var f in m_Fields) parts.Add(Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)));
                    return Encoding.UTF8.GetBytes(string.Join("&", parts));
                }
                var ms = new MemoryStream();
                string b = Encoding.UTF8.GetString(m_Boundary);
                void W(string s) { var bytes = Encoding.UTF8.GetBytes(s); ms.Write(bytes, 0, bytes.Length); }
                foreach (var f in m_Fields)
                {
                    W("--" + b + "\r\n");
                    W($"Content-Type: {f.type}\r\n");
                    W(f.fileName != null ? $"Content-disposition: form-data; name=\"{f.name}\"; filename=\"{f.fileName}\"\r\n" : $"Content-disposition: form-data; name=\"{f.name}\"\r\n");
                    W("\r\n");
                    ms.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + b + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}
