// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.Worker (model tracking SDK): the tracking worker commands are sent to; without the native SDK it never runs.
namespace Visometry.VisionLib.SDK.Core.API
{
    public class Worker
    {
        public bool IsRunning => false;
    }
}
