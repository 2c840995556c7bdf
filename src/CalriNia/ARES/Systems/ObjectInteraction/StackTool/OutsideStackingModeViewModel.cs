/*
 * Backs the seven buttons for the outside stacking modes: center, and up or down along X, Y and Z.
 * This mirrors the inside panel, but every mode object and flag refers to the Outside members. A
 * command passes its new mode object to the StackingTool through UpdateStackingMode and then sends
 * the mode type via StackToolSynchronisation. The flags are recomputed only when the shared
 * StackingModel reports a StackingModeType change. Initialize must run after injection, and
 * Destroy detaches from the model.
 */
using Peppermint.DataBinding;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class OutsideStackingModeViewModel : BindableObject
    {
        [Inject]
        private StackToolMediator _stackToolsMediator = null;

        [Inject]
        private StackToolSynchronisation _stackToolSynchronisation = null;

        /// <summary>
        /// Resolved through the mediator on every access; it throws if used before injection.
        /// </summary>
        private StackingTool _stackingTool => _stackToolsMediator.StackingTool;

        /// <summary>
        /// Read fresh on each access, so the model subscribed in Initialize has to still be the
        /// tool's DataModel when Destroy runs.
        /// </summary>
        private StackingModel _dataModel => _stackingTool.DataModel;

        /// <summary>
        /// The seven flags are mutually exclusive. All of them are false while the model holds an
        /// inside mode, because only the Outside values are compared.
        /// </summary>
        private bool _isStackModeCenter;
        public bool IsStackModeCenter
        {
            get => _isStackModeCenter;
            set => SetProperty(ref _isStackModeCenter, value);
        }

        private bool _isStackModeXUp;
        public bool IsStackModeXUp
        {
            get => _isStackModeXUp;
            set => SetProperty(ref _isStackModeXUp, value);
        }

        private bool _isStackModeXDown;
        public bool IsStackModeXDown
        {
            get => _isStackModeXDown;
            set => SetProperty(ref _isStackModeXDown, value);
        }

        private bool _isStackModeYUp;
        public bool IsStackModeYUp
        {
            get => _isStackModeYUp;
            set => SetProperty(ref _isStackModeYUp, value);
        }

        private bool _isStackModeYDown;
        public bool IsStackModeYDown
        {
            get => _isStackModeYDown;
            set => SetProperty(ref _isStackModeYDown, value);
        }

        private bool _isStackModeZUp;
        public bool IsStackModeZUp
        {
            get => _isStackModeZUp;
            set => SetProperty(ref _isStackModeZUp, value);
        }

        private bool _isStackModeZDown;
        public bool IsStackModeZDown
        {
            get => _isStackModeZDown;
            set => SetProperty(ref _isStackModeZDown, value);
        }

        #region Commands

        /// <summary>
        /// The backing fields are filled directly by InitializeCommands, so these setters and their
        /// notifications are not used during setup.
        /// </summary>
        private ICommand _stackModeCenter;
        public ICommand StackModeCenter
        {
            get
            {
                return _stackModeCenter;
            }

            set
            {
                SetProperty(ref _stackModeCenter, value);
            }
        }

        private ICommand _stackModeXUp;
        public ICommand StackModeXUp
        {
            get
            {
                return _stackModeXUp;
            }

            set
            {
                SetProperty(ref _stackModeXUp, value);
            }
        }

        private ICommand _stackModeXDown;
        public ICommand StackModeXDown
        {
            get
            {
                return _stackModeXDown;
            }

            set
            {
                SetProperty(ref _stackModeXDown, value);
            }
        }

        private ICommand _stackModeYUp;
        public ICommand StackModeYUp
        {
            get
            {
                return _stackModeYUp;
            }

            set
            {
                SetProperty(ref _stackModeYUp, value);
            }
        }

        private ICommand _stackModeYDown;
        public ICommand StackModeYDown
        {
            get
            {
                return _stackModeYDown;
            }

            set
            {
                SetProperty(ref _stackModeYDown, value);
            }
        }

        private ICommand _stackModeZUp;
        public ICommand StackModeZUp
        {
            get
            {
                return _stackModeZUp;
            }

            set
            {
                SetProperty(ref _stackModeZUp, value);
            }
        }

        private ICommand _stackModeZDown;
        public ICommand StackModeZDown
        {
            get
            {
                return _stackModeZDown;
            }

            set
            {
                SetProperty(ref _stackModeZDown, value);
            }
        }

        #endregion Commands

        /// <summary>
        /// The local update runs first and the RPC is always sent afterwards, including when
        /// UpdateStackingMode returned early for an already-active mode.
        /// </summary>
        private void Command_StackModeCenter()
        {
            var stackingMode = new OutsideStackingModeCenter();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeXUp()
        {
            var stackingMode = new OutsideStackingModeXup();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeXDown()
        {
            var stackingMode = new OutsideStackingModeXdown();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeYUp()
        {
            var stackingMode = new OutsideStackingModeYup();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeYDown()
        {
            var stackingMode = new OutsideStackingModeYdown();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeZUp()
        {
            var stackingMode = new OutsideStackingModeZup();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeZDown()
        {
            var stackingMode = new OutsideStackingModeZdown();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        /// <summary>
        /// Commands are built and the flags seeded from the model before the handler is attached,
        /// so the UI is correct without waiting for a change.
        /// </summary>
        public void Initialize()
        {
            InitializeCommands();

            UpdateProperties();

            // Changes in the DataModel are only made via commands or Synchronisation and those will update the dataModel.
            // => Read changes here and redraw internal properties to adjust the UI
            _dataModel.PropertyChanged += DataModel_PropertyChanged;
        }

        /// <summary>
        /// Ignores every property name except StackingModeType, so alignment changes on the shared
        /// model do not redraw these flags.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == nameof(_dataModel.StackingModeType))
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Example: with OutsideZUp in the model, only IsStackModeZUp is true; with InsideCenter,
        /// all seven flags here are false.
        /// </summary>
        public void UpdateProperties()
        {
            IsStackModeCenter = _dataModel.StackingModeType == StackingModeType.OutsideCenter;
            IsStackModeXUp = _dataModel.StackingModeType == StackingModeType.OutsideXUp;
            IsStackModeXDown = _dataModel.StackingModeType == StackingModeType.OutsideXDown;
            IsStackModeYUp = _dataModel.StackingModeType == StackingModeType.OutsideYUp;
            IsStackModeYDown = _dataModel.StackingModeType == StackingModeType.OutsideYDown;
            IsStackModeZUp = _dataModel.StackingModeType == StackingModeType.OutsideZUp;
            IsStackModeZDown = _dataModel.StackingModeType == StackingModeType.OutsideZDown;
        }

        /// <summary>
        /// Each field receives a DelegateCommand around one parameterless callback; SetProperty is
        /// bypassed, so nothing is notified.
        /// </summary>
        private void InitializeCommands()
        {
            _stackModeCenter = new DelegateCommand(Command_StackModeCenter);
            _stackModeXUp = new DelegateCommand(Command_StackModeXUp);
            _stackModeXDown = new DelegateCommand(Command_StackModeXDown);
            _stackModeYUp = new DelegateCommand(Command_StackModeYUp);
            _stackModeYDown = new DelegateCommand(Command_StackModeYDown);
            _stackModeZUp = new DelegateCommand(Command_StackModeZUp);
            _stackModeZDown = new DelegateCommand(Command_StackModeZDown);
        }

        /// <summary>
        /// The comparison with the model's current type makes reselecting the active mode a no-op
        /// on the local side. The tool is still updated when no stack exists; applying needs both
        /// models.
        /// </summary>
        public void UpdateStackingMode(BaseStackingMode newStackingMode)
        {
            // Skip when the selected mode is already active
            if (newStackingMode.Mode == _dataModel.StackingModeType)
                return;

            // Update detached => will trigger PropertyChanged callback and update the UI 
            _stackingTool.UpdateStackingMode(newStackingMode);

            // Don't apply when there is no stack
            if (_stackingTool.BaseModel != null && _stackingTool.StackedModel != null)
                _stackingTool.ApplyStackingMode();
        }

        /// <summary>
        /// Has to run against the same DataModel that Initialize subscribed to, or the handler
        /// stays attached to that model.
        /// </summary>
        public void Destroy()
        {
            _dataModel.PropertyChanged -= DataModel_PropertyChanged;
        }
    }
}
