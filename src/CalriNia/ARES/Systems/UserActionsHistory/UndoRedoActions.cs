/*
 * Bundles the undo/redo callbacks that the GUI invokes. Undo and Redo stay reassignable, while
 * LogAction and GetHistoryServiceState are fixed at construction, as UndoRedoMediator does with
 * its own handlers.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    public class UndoRedoActions : CalriNiaGUIActions
    {
        public Action Undo;
        public Action Redo;

        public readonly Action<ICalriNiaUserAction> LogAction;
        public readonly Action GetHistoryServiceState;

        public UndoRedoActions(
            Action<ICalriNiaUserAction> logAction, 
            Action undo, 
            Action redo,
            Action getHistoryServiceState
            )
        {
            LogAction = logAction;
            Undo = undo;
            Redo = redo;
            GetHistoryServiceState = getHistoryServiceState;
        }
    }
}
