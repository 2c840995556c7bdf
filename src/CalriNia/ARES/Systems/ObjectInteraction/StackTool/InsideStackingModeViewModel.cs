/*
 * Backs the seven buttons for the inside stacking modes: center, and up or down along X, Y and Z.
 * Each command creates the matching inside mode object and passes it through UpdateStackingMode to
 * the StackingTool obtained from the injected mediator. It then sends the mode's type with
 * StackToolSynchronisation. Seven bool flags show which inside mode the shared StackingModel
 * holds, and they are refreshed only from the model's StackingModeType notification. Initialize
 * must run after injection, and Destroy removes the subscription.
 */
using Peppermint.DataBinding;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class InsideStackingModeViewModel : BindableObject
    {
        [Inject]
        private StackToolMediator _stackToolsMediator = null;

        [Inject]
        private StackToolSynchronisation _stackToolSynchronisation = null;

        /// <summary>
        /// Looked up through the mediator on each access rather than cached, so it always reflects
        /// the mediator's current tool.
        /// </summary>
        private StackingTool _stackingTool => _stackToolsMediator.StackingTool;

        /// <summary>
        /// Each access reads the current tool's DataModel; Initialize and Destroy must therefore
        /// see the same model object for the unsubscribe to match.
        /// </summary>
        private StackingModel _dataModel => _stackingTool.DataModel;

        /// <summary>
        /// The seven flags are mutually exclusive. All seven are false while the model holds any
        /// mode outside this inside set, so this panel then shows no selection.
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
        /// The setters use SetProperty, but InitializeCommands assigns the backing fields directly,
        /// so no command change is announced when they are created.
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
        /// The RPC goes out after the local update and is sent even when UpdateStackingMode skipped
        /// because the mode was already active.
        /// </summary>
        private void Command_StackModeCenter()
        {
            var stackingMode = new InsideStackingModeCenter();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeXUp()
        {
            var stackingMode = new InsideStackingModeXup();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeXDown()
        {
            var stackingMode = new InsideStackingModeXdown();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeYUp()
        {
            var stackingMode = new InsideStackingModeYup();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeYDown()
        {
            var stackingMode = new InsideStackingModeYdown();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeZUp()
        {
            var stackingMode = new InsideStackingModeZup();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        private void Command_StackModeZDown()
        {
            var stackingMode = new InsideStackingModeZdown();
            UpdateStackingMode(stackingMode);

            _stackToolSynchronisation.RPC_SendStackMode(stackingMode.Mode);
        }

        /// <summary>
        /// Commands are created before anything can invoke them, and the flags are seeded before
        /// subscribing, so the initial state does not depend on a change event.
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
        /// Only StackingModeType changes matter here; alignment or bounding-box changes raised by
        /// the same model leave these flags untouched.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == nameof(_dataModel.StackingModeType))
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Example: if the model holds InsideYDown, only IsStackModeYDown is true; if it holds any
        /// outside value, every flag here is false.
        /// </summary>
        public void UpdateProperties()
        {
            IsStackModeCenter = _dataModel.StackingModeType == StackingModeType.InsideCenter;
            IsStackModeXUp = _dataModel.StackingModeType == StackingModeType.InsideXUp;
            IsStackModeXDown = _dataModel.StackingModeType == StackingModeType.InsideXDown;
            IsStackModeYUp = _dataModel.StackingModeType == StackingModeType.InsideYUp;
            IsStackModeYDown = _dataModel.StackingModeType == StackingModeType.InsideYDown;
            IsStackModeZUp = _dataModel.StackingModeType == StackingModeType.InsideZUp;
            IsStackModeZDown = _dataModel.StackingModeType == StackingModeType.InsideZDown;
        }

        /// <summary>
        /// Each command wraps a parameterless callback defined above; assigning the fields bypasses
        /// SetProperty.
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
        /// A second click on the active button does nothing locally, because of the comparison with
        /// the model's current type. Otherwise the tool is updated even when no stack exists.
        /// </summary>
        public void UpdateStackingMode(BaseStackingMode newStackingMode)
        {
            // Skip when the selected mode is already active
            if (newStackingMode.Mode == _dataModel.StackingModeType)
                return;

            // Update detached
            _stackingTool.UpdateStackingMode(newStackingMode);

            // Don't apply when there is no stack
            if (_stackingTool.BaseModel != null && _stackingTool.StackedModel != null)
                _stackingTool.ApplyStackingMode();
        }

        /// <summary>
        /// Unsubscribes from the tool's current DataModel, which has to be the same model that
        /// Initialize subscribed to.
        /// </summary>
        public void Destroy()
        {
            _dataModel.PropertyChanged -= DataModel_PropertyChanged;
        }
    }
}
