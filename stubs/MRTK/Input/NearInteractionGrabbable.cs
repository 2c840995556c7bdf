// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.NearInteractionGrabbable: marks an object grabbable by near pointers.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class NearInteractionGrabbable : MonoBehaviour
    {
        public bool ShowTetherWhenManipulating = false;

        public bool IsBoundsHandles = false;
    }
}
