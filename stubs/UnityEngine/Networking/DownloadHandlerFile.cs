// Stand-in for Unity's UnityEngine.Networking.DownloadHandlerFile (web request module): writes the body to a file.
using System.IO;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string m_Path;

        public DownloadHandlerFile(string path) : this(path, false) { }

        public DownloadHandlerFile(string path, bool append)
        {
            m_Path = path;
            this.append = append;
        }

        bool append;

        /// <summary>
        /// This flag has no effect in this stub, whereas in Unity an aborted request deletes the
        /// file it was writing.
        /// </summary>
        public bool removeFileOnAbort { get; set; }

        internal override string ProcessBody(byte[] body, UnityWebRequest request)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(m_Path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using (var fs = new FileStream(m_Path, append ? FileMode.Append : FileMode.Create, FileAccess.Write))
                fs.Write(body, 0, body.Length);
            return null;
        }

        protected override byte[] GetData() => throw new System.NotSupportedException("Raw data access is not supported");

        protected override string GetText() => throw new System.NotSupportedException("String access is not supported");
    }
}
