// Stand-in for Unity's UnityEngine.Networking.DownloadHandlerAssetBundle (web request module): bundles cannot be read by this player, so assetBundle stays null.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { }

        public AssetBundle assetBundle { get; private set; }
        public bool autoLoadAssetBundle { get; set; } = true;
        public bool isDownloadComplete => isDone;

        internal override string ProcessBody(byte[] body, UnityWebRequest request)
        {
            assetBundle = request.result == UnityWebRequest.Result.Success ? AssetBundle.LoadFromMemory(body) : null;
            return null;
        }

        public static AssetBundle GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerAssetBundle>(www).assetBundle;
    }
}
