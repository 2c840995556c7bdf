// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PointerBehaviorControls (examples): switches hand pointers on and off.
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class PointerBehaviorControls : MonoBehaviour
    {
        public void SetHandRayEnabled(bool isEnabled)
        {
            PointerUtils.SetHandRayPointerBehavior(isEnabled ? PointerBehavior.Default : PointerBehavior.AlwaysOff, Handedness.Any);
        }
    }
}
