// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Teleport.IMixedRealityTeleportSystem: raises teleport events to registered handlers.
using Microsoft.MixedReality.Toolkit.Input;

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public interface IMixedRealityTeleportSystem : IMixedRealityEventSystem
    {
        bool IsTeleporting { get; }

        void RaiseTeleportRequest(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot);

        void RaiseTeleportStarted(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot);

        void RaiseTeleportComplete(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot);

        void RaiseTeleportCanceled(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot);
    }
}
