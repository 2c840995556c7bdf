// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.SynchronousTrackingManager (model tracking SDK): the tracker fed frame by frame; with no native tracker frames are dropped.
namespace Visometry.VisionLib.SDK.Core
{
    public class SynchronousTrackingManager : TrackingManager
    {
        /// <summary>Number of frames handed in since start.</summary>
        public int PushedFrames { get; private set; }

        /// <summary>Ready to take frames once the native tracker runs; never here.</summary>
        public bool IsReady() => false;

        public void Push(Frame frame) => PushedFrames++;
    }
}
