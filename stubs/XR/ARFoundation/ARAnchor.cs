// Stand-in for Unity's UnityEngine.XR.ARFoundation.ARAnchor: a pose anchored in the AR session.
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    [DefaultExecutionOrder(-2147483648)]
    [DisallowMultipleComponent]
    public sealed class ARAnchor : ARTrackable<XRAnchor, ARAnchor>
    {
    }
}
