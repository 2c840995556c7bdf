// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.TranslationHandlesConfiguration: configuration asset for the translation handles of a BoundsControl.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    [CreateAssetMenu(fileName = "TranslationHandlesConfiguration", menuName = "Mixed Reality/Toolkit/Bounds Control/TranslationHandlesConfiguration")]
    public class TranslationHandlesConfiguration : ScriptableObject
    {
    }
}
