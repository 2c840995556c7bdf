using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    /// <summary>
    /// Object interaction window with one header of selection mode tabs and one of manipulation
    /// mode tabs, plus select-all, reset and invert buttons.
    /// </summary>
    public class ObjectInteractionPanel :
        MultiPanelWindowGUIElement<ObjectInteractionMode>
    {
        #region Serialized Variables

        [SerializeField]
        private FlatHeader _manipulationFlatHeader;

        [SerializeField] private CalriNiaAction _resetSelectionButton;

        [SerializeField] private CalriNiaAction _selectAllButton;

        [SerializeField] private CalriNiaAction _invertSelectionButton;

        #endregion

        #region Public Variables

        /// <summary>
        /// Panel where the selection buttons are instantiated
        /// </summary>
        public FlatHeader SelectionFlatHeader => _flatHeader;

        public int CurrentSelectionTabIndex => _flatHeader.CurrentSelectionTabIndex;

        #endregion

        #region Private Variables

        /// <summary>
        /// Reference to interaction action class in order to call methods used in event listeners
        /// </summary>
        private ObjectInteractionController _interactionController;

        /// <summary>
        /// Needs InitializeController to have run; before that this throws a null reference.
        /// </summary>
        private ObjectInteractionActions _interactionActions => _interactionController.ObjectInteractionGuiActions;

        #endregion
        
        #region Public Methods

        /// <inheritdoc cref="MultiPanelWindowGUIElement{T}"/>
        /// <summary>
        /// Handles the initialization of panels (only called once)
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="undoRedoActions"></param>
        /// <param name="containers"></param>
        public override void Initialize(MultiPanelWindowActions<ObjectInteractionMode> actions,
            UndoRedoActions undoRedoActions,
            List<BasePanelModeContainer<ObjectInteractionMode>> containers)
        {
            // InitializeController must be called before this, because the button actions read
            // _interactionActions.
            Containers = containers;

            UndoButton.SetAction(undoRedoActions.Undo);
            RedoButton.SetAction(undoRedoActions.Redo);

            _selectAllButton.SetAction(_interactionActions.AllSelected);
            _resetSelectionButton.SetAction(_interactionActions.AllDeselected);
            _invertSelectionButton.SetAction(_interactionActions.InvertSelection);

            // The headers must be cloned before the Add*ButtonActions calls, because those read
            // the tab lists through header.HeaderProfile.
            InstantiateHeaderTabs(_flatHeader);
            InstantiateHeaderTabs(_manipulationFlatHeader);

            AddSelectionButtonActions();
            AddManipulationButtonActions();
        }

        /// <summary>
        /// Initialize a header and save button content info into the list
        /// </summary>
        /// <param name="header"></param>
        private void InstantiateHeaderTabs(FlatHeader header)
        {
            //Create new HeaderProfile instance so that the original is not modified
            ARESHeaderProfile instantiatedHeaderProfile = Instantiate(header.HeaderProfile);
            // Later TabAction assignments go into this copy, not into the profile asset shared by
            // other headers.
            header.HeaderProfile = instantiatedHeaderProfile;
            //Only called once - create the button contents based on the scriptable object
            header.Initialize();
        }

        /// <summary>
        /// Setter of interaction controller (in order to call its methods through the panel) - used in mediator
        /// </summary>
        public void InitializeController(ObjectInteractionController interactionController)
        {
            _interactionController = interactionController;
        }
        
        /// <inheritdoc cref="MultiPanelWindowGUIElement{T}"/>
        public override void UpdateHeaderContentIndex(ObjectInteractionMode currentMode)
        {
            //Nothing to do when the mode changes - only set when the tab is toggled
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the onClick event for the selection button content
        /// </summary>
        private void AddSelectionButtonActions()
        {
            List<HeaderTabContent> selectionTabContents = _flatHeader.HeaderProfile.HeaderTabs;
            // Each selection tab index must have an entry. A missing key leaves selectionMode
            // null, and reading .Mode throws.
            Dictionary<int, ISelectionMode> selectionModesDictionary = _interactionController.InteractionMediator.SelectionModel.Services.TabIndexToModeMapping;
            for (int i = 0; i < selectionTabContents.Count; i++)
            {
                HeaderTabContent buttonContent = selectionTabContents[i];
                selectionModesDictionary.TryGetValue(i, out var selectionMode);
                // Read now into a local, so the lambda keeps this tab's mode rather than looking
                // it up on click.
                SelectionModes selectionModeRuntimeValue = selectionMode.Mode;
                buttonContent.TabAction = () => SelectionTab_SelectionModeButtonClicked(selectionModeRuntimeValue);
            }
        }

        /// <summary>
        /// Initializes the onClick event for the manipulation button content buttons
        /// </summary>
        private void AddManipulationButtonActions()
        {
            List<HeaderTabContent> manipulationTabContents = _manipulationFlatHeader.HeaderProfile.HeaderTabs;
            for (int i = 0; i < manipulationTabContents.Count; i++)
            {
                HeaderTabContent headerTabContent = manipulationTabContents[i];
                // Copies the loop variable; otherwise every lambda would share i and see its final
                // value.
                int index = i;
                headerTabContent.TabAction = () => ManipulationTab_ManipulationModeButtonClicked(index);
            }
        }

        /// <summary>
        /// When the header button is toggled...
        /// </summary>
        private void OnSelectionModeButtonClicked(SelectionModes newSelectionMode)
        {
            _interactionActions.OnSelectionModeChanged(newSelectionMode);
        }

        /// <summary>
        /// When the header button is toggled...
        /// </summary>
        private void OnManipulationModeButtonClicked(int newManipulationMode)
        {
            _interactionActions.OnManipulationModeChanged(newManipulationMode);
        }

        // When the selection button is pressed
        private void SelectionTab_SelectionModeButtonClicked(SelectionModes selectionMode)
        {
            OnSelectionModeButtonClicked(selectionMode);
        }

        // When the manipulation button is pressed
        private void ManipulationTab_ManipulationModeButtonClicked(int manipulationIndex)
        {
            OnManipulationModeButtonClicked(manipulationIndex);
        }

        /// <inheritdoc cref="MultiPanelWindowGUIElement{T}"/>
        /// <summary>
        /// Called when GUI container changes (play ↔ edit)
        /// </summary>
        /// <param name="containers"></param>
        public override void UpdatePanelModeContainers(List<BasePanelModeContainer<ObjectInteractionMode>> containers)
        {
            // Update content of panel header, which differ depending on the simulation state
            UpdateFlatHeader(_flatHeader);
            // Both headers are refreshed from their profiles; the containers argument is not read
            // here.
            UpdateFlatHeader(_manipulationFlatHeader);
        }

        /// <summary>
        /// This class here ensures we can update the elements 'on demand' but we cant be sure this class is enabled 
        /// so we cant simply call a function in runtime (at least, not without doing some work arounds) so we have to
        /// externally store all important values in this class here...
        /// </summary>
        /// <param name="header"> Header that needs to be updated </param>
        private void UpdateFlatHeader(FlatHeader header)
        {
            if (header == null)
                return;

            header.UpdateHeader();
        }

        /// <summary>
        /// States are used to handle all the logic of the button enabling and disabling 'automatically'
        /// </summary>
        /// <param name="newState"></param>
        public void UpdateState(ObjectInteractionState newState)
        {
            // The state decides which buttons and headers are enabled, through the public methods
            // below.
            newState.ApplyState(this);
        }

        public void EnableResetAllButton()
        {
            _resetSelectionButton.SetEnabledState(true);
        }
        
        public void DisableResetSelectionButton()
        {
            _resetSelectionButton.SetEnabledState(false);
        }

        public void EnableSelectAllButton()
        {
            _selectAllButton.SetEnabledState(true);
        }

        public void DisableSelectAllButton()
        {
            _selectAllButton.SetEnabledState(false);
        }

        public void EnableOrDisableInvertSelectionButton(bool isEnabled)
        {
            _invertSelectionButton.SetEnabledState(isEnabled);
        }

        public void DeselectAllSelectionTabs()
        {
            _flatHeader.DeselectAllTabs();
        }

        public void DeactivateSelectionHeader()
        {
            _flatHeader.DeselectAllTabs();
            _flatHeader.MakeHeaderInteractable(false);
        }

        public void DeselectAllManipulationTabs()
        {
            _manipulationFlatHeader.DeselectAllTabs();
        }

        public void SetSelectionTabSelected(int tabIndex)
        {
            SelectionFlatHeader.SetTabSelected(tabIndex, false);
        }

        public void SetManipulationTabSelected(int manipulationTabIndex)
        {
            _manipulationFlatHeader.SetTabSelected(manipulationTabIndex, false);
        }

        public void DeactivateManipulationHeader()
        {
            _manipulationFlatHeader.DeselectAllTabs();
            _manipulationFlatHeader.MakeHeaderInteractable(false);
        }

        public void ActivateSelectionHeader()
        {
            _flatHeader.MakeHeaderInteractable(true);
        }
        
        public void SelectSelectionTab(int selectionTabIndex, bool invokeEvent)
        {
            _flatHeader.SetTabSelected(selectionTabIndex, invokeEvent);
        }

        public void ActivateManipulationHeader()
        {
            _manipulationFlatHeader.MakeHeaderInteractable(true);
        }

        #endregion
    }
}
