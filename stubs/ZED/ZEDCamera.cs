// Stand-in for the ZED SDK's sl.ZEDCamera (stereo camera SDK): the native plug-in is not installed here.
namespace sl
{
    public class ZEDCamera
    {
        /// <summary>Whether the ZED native plug-in and its dependencies can be loaded; they cannot here.</summary>
        public static bool CheckPlugin() => false;
    }
}
