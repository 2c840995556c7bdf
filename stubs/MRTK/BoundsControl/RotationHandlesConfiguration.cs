// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.RotationHandlesConfiguration: configuration asset for the rotation handles of a BoundsControl.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    [CreateAssetMenu(fileName = "RotationHandlesConfiguration", menuName = "Mixed Reality/Toolkit/Bounds Control/RotationHandlesConfiguration")]
    public class RotationHandlesConfiguration : ScriptableObject
    {
    }
}
