// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.ProximityEffectConfiguration: configuration asset for the handle proximity scaling of a BoundsControl.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    [CreateAssetMenu(fileName = "ProximityEffectConfiguration", menuName = "Mixed Reality/Toolkit/Bounds Control/ProximityEffectConfiguration")]
    public class ProximityEffectConfiguration : ScriptableObject
    {
    }
}
