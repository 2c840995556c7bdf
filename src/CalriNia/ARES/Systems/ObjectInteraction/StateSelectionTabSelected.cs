/*
 * Configures each interface part for the state where a selection tab is open. The selection tool
 * panel is shown, manipulation tabs, widgets and buttons are cleared, and the tab and quick-access
 * button of the current selection mode are highlighted. Selection-dependent controls follow
 * HasSelection as in the Selected state, except that the manipulation header is also turned off
 * when nothing is selected.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;


namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class StateSelectionTabSelected : ObjectInteractionState
    {
        public override InteractionState State => InteractionState.SelectionTabSelected;
                

        public StateSelectionTabSelected(ObjectInteractionStateHandler stateHandler) : base(stateHandler)
        {
        }

        public override void ApplyState(ObjectInteractionPanel panel)
        {
            panel.DeselectAllManipulationTabs();

            if (HasSelection)
            {
                panel.EnableResetAllButton();
                panel.ActivateManipulationHeader();
            }
            else
            {
                panel.DisableResetSelectionButton();
                panel.DeactivateManipulationHeader();
            }

            // Unknown means no mode is chosen, so no tab is selected; any other mode is mapped to
            // a tab index through the services mapping.
            var selectionMode = Info.SelectionModel.SelectionModeTabIndex;
            if (selectionMode != SelectionModes.Unknown)
            {
                if (!Info.SelectionModel.Services.ModeToTabIndexMapping.TryGetValue(selectionMode, out int tabIndex))
                {
                    // A mode missing from the mapping logs an error and returns before any tab is
                    // set, after the header and button changes above have already run.
                    Debug.LogError("Selected selection mode not found !");
                    return;
                }
            
                panel.SetSelectionTabSelected(tabIndex);
            }
        }

        public override void ApplyState(SelectionPanel panel)
        {
            panel.ShowSelectionToolPanel();
            panel.EnableSelectionToolToggle();

            // The smart bubble-up and suggestion panels are shown in Smart mode and hidden in
            // every other mode.
            if (Info.SelectionModel.SelectionModeTabIndex != SelectionModes.Smart)
            {
                panel.HideSmartBubbleUpPanel();
                panel.HideSmartSuggestionPanel();
            }
            else
            {
                panel.ShowSmartBubbleUpPanel();
                panel.ShowSmartSuggestionPanel();
            }
        }

        /// <summary>
        /// Destroys manipulation widgets only when the model counts at least one.
        /// </summary>
        public override void ApplyState(ManipulationGuiController controller)
        {
            if (Info.ManipulationModel.WidgetCount > 0)
            {
                controller.DestroyAllWidgets();
            }
        }

        public override void ApplyState(QuickAccessMenu quickAccessMenu)
        {
            // Handled as in the Selected state, except that the current mode's button is
            // highlighted instead of the selection buttons being cleared.
            if (HasSelection)
            {
                quickAccessMenu.EnableDisableManipulationButtons(true);
                quickAccessMenu.SetDeselectAllButtonEnable(true);
            }
            else
            {
                quickAccessMenu.EnableDisableManipulationButtons(false);
                quickAccessMenu.SetDeselectAllButtonEnable(false);
            }

            quickAccessMenu.DeselectManipulationButtons();
            ActivateOrDeactivateSelectedSelectionTab(quickAccessMenu);
            quickAccessMenu.SetUndoButtonEnableState();
        }
        
        private void ActivateOrDeactivateSelectedSelectionTab(QuickAccessMenu menu)
        {
            var selectedIndex = Info.SelectionModel.SelectionModeTabIndex;
            SetSelectedModeOnAndDeactivateAllOtherModes(menu, selectedIndex);
        }
        
        /// <summary>
        /// Sets every mode button from one equality test, so at most one is on. Add turns on only
        /// the Add button, Smart turns on the replace-root button, and Unknown turns all five off.
        /// </summary>
        private void SetSelectedModeOnAndDeactivateAllOtherModes(QuickAccessMenu menu, SelectionModes selectedIndex)
        {
            menu.SetReplaceRootButtonOn(selectedIndex == SelectionModes.Smart);
            menu.SetReplaceButtonOn(selectedIndex == SelectionModes.Replace);
            menu.SetAddButtonOn(selectedIndex == SelectionModes.Add);
            menu.SetRemoveButtonOn(selectedIndex == SelectionModes.Remove);
            menu.SetIntersectButtonOn(selectedIndex == SelectionModes.Intersect);
        }
    }
}
