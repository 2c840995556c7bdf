// Stand-in for RockVR Video Capture's VideoCapture (video capture plug-in): the capture component placed on a camera.
namespace RockVR.Video
{
    public class VideoCapture : VideoCaptureBase
    {
    }
}
