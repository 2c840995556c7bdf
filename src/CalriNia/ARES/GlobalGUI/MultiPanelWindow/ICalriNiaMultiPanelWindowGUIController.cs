using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    /// <summary>
    /// GUI controller of a window with one panel per mode of T, a header of mode tabs and undo/redo buttons.
    /// </summary>
    public interface ICalriNiaMultiPanelWindowGUIController<T> : IGuiController where T : Enum
    {
        void InitializeGUI(MultiPanelWindowActions<T> actions, UndoRedoActions undoRedoActions,
            List<BasePanelModeContainer<T>> containers);

        void UpdatePanelModeContainers(List<BasePanelModeContainer<T>> containers);

        void UpdateHeaderContent(T currentMode);

        void SetUndoEnabled(bool enable);

        void SetRedoEnabled(bool enable);
    }
}
