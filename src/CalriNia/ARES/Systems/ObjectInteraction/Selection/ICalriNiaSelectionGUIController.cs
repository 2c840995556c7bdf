using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.Services.HierarchyService;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public interface ICalriNiaSelectionGUIController : IPanelController
    {
        //This interface is used to convert the function calls to Agave.
        //Do not allow properties or heavily used functions in this interface.

        //Agave functions
        void InitializeGuiWithCurrentState(SelectionModel guiModel);
        /// <summary>
        /// Takes a hierarchy element, as does ISelectionGUIPanel.UpdateSmartSuggestion.
        /// </summary>
        void UpdateSmartSuggestion(HierarchyTreeElement parent);
        BaseSelectionWidgetController CurrentSelectionWidgetController { get; }
        void UpdateGui(bool requiresGui);
        /// <summary>
        /// Enabling and disabling the toggle are separate calls, not one method with a bool.
        /// </summary>
        void EnableSelectionManipulationToggle();
        void DisableSelectionManipulationToggle();
    }
}
