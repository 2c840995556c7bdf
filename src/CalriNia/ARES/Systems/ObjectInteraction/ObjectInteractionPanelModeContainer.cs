/*
 * Binds the generic panel mode container to ObjectInteractionMode so it can be serialized and
 * listed.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    [System.Serializable]
    public class ObjectInteractionPanelModeContainer : BasePanelModeContainer<ObjectInteractionMode>
    {
        
    }
}
