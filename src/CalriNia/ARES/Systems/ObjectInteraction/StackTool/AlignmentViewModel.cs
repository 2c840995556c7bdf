/*
 * Drives the stacking tool's alignment buttons. Six bool flags mirror which vertical alignment
 * (center, up, down) and which horizontal alignment (center, left, right) the shared StackingModel
 * holds, and six commands change it. Each command builds the matching mode object and hands it to
 * the StackingTool reached through the injected mediator. The stack is re-applied when both a base
 * and a stacked model exist, and the mode is then sent through StackToolSynchronisation. The
 * commands never set the flags directly; the flags are redrawn from the model's PropertyChanged
 * notification. Initialize must run after injection and before any command is used, and Destroy
 * detaches the handler.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using Peppermint.DataBinding;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
    public class AlignmentViewModel : BindableObject
    {
        [Inject]
        private StackToolMediator _stackToolsMediator = null;

        [Inject]
        private StackToolSynchronisation _stackToolSynchronisation = null;

        /// <summary>
        /// Resolved on every access, so this follows whatever StackingTool the mediator holds at
        /// that moment; reading it before injection fills the mediator field throws a
        /// NullReferenceException.
        /// </summary>
        private StackingTool _stackingTool => _stackToolsMediator.StackingTool;


        /// <summary>
        /// Also resolved per access. Initialize subscribes to the model current at that call and
        /// Destroy unsubscribes from the model current at its call, so the tool's DataModel has to
        /// stay the same object between the two.
        /// </summary>
        private StackingModel _dataModel => _stackingTool.DataModel;

        /// <summary>
        /// At most one of the three vertical flags is true at a time, because UpdateProperties sets
        /// each of them from an equality test against the same VerticalAlignmentType value.
        /// </summary>
        private bool _isVerticalCenter;
        public bool IsVerticalCenter
        {
            get => _isVerticalCenter;
            set
            {
                SetProperty(ref _isVerticalCenter, value);
            }
        }

        private bool _isVerticalUp;
        public bool IsVerticalUp
        {
            get => _isVerticalUp;
            set
            {
                SetProperty(ref _isVerticalUp, value);
            }
        }

        private bool _isVerticalDown;
        public bool IsVerticalDown
        {
            get => _isVerticalDown;
            set
            {
                SetProperty(ref _isVerticalDown, value);
            }
        }

        /// <summary>
        /// The three horizontal flags follow the same rule against HorizontalAlignmentType,
        /// independently of the vertical ones, so one vertical and one horizontal flag can be true
        /// together.
        /// </summary>
        private bool _isHorizontalCenter;
        public bool IsHorizontalCenter
        {
            get => _isHorizontalCenter;
            set
            {
                SetProperty(ref _isHorizontalCenter, value);
            }
        }

        private bool _isHorizontalLeft;
        public bool IsHorizontalLeft
        {
            get => _isHorizontalLeft;
            set
            {
                SetProperty(ref _isHorizontalLeft, value);
            }
        }

        private bool _isHorizontalRight;
        public bool IsHorizontalRight
        {
            get => _isHorizontalRight;
            set
            {
                SetProperty(ref _isHorizontalRight, value);
            }
        }

        #region Commands

        /// <summary>
        /// The command setters go through SetProperty, but InitializeCommands writes the backing
        /// fields directly, so creating the commands sends no change notification.
        /// </summary>
        private ICommand _alignVerticalCenterCommand;
        public ICommand AlignVerticalCenterCommand
        {
            get
            {
                return _alignVerticalCenterCommand;
            }

            set
            {
                SetProperty(ref _alignVerticalCenterCommand, value);
            }
        }

        private ICommand _alignVerticalUpCommand;
        public ICommand AlignVerticalUpCommand
        {
            get
            {
                return _alignVerticalUpCommand;
            }

            set
            {
                SetProperty(ref _alignVerticalUpCommand, value);
            }
        }

        /// <summary>
        /// Unlike the other five commands, this one is an IAresCommand built from an
        /// AresCommandConfig, and its callback takes that config type as a parameter.
        /// </summary>
        private IAresCommand _alignVerticalDownCommand;
        public IAresCommand AlignVerticalDownCommand
        {
            get
            {
                return _alignVerticalDownCommand;
            }

            set
            {
                SetProperty(ref _alignVerticalDownCommand, value);
            }
        }

        private ICommand _alignHorizontalCenterCommand;
        public ICommand AlignHorizontalCenterCommand
        {
            get
            {
                return _alignHorizontalCenterCommand;
            }

            set
            {
                SetProperty(ref _alignHorizontalCenterCommand, value);
            }
        }

        private ICommand _alignHorizontalLeftCommand;
        public ICommand AlignHorizontalLeftCommand
        {
            get
            {
                return _alignHorizontalLeftCommand;
            }

            set
            {
                SetProperty(ref _alignHorizontalLeftCommand, value);
            }
        }

        private ICommand _alignHorizontalRightCommand;
        public ICommand AlignHorizontalRightCommand
        {
            get
            {
                return _alignHorizontalRightCommand;
            }

            set
            {
                SetProperty(ref _alignHorizontalRightCommand, value);
            }
        }
        #endregion

        /// <summary>
        /// Commands are created first and the flags are seeded from the current model, so the UI
        /// starts correct even before any change event arrives; the handler is attached last.
        /// </summary>
        public void Initialize()
        {
            InitializeCommands();

            UpdateProperties();

            // Changes in the DataModel are only made via commands or Synchronisation and those will update the dataModel.
            // => Read changes here and redraw internal properties to adjust the UI
            _dataModel.PropertyChanged += DataModel_PropertyChanged;
        }

        private AresCommandConfig _commandConfig;

        private void InitializeCommands()
        {
            _alignVerticalCenterCommand = new DelegateCommand(Command_AlignVerticalCenter);
            _alignVerticalUpCommand = new DelegateCommand(Command_AlignVerticalUp);

            _commandConfig = new AresCommandConfig(Command_AlignVerticalDown);
            _alignVerticalDownCommand = new AresDelegateCommand(_commandConfig);

            _alignHorizontalCenterCommand = new DelegateCommand(Command_AlignHorizontalCenter);
            _alignHorizontalLeftCommand = new DelegateCommand(Command_AlignHorizontalLeft);
            _alignHorizontalRightCommand = new DelegateCommand(Command_AlignHorizontalRight);
        }

        /// <summary>
        /// Only the two alignment property names trigger a redraw; StackingModeType or
        /// IsBoundingBoxVisible changes on the same model are ignored here. Example: when
        /// HorizontalAlignmentType becomes Left, IsHorizontalLeft turns true and IsHorizontalCenter
        /// and IsHorizontalRight turn false.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, string propertyName)
        {
            if (propertyName == nameof(_dataModel.VerticalAlignmentType) ||
                propertyName == nameof(_dataModel.HorizontalAlignmentType))
            {
                UpdateProperties();
            }
        }

        /// <summary>
        /// Recomputes all six flags from the model on every call and is public, so a caller can
        /// force a redraw. If a type value matches none of the listed members, all three flags of
        /// that axis end up false.
        /// </summary>
        public void UpdateProperties()
        {
            IsVerticalCenter = _dataModel.VerticalAlignmentType == VerticalStackAlignmentType.Center;
            IsVerticalUp = _dataModel.VerticalAlignmentType == VerticalStackAlignmentType.Up;
            IsVerticalDown = _dataModel.VerticalAlignmentType == VerticalStackAlignmentType.Down;

            IsHorizontalCenter = _dataModel.HorizontalAlignmentType == HorizontalAlignmentType.Center;
            IsHorizontalLeft = _dataModel.HorizontalAlignmentType == HorizontalAlignmentType.Left;
            IsHorizontalRight = _dataModel.HorizontalAlignmentType == HorizontalAlignmentType.Right;
        }

        #region AlignmentCommands

        /// <summary>
        /// The RPC is sent after the local update, and it is sent even when
        /// UpdateHorizontalAlignmentMode returned early because this mode was already active.
        /// </summary>
        private void Command_AlignHorizontalCenter()
        {
            var alignmentMode = new HorAlignmentModeCenter();
            UpdateHorizontalAlignmentMode(alignmentMode);
            _stackToolSynchronisation.RPC_HorizontalAlignmentMode(alignmentMode.Mode);
        }

        private void Command_AlignHorizontalLeft()
        {
            var alignmentMode = new HorAlignmentModeLeft();
            UpdateHorizontalAlignmentMode(alignmentMode);
            _stackToolSynchronisation.RPC_HorizontalAlignmentMode(alignmentMode.Mode);
        }

        private void Command_AlignHorizontalRight()
        {
            var alignmentMode = new HorAlignmentModeRight();
            UpdateHorizontalAlignmentMode(alignmentMode);
            _stackToolSynchronisation.RPC_HorizontalAlignmentMode(alignmentMode.Mode);
        }

        /// <summary>
        /// The vertical commands follow the same order as the horizontal ones: update the local
        /// tool first, then send the mode's type through synchronisation.
        /// </summary>
        private void Command_AlignVerticalCenter()
        {
            var alignMode = new VerticalAlignModeCenter();
            UpdateVerticalAlignmentMode(alignMode);
            _stackToolSynchronisation.RPC_VerticalAlignMode(alignMode.Mode);
        }

        private void Command_AlignVerticalUp()
        {
            var alignMode = new VerticalAlignModeUp();
            UpdateVerticalAlignmentMode(alignMode);
            _stackToolSynchronisation.RPC_VerticalAlignMode(alignMode.Mode);
        }

        private void Command_AlignVerticalDown(AresCommandConfig obj)
        {
            var alignMode = new VerticalAlignModeDown();
            UpdateVerticalAlignmentMode(alignMode);
            _stackToolSynchronisation.RPC_VerticalAlignMode(alignMode.Mode);
        }

        /// <summary>
        /// This path has no already-active check, so choosing the current vertical mode still calls
        /// the tool and re-applies an existing stack.
        /// </summary>
        public void UpdateVerticalAlignmentMode(BaseVerticalAlignMode verticalAlignment)
        {
            // Update detached
            _stackingTool.UpdateVerticalAlignmentMode(verticalAlignment);

            // Don't apply when there is no stack
            if (_stackingTool.BaseModel != null && _stackingTool.StackedModel != null)
                _stackingTool.ApplyStackingMode();
        }

        /// <summary>
        /// Returns before touching the tool when the requested horizontal type equals the model's
        /// current one, so clicking the active button neither updates the tool nor re-applies the
        /// stack.
        /// </summary>
        public void UpdateHorizontalAlignmentMode(BaseHorAlignmentMode horizontalAlignment)
        {
            if (horizontalAlignment.Mode == _dataModel.HorizontalAlignmentType)
                return;

            _stackingTool.UpdateHorizontalAlignmentMode(horizontalAlignment);

            // Don't apply when there is no stack
            if (_stackingTool.BaseModel != null && _stackingTool.StackedModel != null)
                _stackingTool.ApplyStackingMode();
        }
        #endregion


        /// <summary>
        /// Must be called while the tool holds the same DataModel that Initialize subscribed to;
        /// otherwise that model keeps its reference to this handler.
        /// </summary>
        public void Destroy()
        {
            _dataModel.PropertyChanged -= DataModel_PropertyChanged;
        }
    }
}
