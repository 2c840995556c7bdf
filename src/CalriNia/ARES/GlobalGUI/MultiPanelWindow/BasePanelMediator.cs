/*
 * Panel base that keeps the undo/redo mediator the window handler hands over during
 * initialization. PassContentToController is an empty hook that subclasses override to receive the
 * window body.
 */
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.Mediators;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    public abstract class BasePanelMediator : BaseCalriNiaGUIMediator
    {
        private UndoRedoMediator _undoRedoMediator;
        protected UndoRedoMediator UndoRedoMediator => _undoRedoMediator;

        public virtual void PassContentToController(Transform contentParent)
        {}

        public void UpdateUndoRedo(UndoRedoMediator undoRedoMediator)
        {
            _undoRedoMediator = undoRedoMediator;
        }
    }
}
