/*
 * Object interaction GUI contract that also carries undo and redo enabling; InitializeGUI takes
 * both the interaction and the undo/redo action sets, and SetActive switches it on or off.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.ARES.Systems.UserActionsHistory;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public interface ICalriNiaObjectInteractionGUIController : IGuiController, ICalriNiaUndoRedoGUIController
    {
        void SetActive(bool isActive);
        void InitializeGUI(ObjectInteractionActions actions, UndoRedoActions undoRedoActions);
    }
}
