// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.LinksConfiguration: configuration asset for the edge links of a BoundsControl.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    [CreateAssetMenu(fileName = "LinksConfiguration", menuName = "Mixed Reality/Toolkit/Bounds Control/LinksConfiguration")]
    public class LinksConfiguration : ScriptableObject
    {
    }
}
