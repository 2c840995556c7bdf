// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Teleport.IMixedRealityTeleportHotSpot: a teleport target.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public interface IMixedRealityTeleportHotSpot
    {
        Vector3 Position { get; }

        Vector3 Normal { get; }

        bool IsActive { get; }

        bool OverrideTargetOrientation { get; }

        float TargetOrientation { get; }

        GameObject GameObjectReference { get; }
    }
}
