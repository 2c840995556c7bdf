// Stand-in for RockVR Video Capture's VideoCaptureCtrlBase (video capture plug-in): capture state machine (start, pause, stop); with no encoder a stopped capture finishes at once.
using RockVR.Common;

namespace RockVR.Video
{
    public class VideoCaptureCtrlBase : Singleton<VideoCaptureCtrlBase>
    {
        public enum StatusType
        {
            Empty,
            Capturing,
            Pause,
            Processing,
            Finish
        }

        public VideoCaptureBase[] videoCaptures = new VideoCaptureBase[0];

        public StatusType status { get; protected set; } = StatusType.Empty;

        public virtual void StartCapture()
        {
            if (status == StatusType.Capturing || status == StatusType.Processing) return;
            status = StatusType.Capturing;
        }

        public virtual void StopCapture()
        {
            if (status != StatusType.Capturing && status != StatusType.Pause) return;
            // Encoding would run here; there is no encoder, so the capture finishes straight away.
            status = StatusType.Processing;
            status = StatusType.Finish;
        }

        public virtual void ToggleCapture()
        {
            if (status == StatusType.Capturing) status = StatusType.Pause;
            else if (status == StatusType.Pause) status = StatusType.Capturing;
        }
    }
}
