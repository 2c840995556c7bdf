// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IPointerResult: what a pointer currently hits.
using Microsoft.MixedReality.Toolkit.Physics;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IPointerResult
    {
        Vector3 StartPoint { get; }

        FocusDetails Details { get; }

        GameObject CurrentPointerTarget { get; }

        GameObject PreviousPointerTarget { get; }

        int RayStepIndex { get; }
    }
}
