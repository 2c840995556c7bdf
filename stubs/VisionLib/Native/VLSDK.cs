// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.Native.VLSDK (model tracking SDK): the native library's log levels.
namespace Visometry.VisionLib.SDK.Core.API.Native
{
    public static class VLSDK
    {
        public enum LogLevel
        {
            Mute = 0,
            Error = 1,
            Warning = 2,
            Info = 3,
            Debug = 4
        }
    }
}
