/*
 * Exposes the annotation tool buttons to data binding, with one command per drawing mode and one
 * boolean per mode marking the selected button. Running a command writes the mode into the shared
 * AnnotationManager, then rebuilds every flag from the manager, so the flags always follow the
 * manager. Each rebuild also turns the thickness controls on or off and records the mode in
 * ToolsUiAnnotationMode, which AnnotationPanel copies back into the manager when the tools UI is
 * enabled again. Start builds the commands and registers this object as a binding source, and
 * OnDestroy unregisters it.
 */
using Peppermint.DataBinding;
using Zenject;


namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationViewModel : BindableMonoBehaviour
    {
        /// <summary>
        /// Read through the mediator on each access, so the mediator must be injected before any
        /// command, guard or refresh runs.
        /// </summary>
        private AnnotationToolSettingsViewModel _annotationToolSettingsViewModel => _annotationMediator.AnnotationToolSettingsViewModel;
        /// <summary>
        /// Starts as FreeDraw2D, and Start's first refresh overwrites it with the manager's mode.
        /// </summary>
        public AnnotationMode ToolsUiAnnotationMode { get; private set; } = AnnotationMode.FreeDraw2D;


        [Inject] private AnnotationManager _annotationManager;
        [Inject] private AnnotationMediator _annotationMediator;

        #region Delegates

        private ICommand _freeDraw2DMode;

        public ICommand FreeDraw2DMode
        {
            get => _freeDraw2DMode;
            set => SetProperty(ref _freeDraw2DMode, value);
        }

        private ICommand _freeDraw3DMode;

        public ICommand FreeDraw3DMode
        {
            get => _freeDraw3DMode;
            set => SetProperty(ref _freeDraw3DMode, value);
        }

        private ICommand _lineDrawMode;

        public ICommand LineDrawMode
        {
            get => _lineDrawMode;
            set => SetProperty(ref _lineDrawMode, value);
        }

        private ICommand _arrowDrawMode;

        public ICommand ArrowDrawMode
        {
            get => _arrowDrawMode;
            set => SetProperty(ref _arrowDrawMode, value);
        }

        private ICommand _circleDrawMode;

        public ICommand CircleDrawMode
        {
            get => _circleDrawMode;
            set => SetProperty(ref _circleDrawMode, value);
        }

        private ICommand _squareDrawMode;

        public ICommand SquareDrawMode
        {
            get => _squareDrawMode;
            set => SetProperty(ref _squareDrawMode, value);
        }

        private ICommand _stampsNotationMode;

        public ICommand StampsNotationMode
        {
            get => _stampsNotationMode;
            set => SetProperty(ref _stampsNotationMode, value);
        }

        private ICommand _declineNotationMode;

        public ICommand DeclineNotationMode
        {
            get => _declineNotationMode;
            set => SetProperty(ref _declineNotationMode, value);
        }

        private ICommand _textBoxNotationMode;

        public ICommand TextBoxNotationMode
        {
            get => _textBoxNotationMode;
            set => SetProperty(ref _textBoxNotationMode, value);
        }
        #endregion

        #region Bindings

        /// <summary>
        /// Each Is...Mode flag goes through SetProperty, so the selected-button visuals update as
        /// soon as a refresh assigns it.
        /// </summary>
        private bool _isFreeDraw2DMode;

        public bool IsFreeDraw2DMode
        {
            get => _isFreeDraw2DMode;
            set => SetProperty(ref _isFreeDraw2DMode, value);
        }

        private bool _isFreeDraw3DMode;

        public bool IsFreeDraw3DMode
        {
            get => _isFreeDraw3DMode;
            set => SetProperty(ref _isFreeDraw3DMode, value);
        }

        private bool _isLineDrawMode;

        public bool IsLineDrawMode
        {
            get => _isLineDrawMode;
            set => SetProperty(ref _isLineDrawMode, value);
        }

        private bool _isArrowDrawMode;

        public bool IsArrowDrawMode
        {
            get => _isArrowDrawMode;
            set => SetProperty(ref _isArrowDrawMode, value);
        }

        private bool _isCircleDrawMode;

        public bool IsCircleDrawMode
        {
            get => _isCircleDrawMode;
            set => SetProperty(ref _isCircleDrawMode, value);
        }

        private bool _isSquareDrawMode;

        public bool IsSquareDrawMode
        {
            get => _isSquareDrawMode;
            set => SetProperty(ref _isSquareDrawMode, value);
        }

        private bool _isDeclineNotationMode;

        public bool IsDeclineNotationMode
        {
            get => _isDeclineNotationMode;
            set => SetProperty(ref _isDeclineNotationMode, value);
        }

        private bool _isTextBoxNotationMode;

        public bool IsTextBoxNotationMode
        {
            get => _isTextBoxNotationMode;
            set => SetProperty(ref _isTextBoxNotationMode, value);
        }

        private bool _isStampsNotationMode;

        public bool IsStampsNotationMode
        {
            get => _isStampsNotationMode;
            set => SetProperty(ref _isStampsNotationMode, value);
        }

        #endregion

        /// <summary>
        /// The flags are refreshed first so they match the manager's mode before the view is bound.
        /// </summary>
        private void Start()
        {
            UpdateAnnotationModes();

            // The commands are stored in the backing fields directly, which skips SetProperty and
            // its change notification. All of them exist before AddSource registers this object
            // under the name "AnnotationViewModel".
            _freeDraw3DMode = new DelegateCommand(Command_FreeDraw3dMode, CanExecute_AnnotationMode);
            _freeDraw2DMode = new DelegateCommand(Command_FreeDraw2dMode, CanExecute_AnnotationMode);
            _lineDrawMode = new DelegateCommand(Command_LineDrawMode, CanExecute_AnnotationMode);
            _arrowDrawMode = new DelegateCommand(Command_ArrowDrawMode, CanExecute_AnnotationMode);
            _circleDrawMode = new DelegateCommand(Command_CircleDrawMode, CanExecute_AnnotationMode);
            _squareDrawMode = new DelegateCommand(Command_SquareMode, CanExecute_AnnotationMode);
            _stampsNotationMode = new DelegateCommand(Command_StampsNotationMode, CanExecute_AnnotationMode);
            _textBoxNotationMode = new DelegateCommand(Command_TextNotationMode, CanExecute_AnnotationMode);

            BindingManager.Instance.AddSource(this, "AnnotationViewModel");
        }

        /// <summary>
        /// One guard for every command: a mode button runs only while the tool settings report
        /// annotation as active.
        /// </summary>
        private bool CanExecute_AnnotationMode()
        {
            return _annotationToolSettingsViewModel.IsAnnotationActive;
        }

        /// <summary>
        /// Every command handler takes the same two steps: write the mode into the manager, then
        /// refresh the flags so the bound buttons show it.
        /// </summary>
        private void Command_FreeDraw3dMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.FreeDraw3D;
            UpdateAnnotationModes();
        }

        private void Command_FreeDraw2dMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.FreeDraw2D;
            UpdateAnnotationModes();
        }

        private void Command_LineDrawMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.LineDraw;
            UpdateAnnotationModes();
        }

        private void Command_ArrowDrawMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.ArrowDraw;
            UpdateAnnotationModes();
        }

        private void Command_CircleDrawMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.CircleDraw;
            UpdateAnnotationModes();
        }

        private void Command_SquareMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.SquareDraw;
            UpdateAnnotationModes();
        }

        private void Command_StampsNotationMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.StampsNotation;
            UpdateAnnotationModes();
        }

        private void Command_TextNotationMode()
        {
            _annotationManager.CurrentAnnotationMode = AnnotationMode.TextBoxNotation;
            UpdateAnnotationModes();
        }

        /// <summary>
        /// Each flag compares against the manager's mode, so at most one of these eight is true.
        /// For CircleDraw, IsCircleDrawMode becomes true and the other seven false.
        /// </summary>
        private void UpdateAnnotationModes()
        {
            IsFreeDraw3DMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.FreeDraw3D;
            IsFreeDraw2DMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.FreeDraw2D;
            IsLineDrawMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.LineDraw;
            IsArrowDrawMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.ArrowDraw;
            IsSquareDrawMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.SquareDraw;
            IsCircleDrawMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.CircleDraw;
            IsStampsNotationMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.StampsNotation;
            IsTextBoxNotationMode = _annotationManager.CurrentAnnotationMode == AnnotationMode.TextBoxNotation;
            // This call must come after the flag assignments because it reads IsStampsNotationMode
            // and IsTextBoxNotationMode.
            UpdateThicknessUI();

            // Recorded last so AnnotationPanel can later restore this mode to the manager.
            ToolsUiAnnotationMode = _annotationManager.CurrentAnnotationMode;
        }

        /// <summary>
        /// Stamps and text boxes take no thickness, so the thickness control is disabled for them.
        /// It is enabled for every other mode, including any mode without a flag here.
        /// </summary>
        private void UpdateThicknessUI()
        {
            if (IsStampsNotationMode || IsTextBoxNotationMode)
            {
                _annotationToolSettingsViewModel.EnabledOrDisabledThicknessUI(false);
                return;
            }

            _annotationToolSettingsViewModel.EnabledOrDisabledThicknessUI(true);
        }

        /// <summary>
        /// Unregisters from the binding manager so no binding keeps pointing at this destroyed
        /// object.
        /// </summary>
        private void OnDestroy()
        {
            BindingManager.Instance.RemoveSource(this);
        }
    }
}
