// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARSessionState: the state of the AR session.
namespace UnityEngine.XR.ARFoundation
{
    public enum ARSessionState
    {
        None,
        Unsupported,
        CheckingAvailability,
        NeedsInstall,
        Installing,
        Ready,
        SessionInitializing,
        SessionTracking,
    }
}
