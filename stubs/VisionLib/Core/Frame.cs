// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Frame (model tracking SDK): one camera image with its intrinsics and extrinsics, pushed to a synchronous tracker.
using Visometry.VisionLib.SDK.Core.API.Native;

namespace Visometry.VisionLib.SDK.Core
{
    public class Frame
    {
        public Image image;
        public IntrinsicData intrinsicData;
        public ExtrinsicData extrinsicData;
    }
}
