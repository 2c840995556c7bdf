// Stand-in for RockVR Video Capture's VideoCaptureBase (video capture plug-in): the capture settings of one camera; no encoder here.
using UnityEngine;

namespace RockVR.Video
{
    /// <summary>
    /// These fields are only stored here; RockVR's component reads them to render and encode the
    /// camera's frames.
    /// </summary>
    public class VideoCaptureBase : MonoBehaviour
    {
        public enum ModeType { LOCAL, LIVE_STREAMING }
        public enum FormatType { NORMAL, PANORAMA }
        public enum EncodeQualityType { Low, Medium, High }
        public enum AntiAliasingType { _1 = 1, _2 = 2, _4 = 4, _8 = 8 }
        public enum TargetFramerateType { _18 = 18, _24 = 24, _30 = 30, _45 = 45, _60 = 60 }
        public enum FrameSizeType { _480p, _720p, _1080p, _1440p, _2160p, _4096x2048, _2048x1024, _1024x512 }

        public ModeType mode = ModeType.LOCAL;
        public FormatType format = FormatType.NORMAL;
        public EncodeQualityType encodeQuality = EncodeQualityType.Medium;
        public AntiAliasingType _antiAliasing = AntiAliasingType._1;
        public TargetFramerateType _targetFramerate = TargetFramerateType._30;
        public FrameSizeType frameSize = FrameSizeType._1080p;
        public bool isDedicated = true;
        public bool customPath;
        public string customPathFolder = "";
    }
}
