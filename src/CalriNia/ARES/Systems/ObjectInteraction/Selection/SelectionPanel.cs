/*
 * Binds the selection panel's toggles, sub-panels and tab header to the actions, configuration and
 * model of a SelectionGuiController. The controller must be assigned before Initialize,
 * InitializeToolHeader or UpdateGui, since each of them reads through it. Initialize fills the
 * toggles from the configuration and connects them to the GUI actions, while UpdateGui pulls the
 * current model and pushes it into the controls. Other members show or hide sub-panels, and
 * UpdateState lets the state object apply itself to this panel.
 */
using System.Linq;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public class SelectionPanel : CalriNiaGUIElement, ISelectionGUIPanel
    {
        [SerializeField]
        [FormerlySerializedAs("_selectionToolConfigOptions")]
        private GameObject _selectionToolConfigPanel;

        [SerializeField]
        private GameObject _smartBubbleUpPanel;

        [SerializeField]
        private GameObject _smartSuggestionPanel;

        [SerializeField]
        private CircularToggle _selectionToolToggle;

        [SerializeField]
        private CheckmarkToggle _smartParentSuggestionToggle;

        [SerializeField]
        private CheckmarkToggle _smartBubbleUpToggle;

        [SerializeField]
        private Interactable _selectionManipulationToggle;

        [SerializeField]
        private GameObject _smartSuggestionSettings;

        [SerializeField]
        private CircularToggle _suggestionThresholdToggle;

        [SerializeField]
        private TextMeshProUGUI _smartSelectionNameText;

        [SerializeField]
        private CalriNiaAction _smartParentSuggestionButton;

        [SerializeField]
        private LocalizedString _noSuggestionResultString;

        [SerializeField]
        private Transform _widgetSpawnAnchor;
        
        [SerializeField]
        private FlatHeader _toolHeader;

        private CalriNiaAction _selectionManipulationToggleAction;
        private SelectionGuiController _selectionController;
        /// <summary>
        /// Both properties read through the controller on every access, so they fail while no
        /// controller is set.
        /// </summary>
        private SelectionGUIActions SelectionGuiActions => _selectionController.SelectionPanelActions;
        private LocalizedSelectionGUIPanelConfiguration SelectionServiceConfig => _selectionController.SelectionServiceConfig;

        public SelectionGuiController SelectionGuiController
        {
            get => _selectionController;
            set => _selectionController = value;
        }

        public void Initialize()
        {
            InitializeGuiElements();
            RegisterActionsForGuiElements();
        }

        private void InitializeGuiElements()
        {
            // Options keep the configuration's order; ToolConfigurationIndices later maps a
            // configuration back to its position in this list.
            var selectionToolOptions = SelectionServiceConfig.LocalizedSelectionToolConfigurations.Select((option) => option.LocalizedString).ToList();
            _selectionToolToggle.Initialize(selectionToolOptions, SelectionGuiActions.SelectionToolConfigChanged, true);

            _smartParentSuggestionToggle.Initialize(SelectionGuiActions.SmartSuggestionToggled);

            // P0 formats the value as a whole-number percentage in the current culture, so 0.75 is
            // shown as 75 percent with no decimals.
            var suggestionThresholdOptions = SelectionServiceConfig.SuggestionThresholds.Select((option)
                => option.Value.ToString("P0")).ToList();

            _suggestionThresholdToggle.IntializeWithoutLoca(suggestionThresholdOptions, SelectionGuiActions.SuggestionThresholdChanged);

            _smartBubbleUpToggle.Initialize(SelectionGuiActions.SmartBubbleUpToggled);
        }

        private void RegisterActionsForGuiElements()
        {
            // An CalriNiaAction must sit on the same GameObject as the Interactable.
            _selectionManipulationToggleAction = _selectionManipulationToggle.GetComponent<CalriNiaAction>();
            // The first callback reports true and the second reports false to the manipulation
            // toggle handler.
            _selectionManipulationToggleAction.AddToggleListener(
                () => SelectionManipulationToggle_ActiveToggleChanged(true),
                () => SelectionManipulationToggle_ActiveToggleChanged(false));
        }

        private void SelectionManipulationToggle_ActiveToggleChanged(bool value)
        {
            // Without subscribers, the null-conditional call does nothing.
            SelectionGuiActions.TurnOnSelectionAndManipulationSimultaneouslyToggled?.Invoke(this, value);
        }
        
        public void InitializeToolHeader()
        {
            var headerTabContent = _toolHeader.HeaderProfile.HeaderTabs;
            var guiActions = _selectionController.SelectionPanelActions;

            // Tabs are matched to modes by their position in the header profile.
            var modeMapping = _selectionController.CurrentSelectionModel.Services.TabIndexToModeMapping;
            for (var i = 0; i < headerTabContent.Count; i++)
            {
                modeMapping.TryGetValue(i, out var selectionMode);
                // Copied into a loop-local variable, so each tab's action keeps its own mode
                // instead of sharing one variable.
                var mode = selectionMode.Mode;
                headerTabContent[i].TabAction = () => { guiActions.OnSelectionModeChanged(mode); };
            }
        }
        
        public void ShowSelectionToolPanel()
        {
            _selectionToolConfigPanel.SetActive(true);
        }

        public void HideSelectionToolPanel()
        {
            _selectionToolConfigPanel.SetActive(false);
        }

        public void ShowSmartBubbleUpPanel()
        {
            _smartBubbleUpPanel.SetActive(true);
        }

        public void HideSmartBubbleUpPanel()
        {
            _smartBubbleUpPanel.SetActive(false);
        }

        public void ShowSmartSuggestionPanel()
        {
            _smartSuggestionPanel.SetActive(true);
        }

        public void HideSmartSuggestionPanel()
        {
            _smartSuggestionPanel.SetActive(false);
        }

        public void EnableSelectionToolToggle() => _selectionToolToggle.SetEnabled();
        public void DisableSelectionToolToggle() => _selectionToolToggle.SetDisabled();

        public void UpdateToolConfiguration(BaseSelectionToolConfiguration toolConfiguration) =>
            _selectionToolToggle.SelectedValue = SelectionServiceConfig.ToolConfigurationIndices[toolConfiguration];

        private void UpdateSelectionMode(ISelectionMode newSelectionMode)
        {
            // A null mode leaves the header's selected tab unchanged.
            if (newSelectionMode == null)
                return;
            
            var mode = newSelectionMode.Mode;
            // When the mode is not mapped, tabIndex keeps its default of 0, so the first tab is
            // selected.
            _selectionController.CurrentSelectionModel.Services.ModeToTabIndexMapping.TryGetValue(mode, out int tabIndex);
            _toolHeader.SetTabSelected(tabIndex, false);
        }

        public void UpdateSmartSuggestion(HierarchyTreeElement suggestion)
        {
            if (suggestion != null)
            {
                _smartSelectionNameText.text = suggestion.ModelNode.name;
                // The action captures this suggestion, and clicking the button sends it as the new
                // selection with the button as sender.
                _smartParentSuggestionButton.SetAction(() =>
                {
                    SelectionGuiActions.SelectionChanged.Invoke(_smartParentSuggestionButton, suggestion);
                });
                _smartParentSuggestionButton.SetEnabledState(true);
            }
            else
            {
                // With no suggestion, the localized no-result text replaces the name, and the
                // button loses its listeners and is disabled.
                AddLocaIDToLocalizedContent(_smartSelectionNameText.gameObject, _noSuggestionResultString);
                _smartParentSuggestionButton.RemoveAllListeners();
                _smartParentSuggestionButton.SetEnabledState(false);
            }
        }

        private void UpdateSmartBubbleUpToggle(bool on) => _smartBubbleUpToggle.SetValue(on);

        private void UpdateSmartSuggestionToggle(bool on)
        {
            _smartParentSuggestionToggle.SetValue(on);
            // The threshold settings are visible only while suggestions are on.
            _smartSuggestionSettings.SetActive(on);
        }

        private void UpdateSuggestionThreshold(SelectionSmartSuggestionThresholdOption threshold)
            => _suggestionThresholdToggle.SelectedValue = SelectionServiceConfig.ThresholdIndices[threshold];

        public Transform GetWidgetSpawnAnchor() => _widgetSpawnAnchor;

        public void UpdateSelectionManipulationToggle(bool isEnabled) => _selectionManipulationToggle.IsToggled = isEnabled;

        public void UpdateGui()
        {
            // The model is read fresh on every call, so the controls show the controller's current
            // model.
            var model = _selectionController.CurrentSelectionModel;

            UpdateSelectionMode(model.SelectionMode);
            UpdateToolConfiguration(model.CurrentToolConfiguration);
            UpdateSmartSuggestionToggle(model.CurrentSuggestionState);
            UpdateSuggestionThreshold(model.CurrentSuggestionThreshold);
            UpdateSmartBubbleUpToggle(model.CurrentSmartBubbleUpState);
        }

        /// <summary>
        /// The state object decides what to change by calling back into this panel.
        /// </summary>
        public void UpdateState(ObjectInteractionState newState) => newState.ApplyState(this);
    }
}
