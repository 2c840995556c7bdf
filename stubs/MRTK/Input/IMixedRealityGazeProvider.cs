// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityGazeProvider: head gaze origin, direction and cursor.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityGazeProvider
    {
        bool Enabled { get; set; }

        IMixedRealityInputSource GazeInputSource { get; }

        IMixedRealityPointer GazePointer { get; }

        IMixedRealityCursor GazeCursor { get; }

        GameObject GazeTarget { get; }

        Vector3 HitPosition { get; }

        Vector3 GazeOrigin { get; }

        Vector3 GazeDirection { get; }

        GameObject GameObjectReference { get; }
    }
}
