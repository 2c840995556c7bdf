/*
 * GUI contract with separate switches that enable or disable undo and redo.
 */
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    public interface ICalriNiaUndoRedoGUIController : IGuiController
    {
        void SetUndoEnabled(bool enable);
        void SetRedoEnabled(bool enable);
    }
}
