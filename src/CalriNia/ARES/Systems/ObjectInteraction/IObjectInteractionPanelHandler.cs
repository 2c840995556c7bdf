/*
 * A single method that passes a content parent Transform along.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public interface IObjectInteractionPanelHandler
    {
        void PassContentParentToGUIController(Transform contentParent);
    }
}
