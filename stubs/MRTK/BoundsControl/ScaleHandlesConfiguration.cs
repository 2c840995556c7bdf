// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.ScaleHandlesConfiguration: configuration asset for the scale handles of a BoundsControl.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    [CreateAssetMenu(fileName = "ScaleHandlesConfiguration", menuName = "Mixed Reality/Toolkit/Bounds Control/ScaleHandlesConfiguration")]
    public class ScaleHandlesConfiguration : ScriptableObject
    {
    }
}
