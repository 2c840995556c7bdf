// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoxDisplayConfiguration: configuration asset for the box visual of a BoundsControl.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    [CreateAssetMenu(fileName = "BoxDisplayConfiguration", menuName = "Mixed Reality/Toolkit/Bounds Control/BoxDisplayConfiguration")]
    public class BoxDisplayConfiguration : ScriptableObject
    {
    }
}
