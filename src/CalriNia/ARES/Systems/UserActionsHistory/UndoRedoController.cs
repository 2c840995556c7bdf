/*
 * Detachable-menu GUI controller for the undo/redo panel; it hands the GUI actions it receives to
 * ARESDetachableMenuGUIController.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    public class UndoRedoController : ARESDetachableMenuGUIController, ICalriNiaUndoRedoGUIController
    {
        public UndoRedoController(CalriNiaGUIActions GUIActions) : base(GUIActions)
        {
        }

        public void SetUndoEnabled(bool enable)
        {
        }

        public void SetRedoEnabled(bool enable)
        {
        }
    }
}
