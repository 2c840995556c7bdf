/*
 * Backs the compare tool's selection UI. It exposes bindable commands and name texts, and routes
 * model picks into the comparing tool's BaseElement or StackedElement. Initialize must run after
 * injection: it builds the commands and subscribes to the selection model. Destroy unsubscribes
 * and deregisters the mediator callbacks. Pressing a select button toggles a picking state: the
 * button label is swapped for a cancel text and object selection is enabled, and a second press
 * restores the label. Each incoming pick is checked against the selection mode and against the
 * models already chosen before it is assigned. Imports and mode changes are sent to other users
 * through ComparingToolSynchronisation.
 */
using System;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using Zenject;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public class ComparingSelectionViewModel : BindableObject
    {
        #region properties

        [Inject] private StackingTool _stackingTool;
        [Inject] private ComparingToolMediator _comparingToolsMediator;
        [Inject] private ComparingToolSynchronisation _comparingToolSynchronisation;

        private string _baseObjectNameTxt = "";
        private string _stackedObjectNameTxt = "";
        /// <summary>
        /// 1 stands for the base element and 2 for the stacked element. MultiUserUpdateSelection
        /// uses the same numbering, treating any value other than 1 as stacked.
        /// </summary>
        private int _currentSelectedIndex = 1;

        private Peppermint.DataBinding.ICommand _importFromStackingToolCommand;
        private Peppermint.DataBinding.ICommand _selectBaseObjectCommand;
        private Peppermint.DataBinding.ICommand _selectStackedObjectCommand;
        private AresCommandConfig _stackSelectionCommandConfig;
        private IAresCommand _stackSelectionCommand;

        private ComparingElement _activeElement;
        /// <summary>
        /// Both properties are resolved through the mediator on every access, so the mediator's
        /// ComparingTool must be set before any command or handler runs.
        /// </summary>
        private ComparingTool _comparingTool => _comparingToolsMediator.ComparingTool;
        private ComparingSelectionModel _selectionModel => _comparingTool.SelectionDataModel;

        private LocalizeStringEvent _baseObjectButtonNameTxt;
        private LocalizeStringEvent _stackedObjectButtonNameTxt;
        private LocalizedString _currentSelectedLocalizedString;
        private LocalizeStringEvent _currentSelectedLocalizedStringEvent;

        private bool _isSelectingObjectPressed;

        public Peppermint.DataBinding.ICommand ImportFromStackingToolCommand
        {
            get => _importFromStackingToolCommand;
            set => SetProperty(ref _importFromStackingToolCommand, value, nameof(ImportFromStackingToolCommand));
        }
        public Peppermint.DataBinding.ICommand SelectBaseObjectCommand
        {
            get => _selectBaseObjectCommand;
            set => SetProperty(ref _selectBaseObjectCommand, value, nameof(SelectBaseObjectCommand));
        }
        public Peppermint.DataBinding.ICommand SelectStackedObjectCommand
        {
            get => _selectStackedObjectCommand;
            set => SetProperty(ref _selectStackedObjectCommand, value, nameof(SelectStackedObjectCommand));
        }
        public IAresCommand StackSelectionCommand
        {
            get => _stackSelectionCommand;
            set => SetProperty(ref _stackSelectionCommand, value, nameof(StackSelectionCommand));
        }

        public string BaseObjectNameTxt
        {
            get => _baseObjectNameTxt;
            set => SetProperty(ref _baseObjectNameTxt, value, nameof(BaseObjectNameTxt));
        }
        public string StackedObjectNameTxt
        {
            get => _stackedObjectNameTxt;
            set => SetProperty(ref _stackedObjectNameTxt, value, nameof(StackedObjectNameTxt));
        }
        public int CurrentSelectedIndex => _currentSelectedIndex;

        public LocalizeStringEvent BaseObjectButtonNameTxt
        {
            get => _baseObjectButtonNameTxt;
            set => SetProperty(ref _baseObjectButtonNameTxt, value, nameof(BaseObjectButtonNameTxt));
        }
        public LocalizeStringEvent StackedObjectButtonNameTxt
        {
            get => _stackedObjectButtonNameTxt;
            set => SetProperty(ref _stackedObjectButtonNameTxt, value, nameof(StackedObjectButtonNameTxt));
        }

        #endregion

        /// <summary>
        /// Commands are created before the subscription, because the mode-change handler writes to
        /// the command config that InitializeCommands creates.
        /// </summary>
        public void Initialize()
        {
            InitializeCommands();

            _selectionModel.PropertyChanged += SelectionModel_PropertyChanged;
        }

        private void InitializeCommands()
        {
            // The two select commands get no can-execute predicate, while the import command is
            // gated by Command_CanExecute_ImportFromStackingTool.
            _selectBaseObjectCommand = new DelegateCommand(Command_SelectBaseObject, null);
            _selectStackedObjectCommand = new DelegateCommand(Command_SelectStackedObject, null);
            _importFromStackingToolCommand = new DelegateCommand(Command_ImportFromStackingTool, Command_CanExecute_ImportFromStackingTool);
            // CurrentIndex on this config holds the selection mode as an int; it is cast to and
            // from ComparingSelectionType.
            _stackSelectionCommandConfig = new AresCommandConfig(Command_UpdateSelectionMode);
            _stackSelectionCommand = new AresDelegateCommand(_stackSelectionCommandConfig);
        }

        /// <summary>
        /// Mirrors the model's names into the bindable texts. A mode change resets comparing,
        /// realigns the dropdown index and cancels any pick in progress.
        /// </summary>
        private void SelectionModel_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == nameof(ComparingSelectionModel.BaseElementName))
            {
                BaseObjectNameTxt = _selectionModel.BaseElementName;
            }
            else if (propertyName == nameof(ComparingSelectionModel.StackedElementName))
            {
                StackedObjectNameTxt = _selectionModel.StackedElementName;
            }
            else if (propertyName == nameof(ComparingSelectionModel.SelectionModeType))
            {
                _comparingTool.ResetComparing();
                // This keeps the command config's index in step when the mode is changed by any
                // caller, and not only through the dropdown.
                _stackSelectionCommandConfig.CurrentIndex = (int)_selectionModel.SelectionModeType;
                DisableSelection();
            }
        }

        private void Command_ImportFromStackingTool()
        {
            ResetStackingTool(true);
        }

        /// <summary>
        /// Resets comparing and options first, then copies both models from the stacking tool. It
        /// refreshes the names and notifies the tool of the new selection. syncAction decides only
        /// whether the RPC is sent; the local work runs either way.
        /// </summary>
        public void ResetStackingTool(bool syncAction)
        {
            _comparingTool.ResetComparing();
            _comparingTool.ResetOption();
            _comparingTool.BaseElement.Model = _stackingTool.BaseElement.Model;
            _comparingTool.StackedElement.Model = _stackingTool.StackedElement.Model;
            UpdateObjectNames();
            _comparingTool.SelectionModelUpdate();

            if (syncAction) { _comparingToolSynchronisation.RPC_SendImportFromStackingTool(); }
        }

        /// <summary>
        /// Import is allowed only when the stacking tool exists and has both a base model and a
        /// stacked model.
        /// </summary>
        private bool Command_CanExecute_ImportFromStackingTool()
        {
            return _stackingTool != null && _stackingTool.BaseElement.Model != null && _stackingTool.StackedElement.Model != null;
        }

        /// <summary>
        /// A second press while a pick is active only cancels it: the label is restored, selection
        /// is disabled, and nothing is assigned.
        /// </summary>
        private void Command_SelectBaseObject()
        {
            if (_isSelectingObjectPressed)
            {
                ResetSelectingButtonText();
                DisableSelection();
                return;
            }

            // The original StringReference is saved here so that ResetSelectingButtonText can put
            // it back when the pick ends.
            _currentSelectedLocalizedStringEvent = _baseObjectButtonNameTxt;
            _currentSelectedLocalizedString = _baseObjectButtonNameTxt.StringReference;
            _currentSelectedLocalizedStringEvent.StringReference = _comparingToolsMediator.CancelSelectionNotificationText;
            _stackedObjectButtonNameTxt.RefreshString();

            _isSelectingObjectPressed = true;
            _activeElement = _comparingTool.BaseElement;
            // Picks are routed to the base element until the next select command or multi-user
            // update changes the target.
            _currentSelectedIndex = 1;

            _comparingToolsMediator.RegisterSelectionUpdates();
            _comparingToolsMediator.RegisterSelectionDelete();

            // The name text shows the localized prompt only until DisableSelection calls
            // UpdateObjectNames and writes the real names back.
            string selectObjectString = GetLocalizedUserPromptMessage();
            BaseObjectNameTxt = selectObjectString;
            EnableObjectSelection();
        }

        private void Command_SelectStackedObject()
        {
            if (_isSelectingObjectPressed)
            {
                ResetSelectingButtonText();
                DisableSelection();
                return;
            }

            // Mirrors Command_SelectBaseObject, but targets StackedElement with index 2 and
            // registers only the selection updates.
            _currentSelectedLocalizedStringEvent = _stackedObjectButtonNameTxt;
            _currentSelectedLocalizedString = _stackedObjectButtonNameTxt.StringReference;
            _currentSelectedLocalizedStringEvent.StringReference = _comparingToolsMediator.CancelSelectionNotificationText;
            _stackedObjectButtonNameTxt.RefreshString();

            _isSelectingObjectPressed = true;
            _activeElement = _comparingTool.StackedElement;
            _currentSelectedIndex = 2;

            _comparingToolsMediator.RegisterSelectionUpdates();

            string selectObjectString = GetLocalizedUserPromptMessage();
            StackedObjectNameTxt = selectObjectString;
            EnableObjectSelection();
        }

        /// <summary>
        /// The RPC is sent on every invocation, even when the mode is unchanged. A new selection
        /// mode object is built only if the chosen mode differs from the current one.
        /// </summary>
        private void Command_UpdateSelectionMode(AresCommandConfig buttonConfig)
        {
            var currentSelectionMode = (ComparingSelectionType)_stackSelectionCommandConfig.CurrentIndex;

            _comparingToolSynchronisation.RPC_SendSelectionMode(_stackSelectionCommandConfig.CurrentIndex);

            if (_selectionModel.SelectionModeType != currentSelectionMode)
            {
                var selectionMode = BaseStackSelectionMode.CreateSelectionMode(currentSelectionMode);
                _comparingTool.UpdateSelectionMode(selectionMode);
            }
        }

        /// <summary>
        /// Applies a pick made by another user: 1 targets the base element and any other id targets
        /// the stacked element. The pick then goes through the same checks as a local one.
        /// </summary>
        public void MultiUserUpdateSelection(int selectedModelId, SelectionUpdateInfo updateInfo)
        {
            if (selectedModelId == 1)
            {
                _activeElement = _comparingTool.BaseElement;
            }
            else
            {
                _activeElement = _comparingTool.StackedElement;
            }

            UpdateSelection(updateInfo);
        }

        /// <summary>
        /// Does nothing unless a select command swapped a label. The Unity object test is false
        /// both for null and for a destroyed component.
        /// </summary>
        private void ResetSelectingButtonText()
        {
            if (_currentSelectedLocalizedStringEvent)
            {
                _currentSelectedLocalizedStringEvent.StringReference = _currentSelectedLocalizedString;
                _currentSelectedLocalizedStringEvent.RefreshString();
            }
        }

        /// <summary>
        /// A null pick deselects everything and, outside hierarchy mode, continues to
        /// UpdateNewSelection, which writes null into the active element and so clears it. A
        /// non-model pick is rejected with a warning.
        /// </summary>
        public void UpdateSelection(SelectionUpdateInfo updateInfo)
        {
            _comparingTool.SelectedModel = updateInfo.SelectedModel;

            if (_comparingTool.SelectedModel == null) { _comparingToolsMediator.DeselectAllSelections(); }
            if (updateInfo.SelectedModel != null && updateInfo.SelectedModel.HierarchyTreeElementType != CalriNia.Services.HierarchyService.HierarchyTreeElementType.Model)
            {
                DisableSelection();
                _comparingToolsMediator.NotifyModelsSelectionNotSupportedWarning();
                return;
            }

            // Point-and-commit accepts only picks from the scene, while Hierarchy accepts only
            // picks from the hierarchy panel; a pick from the wrong source shows a warning. Any
            // other mode leaves the pick unapplied.
            if (_selectionModel.SelectionMode.Mode == ComparingSelectionType.PointAndCommit)
            {
                if (updateInfo.IsSelectedFromHierarchyPanel)
                {
                    DisableSelection();
                    _comparingToolsMediator.NotifyMissingPointAndCommitSelected();
                }
                else
                {
                    UpdateNewSelection();
                }
            }
            else if (_selectionModel.SelectionMode.Mode == ComparingSelectionType.Hierarchy)
            {
                if (updateInfo.IsSelectedFromHierarchyPanel)
                {
                    UpdateNewSelection();
                }
                else
                {
                    DisableSelection();
                    _comparingToolsMediator.NotifyMissingHierarchySelected();
                }
            }
        }

        /// <summary>
        /// A model already used as the base or the stacked element is rejected. This includes
        /// re-picking the element's own current model, which is treated as a duplicate.
        /// </summary>
        private void UpdateNewSelection()
        {
            var baseModel = _comparingTool.BaseElement.Model;
            var stackedModel = _comparingTool.StackedElement.Model;
            var newModel = _comparingTool.SelectedModel;

            if (newModel != null)
            {
                var isBaseDuplicate = false;
                var isStackDuplicate = false;

                if (baseModel != null) { isBaseDuplicate = baseModel.Equals(newModel); }
                if (stackedModel != null) { isStackDuplicate = stackedModel.Equals(newModel); }

                if (isBaseDuplicate || isStackDuplicate)
                {
                    _comparingToolsMediator.NotifyDuplicateSelection();
                    DisableSelection();
                    return;
                }
            }

            // _activeElement must already be set by a select command or by
            // MultiUserUpdateSelection; otherwise this assignment throws.
            _activeElement.Model = _comparingTool.SelectedModel;
            DisableSelection();

            UpdateObjectNames();
            _comparingTool.SelectionModelUpdate();
        }

        /// <summary>
        /// An element without a model shows an empty string instead of a name.
        /// </summary>
        public void UpdateObjectNames()
        {
            BaseObjectNameTxt = _comparingTool.BaseElement.Model != null ? _comparingTool.BaseElement.Model.ModelNode.name : "";
            StackedObjectNameTxt = _comparingTool.StackedElement.Model != null ? _comparingTool.StackedElement.Model.ModelNode.name : "";
        }

        private string GetLocalizedUserPromptMessage()
        {
            return _comparingToolsMediator.SelectObjectNotificationText.GetLocalizedString();
        }

        /// <summary>
        /// Ends any pick. The label is restored, the flag is cleared, point-and-commit mode gets
        /// its interaction state back, every selection is cleared, and the real names replace any
        /// prompt text.
        /// </summary>
        public void DisableSelection()
        {
            ResetSelectingButtonText();
            _isSelectingObjectPressed = false;

            switch (_selectionModel.SelectionMode.Mode)
            {
                case ComparingSelectionType.Hierarchy:
                    break;
                case ComparingSelectionType.PointAndCommit:
                    _comparingToolsMediator.UpdateInteractionState(SelectionModes.PointAndCommit);
                    break;
            }

            _comparingToolsMediator.DeselectAllSelections();
            UpdateObjectNames();
        }

        /// <summary>
        /// Only point-and-commit mode changes the interaction state here; Hierarchy mode needs no
        /// change before a pick.
        /// </summary>
        private void EnableObjectSelection()
        {
            switch (_selectionModel.SelectionMode.Mode)
            {
                case ComparingSelectionType.Hierarchy:
                    break;
                case ComparingSelectionType.PointAndCommit:
                    _comparingToolsMediator.UpdateInteractionState(SelectionModes.HierachyTreeSelectionPointAndCommit);
                    break;

            }

        }

        /// <summary>
        /// Undoes the subscription from Initialize and both mediator registrations.
        /// </summary>
        public void Destroy()
        {
            _selectionModel.PropertyChanged -= SelectionModel_PropertyChanged;
            _comparingToolsMediator.DeregisterSelectionUpdates();
            _comparingToolsMediator.DeregisterSelectionDelete();
        }
    }
}
