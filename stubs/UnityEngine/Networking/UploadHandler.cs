// Stand-in for Unity's UnityEngine.Networking.UploadHandler (web request module): the request body of a UnityWebRequest.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data => m_Data;
        public string contentType { get; set; } = "application/octet-stream";
        /// <summary>
        /// Fixed at 0 here; Unity reports the upload's actual progress.
        /// </summary>
        public float progress => 0f;

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public sealed class UploadHandlerFile : UploadHandler
    {
        public UploadHandlerFile(string filePath) { m_Data = File.ReadAllBytes(filePath); }
    }
}
