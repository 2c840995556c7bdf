/*
 * Backs the stacking panel with bindable bounding-box visibility and two reset commands, and
 * mirrors local actions to other users through StackToolSynchronisation RPCs. The tool, its data
 * model and the child view models are reached through the injected mediator each time they are
 * read. Initialize must run first: it builds the commands, subscribes to the data model's change
 * event and sets visibility to true, and Destroy removes the subscription. Visibility syncs both
 * ways: the setter drives the tool and the RPC, and data-model changes are copied back through the
 * setter.
 */
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using Peppermint.DataBinding;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class StackingPanelViewModel : BindableObject
    {
        [Inject] private StackToolMediator _stackToolsMediator;
        [Inject] private StackToolSynchronisation _stackToolSynchronisation;

        private bool _isBoundingBoxVisible;

        private ICommand _resetUiCommand;
        private ICommand _resetStackingCommand;

        /// <summary>
        /// These are expression-bodied, so they always follow the mediator's current objects
        /// instead of caching them.
        /// </summary>
        private AlignmentViewModel _alignViewModel => _stackToolsMediator.AlignViewModel;
        private InsideStackingModeViewModel _insideStackModeViewModel => _stackToolsMediator.InsideStackingInsideModeViewModel;
        private OutsideStackingModeViewModel _outsideStackModeViewModel => _stackToolsMediator.OutsideStackingInsideModeViewModel;

        private StackingTool _stackingTool => _stackToolsMediator.StackingTool;
        private StackingModel _dataModel => _stackingTool.DataModel;

        public bool IsBoundingBoxVisible
        {
            get => _isBoundingBoxVisible;
            set
            {
                // Only a real change calls the tool and sends the RPC. This also stops the
                // write-back from DataModel_PropertyChanged from repeating them.
                if (value != _isBoundingBoxVisible)
                {
                    SetProperty(ref _isBoundingBoxVisible, value);

                    _stackingTool.ToggleBoundingBoxVisibility();
                    // Runs after SetProperty, so the broadcast carries the new value.
                    _stackToolSynchronisation.RPC_EnableStack(_isBoundingBoxVisible);
                }
            }
        }

        public ICommand ResetUiCommand
        {
            get => _resetUiCommand;
            // InitializeCommands writes the backing fields directly, so creating the commands
            // raises no change notification.
            set => SetProperty(ref _resetUiCommand, value);
        }

        public ICommand ResetStackingCommand
        {
            get => _resetStackingCommand;
            set => SetProperty(ref _resetStackingCommand, value);
        }

        public void Initialize()
        {
            InitializeCommands();

            // Because the field starts false, setting it to true runs the setter fully: the tool
            // toggles and RPC_EnableStack(true) is sent.
            _dataModel.PropertyChanged += DataModel_PropertyChanged;

            //Set default values

            IsBoundingBoxVisible = true;
            // Pushes the default into the data model. If that raises a change event, the handler
            // finds the values equal and does nothing.
            _dataModel.IsBoundingBoxVisible = IsBoundingBoxVisible;
        }

        private void DataModel_PropertyChanged(object sender, string propertyName)
        {
            // Only visibility is mirrored, and the equality check keeps the setter from running
            // for unchanged values.
            if(propertyName == nameof(_dataModel.IsBoundingBoxVisible))
            {
                if(IsBoundingBoxVisible != _dataModel.IsBoundingBoxVisible)
                {
                    IsBoundingBoxVisible = _dataModel.IsBoundingBoxVisible;
                }
            }
        }

        private void InitializeCommands()
        {
            _resetStackingCommand = new DelegateCommand(Command_ResetStacking);
            _resetUiCommand = new DelegateCommand(Command_ResetUi);
        }

        /// <summary>
        /// The command handlers do the local reset and then broadcast it. The public Reset methods
        /// carry only the local work, with no RPC.
        /// </summary>
        private void Command_ResetStacking()
        {
            ResetStacking();
            _stackToolSynchronisation.RPC_ResetStack();
        }

        private void Command_ResetUi()
        {
            ResetUiStacking();
            _stackToolSynchronisation.RPC_ResetUi();
        }

        /// <summary>
        /// Resets the model transforms and stacking mode, refreshes the child view models, then
        /// drops the mediator's selection-delete registration.
        /// </summary>
        public void ResetStacking()
        {
            _stackingTool.ResetTransform();
            _stackingTool.ResetStackingMode();

            UpdateProperties();
            _stackToolsMediator.DeregisterSelectionDelete();
        }

        /// <summary>
        /// Differs from ResetStacking by resetting the bounding boxes and the mediator's UI instead
        /// of the transforms.
        /// </summary>
        public void ResetUiStacking()
        {

            _stackingTool.ResetBoundingBoxes();
            _stackingTool.ResetStackingMode();
            _stackToolsMediator.ResetUi();

            UpdateProperties();
            _stackToolsMediator.DeregisterSelectionDelete();
        }

        private void UpdateProperties()
        {
            _insideStackModeViewModel.UpdateProperties();
            _outsideStackModeViewModel.UpdateProperties();
            _alignViewModel.UpdateProperties();
        }

        public void Destroy()
        {
            // Must pair with Initialize, or the data model keeps calling into this view model.
            _dataModel.PropertyChanged -= DataModel_PropertyChanged;
        }
    }
}
