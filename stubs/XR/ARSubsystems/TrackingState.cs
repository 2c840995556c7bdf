// Stand-in for Unity's UnityEngine.XR.ARSubsystems.TrackingState: how well an AR trackable is tracked.
namespace UnityEngine.XR.ARSubsystems
{
    public enum TrackingState
    {
        None,
        Limited,
        Tracking,
    }
}
