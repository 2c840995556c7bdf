// Stand-in for AVPro Video's RenderHeads.Media.AVProVideo.MediaPath and MediaPathType (video playback plug-in): where a media file or stream is.
namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType
    {
        AbsolutePathOrURL,
        RelativeToProjectFolder,
        RelativeToStreamingAssetsFolder,
        RelativeToDataFolder,
        RelativeToPersistentDataFolder
    }

    [System.Serializable]
    public class MediaPath
    {
        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; }
        public MediaPathType PathType { get; }

        public override string ToString() => $"{PathType}:{Path}";
    }
}
