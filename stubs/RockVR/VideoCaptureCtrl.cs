// Stand-in for RockVR Video Capture's VideoCaptureCtrl (video capture plug-in): the controller component with its audio capture.
namespace RockVR.Video
{
    public class VideoCaptureCtrl : VideoCaptureCtrlBase
    {
        public AudioCapture audioCapture;
    }
}
