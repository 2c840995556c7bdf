// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Teleport.IMixedRealityTeleportHandler: receives teleport request/start/complete/cancel.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public interface IMixedRealityTeleportHandler : IEventSystemHandler
    {
        void OnTeleportRequest(TeleportEventData eventData);

        void OnTeleportStarted(TeleportEventData eventData);

        void OnTeleportCompleted(TeleportEventData eventData);

        void OnTeleportCanceled(TeleportEventData eventData);
    }
}
