/*
 * Carries the object interaction window's GUI callbacks on top of the shared multi-panel actions.
 * Selection-mode and manipulation-tab changes are events, raised only through
 * OnSelectionModeChanged and OnManipulationModeChanged. The select-all, deselect-all and invert
 * callbacks are plain delegate fields, so any holder of the object can invoke or reassign them.
 */
using System;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using SelectionModes = CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService.SelectionModes;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class ObjectInteractionActions : MultiPanelWindowActions<ObjectInteractionMode>
    {
        public event Action<SelectionModes> SelectionModeChanged;
        public event Action<int> ManipulationModeChanged;
        public Action AllSelected;
        public Action AllDeselected;
        public Action InvertSelection;


        public void OnSelectionModeChanged(SelectionModes newSelectionMode)
        {
            SelectionModeChanged?.Invoke(newSelectionMode);
        }

        public void OnManipulationModeChanged(int newManipulationMode)
        {
            ManipulationModeChanged?.Invoke(newManipulationMode);
        }
    }
}
