// Stand-in for Unity's UnityEngine.Networking.DownloadHandlerTexture (web request module): decodes the body (PNG/JPG) into a Texture2D on the main thread.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        readonly bool m_Readable;

        public DownloadHandlerTexture() : this(true) { }

        public DownloadHandlerTexture(bool readable) { m_Readable = readable; }

        public Texture2D texture => m_Texture;

        internal override string ProcessBody(byte[] body, UnityWebRequest request)
        {
            if (body == null || body.Length == 0) return null;
            if (request.result != UnityWebRequest.Result.Success) return null;
            var tex = new Texture2D(2, 2);
            if (!tex.LoadImage(body, !m_Readable))
                return "Failed to decode texture data";
            m_Texture = tex;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerTexture>(www).texture;
    }
}
