// Stand-in for RockVR Video Capture's PathConfig (video capture plug-in): the folder captures are saved to.
namespace RockVR.Video
{
    public static class PathConfig
    {
        public static string saveFolder = "";
    }
}
