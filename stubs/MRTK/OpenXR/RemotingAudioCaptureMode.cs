// Stand-in for Microsoft.MixedReality.OpenXR.Remoting.RemotingAudioCaptureMode: which audio a remoting session captures.
namespace Microsoft.MixedReality.OpenXR.Remoting
{
    public enum RemotingAudioCaptureMode
    {
        AppPlayback = 0,
        DeviceCapture = 1,
    }
}
