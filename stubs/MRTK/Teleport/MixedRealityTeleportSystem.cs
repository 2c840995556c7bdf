// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Teleport.MixedRealityTeleportSystem: dispatches the teleport events the host raises;
// a completed teleport moves nothing by itself.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public class MixedRealityTeleportSystem : BaseCoreSystem, IMixedRealityTeleportSystem
    {
        public MixedRealityTeleportSystem() : base(null)
        {
            Name = "Mixed Reality Teleport System";
        }

        public bool IsTeleporting { get; private set; }

        private TeleportEventData Data(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot)
        {
            var data = new TeleportEventData(EventSystem.current);
            data.Initialize(pointer, hotSpot);
            return data;
        }

        public void RaiseTeleportRequest(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot)
        {
            HandleEvent<IMixedRealityTeleportHandler>(Data(pointer, hotSpot), (h, e) => h.OnTeleportRequest((TeleportEventData)e));
        }

        /// <summary>
        /// In this stub, starting only sets IsTeleporting and dispatches, while MRTK's system goes
        /// on to move the playspace and raise completion itself, so here the host must call
        /// RaiseTeleportComplete or RaiseTeleportCanceled.
        /// </summary>
        public void RaiseTeleportStarted(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot)
        {
            IsTeleporting = true;
            HandleEvent<IMixedRealityTeleportHandler>(Data(pointer, hotSpot), (h, e) => h.OnTeleportStarted((TeleportEventData)e));
        }

        public void RaiseTeleportComplete(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot)
        {
            IsTeleporting = false;
            HandleEvent<IMixedRealityTeleportHandler>(Data(pointer, hotSpot), (h, e) => h.OnTeleportCompleted((TeleportEventData)e));
        }

        public void RaiseTeleportCanceled(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot hotSpot)
        {
            IsTeleporting = false;
            HandleEvent<IMixedRealityTeleportHandler>(Data(pointer, hotSpot), (h, e) => h.OnTeleportCanceled((TeleportEventData)e));
        }
    }
}
