// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ManipulationEventData: a manipulation started/ended or hovered.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ManipulationEventData
    {
        public GameObject ManipulationSource { get; set; }

        public IMixedRealityPointer Pointer { get; set; }

        public bool IsNearInteraction { get; set; }

        public Vector3 PointerCentroid { get; set; }

        public Vector3 PointerVelocity { get; set; }

        public Vector3 PointerAngularVelocity { get; set; }
    }
}
