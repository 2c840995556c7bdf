// Stand-in for Unity's UnityEngine.XR.ARSubsystems.PlaneAlignment: the orientation of a detected plane.
namespace UnityEngine.XR.ARSubsystems
{
    public enum PlaneAlignment
    {
        None,
        HorizontalUp,
        HorizontalDown,
        Vertical,
        NotAxisAligned,
    }
}
