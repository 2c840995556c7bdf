/*
 * Builds interaction pointer event arguments for any MRTK pointer on demand. It reuses the
 * subclass's GetRay, so these queries produce the same rays as the pointer callbacks.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.InputService;

namespace CalriNia.Services.InputService {
    public abstract class BaseCalriNiaInteractionPointerInputHandler : BaseCalriNiaModalPointerInputHandler, ICalriNiaInteractionPointerInputHandler {

        #region interface implementation
        public bool GetInteractionPointerEventArgs(IMixedRealityPointer pointer, out InteractionPointerEventArgs interactionPointerEventArgs) {
            if(!GetRay(pointer, out Ray ray)) {
                interactionPointerEventArgs = null;
                return false;
            }

            // A pointer without an input source parent gets source ID 0, and the delta here is
            // always zero because no previous position is involved.
            uint? pointerSourceId = pointer.InputSourceParent?.SourceId;
            interactionPointerEventArgs = new InteractionPointerEventArgs(ray, pointer.Position, Vector3.zero, (pointerSourceId != null) ? (uint)pointerSourceId : 0);
            return true;
        }
        #endregion
    }
}
