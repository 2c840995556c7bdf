// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PointerResult: a settable pointer hit result.
using Microsoft.MixedReality.Toolkit.Physics;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class PointerResult : IPointerResult
    {
        public Vector3 StartPoint { get; set; }

        public FocusDetails Details { get; set; }

        public GameObject CurrentPointerTarget { get; set; }

        public GameObject PreviousPointerTarget { get; set; }

        public int RayStepIndex { get; set; }
    }
}
