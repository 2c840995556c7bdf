// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Teleport.TeleportEventData: a teleport request, start, completion or cancel.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public class TeleportEventData : GenericBaseEventData
    {
        public TeleportEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public IMixedRealityPointer Pointer { get; private set; }

        public IMixedRealityTeleportHotSpot HotSpot { get; private set; }

        /// <summary>
        /// A null pointer gives a null source here; MRTK2 reads pointer.InputSourceParent without a
        /// null check.
        /// </summary>
        public void Initialize(IMixedRealityPointer pointer, IMixedRealityTeleportHotSpot target)
        {
            BaseInitialize(pointer?.InputSourceParent);
            Pointer = pointer;
            HotSpot = target;
        }
    }
}
