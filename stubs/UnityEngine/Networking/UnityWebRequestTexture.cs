// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestTexture / UnityWebRequestMultimedia / UnityWebRequestAssetBundle (web request modules): request factories.
using System;

namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        public static UnityWebRequest GetTexture(Uri uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        /// <summary>
        /// Only the readable flag is taken from the parameters here; Unity also passes the other
        /// fields (mipmaps, linear colour space) to the texture handler, which this stub drops.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, DownloadedTextureParams parameters) => GetTexture(uri, !parameters.readable);
        public static UnityWebRequest GetTexture(Uri uri, DownloadedTextureParams parameters) => GetTexture(uri, !parameters.readable);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => GetAssetBundle(uri, 0);
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null);
    }
}
