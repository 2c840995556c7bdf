/*
 * Exposes the compare tool's state and commands to the data-binding layer. It holds the axis,
 * reset and options commands, the toggles for the bounding box, A-to-B mode and revert, and two
 * images whose colors show which side has priority. Initialize builds the commands, registers this
 * object as a binding source and subscribes to the tool's data model, so changes in the model flow
 * back into the bound properties; Destroy undoes the registration and the subscription. The axis
 * and reset-options commands act on the tool locally and then forward the change through
 * ComparingToolSynchronisation, while the public ResetOptions is the local-only path that the
 * synchronisation handlers call.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    /// <summary>
    ///     Data binding class for compare tool elements
    /// </summary>
    public class ComparingViewModel : BindableObject
    {
        [Inject]
        private ComparingTool _comparingTool;

        [Inject]
        private ComparingToolSynchronisation _comparingToolSynchronisation;

        private readonly Color _redColor = Color.red;
        /// <summary>
        /// This is a darker green at half intensity, not Color.green.
        /// </summary>
        private readonly Color _greenColor = new Color(0, 0.5f, 0);

        private bool _isInteractable;

        private ICommand _xAxisCommand;
        private ICommand _yAxisCommand;
        private ICommand _zAxisCommand;
        private bool _enableBoundBoxCommand;
        private bool _enableAtoBMode;
        private bool _isRevert;
        private Image _aModeImage;
        private Image _bModeImage;
        private ICommand _resetComparingCommand;
        private ICommand _resetOptionsCommand;
        /// <summary>
        /// The axis configs are kept as fields because UpdateButtons changes their IsEnabled flags
        /// after the commands are built.
        /// </summary>
        private AresCommandConfig _xAxisCommandConfig;
        private AresCommandConfig _yAxisCommandConfig;
        private AresCommandConfig _zAxisCommandConfig;
        private bool _boundBoxActive;

        private ComparingModel _dataModel => _comparingTool.DataModel;


        public bool IsInteractable
        {
            get => _isInteractable;
            set => SetProperty(ref _isInteractable, value);
        }

        public ICommand XAxisCommand
        {
            get => _xAxisCommand;
            set => SetProperty(ref _xAxisCommand, value);
        }

        public ICommand YAxisCommand
        {
            get => _yAxisCommand;
            set => SetProperty(ref _yAxisCommand, value);
        }

        public ICommand ZAxisCommand
        {
            get => _zAxisCommand;
            set => SetProperty(ref _zAxisCommand, value);
        }

        public bool EnableBoundBoxCommand
        {
            get => _enableBoundBoxCommand;
            set
            {
                if (value != _enableBoundBoxCommand)
                {
                    SetProperty(ref _enableBoundBoxCommand, value);
                }
            }
        }


        public bool EnableAtoBMode
        {
            get => _enableAtoBMode;
            set
            {
                if (value != _enableAtoBMode)
                {
                    SetProperty(ref _enableAtoBMode, value);
                }
            }
        }

        /// <summary>
        /// The A and B images are recolored only when the value actually changes. Each image is
        /// skipped while it is unassigned.
        /// </summary>
        public bool IsRevert
        {
            get => _isRevert;
            set
            {
                if (value != _isRevert)
                {
                    if (AModeImage != null)
                    {
                        AModeImage.color = _isRevert ? _greenColor : _redColor;
                    }


                    if (BModeImage != null)
                    {
                        BModeImage.color = _isRevert ? _redColor : _greenColor;
                    }

                    SetProperty(ref _isRevert, value);
                }
            }
        }

        public Image AModeImage
        {
            get => _aModeImage;
            set
            {
                if (value != _aModeImage)
                {
                    SetProperty(ref _aModeImage, value);
                }
            }
        }

        public Image BModeImage
        {
            get => _bModeImage;
            set
            {
                if (value != _bModeImage)
                {
                    SetProperty(ref _bModeImage, value);
                }
            }
        }

        public ICommand ResetComparingCommand
        {
            get => _resetComparingCommand;
            set => SetProperty(ref _resetComparingCommand, value);
        }

        public ICommand ResetOptionsCommand
        {
            get => _resetOptionsCommand;
            set => SetProperty(ref _resetOptionsCommand, value);
        }

        public bool BoundBoxActive
        {
            get => _boundBoxActive;
            set => SetProperty(ref _boundBoxActive, value);
        }

        public void Initialize()
        {
            // UpdateButtons needs the three configs, so they are built before it runs and before
            // the commands that wrap them.
            EnableBoundBoxCommand = true;
            _xAxisCommandConfig = new AresCommandConfig(Command_CompareXAxisCommand,
                Command_CanExecute_Compare);
            _yAxisCommandConfig = new AresCommandConfig(Command_CompareYAxisCommand,
                Command_CanExecute_Compare);
            _zAxisCommandConfig = new AresCommandConfig(Command_CompareZAxisCommand,
                Command_CanExecute_Compare);

            UpdateButtons();

            _xAxisCommand = new AresDelegateCommand(_xAxisCommandConfig);
            _yAxisCommand = new AresDelegateCommand(_yAxisCommandConfig);
            _zAxisCommand = new AresDelegateCommand(_zAxisCommandConfig);
            _resetComparingCommand = new DelegateCommand(Command_ResetComparing, Command_CanExecute_Compare);
            _resetOptionsCommand = new DelegateCommand(Command_ResetOptions, Command_CanExecute_Compare);
            // Registering with BindingManager lets the UI bind to the properties above; Destroy
            // removes the registration.
            BindingManager.Instance.AddSource(this);
            _dataModel.PropertyChanged += DataModel_PropertyChanged;
            EnableBoundBoxCommand = true;
            // This pushes the view model's true into the model. The PropertyChanged event it
            // raises reaches DataModel_PropertyChanged, which finds the values already equal and
            // writes nothing.
            _dataModel.IsBoundingBoxVisible = EnableBoundBoxCommand;
        }

        /// <summary>
        /// Cases are matched by property-name strings, so renaming a model property silently stops
        /// its sync. Names not listed are ignored.
        /// </summary>
        private void DataModel_PropertyChanged(object sender, string propertyName)
        {
            switch (propertyName)
            {
                case "IsBoundingBoxVisible":
                    // The equality checks keep model-driven updates from writing back a value that
                    // already matches.
                    if (EnableBoundBoxCommand != _dataModel.IsBoundingBoxVisible)
                    {
                        EnableBoundBoxCommand = _dataModel.IsBoundingBoxVisible;
                    }

                    break;
                case "IsAtoBMode":
                    if (EnableAtoBMode != _dataModel.IsAtoBMode)
                    {
                        EnableAtoBMode = _dataModel.IsAtoBMode;
                    }

                    break;
                case "IsRevert":
                    if (IsRevert != _dataModel.IsRevert)
                    {
                        IsRevert = _dataModel.IsRevert;
                    }

                    break;
            }
        }

        /// <summary>
        /// Both elements are dereferenced directly, so the tool must hold non-null elements.
        /// Compare commands and the interactable state need a model on both the base and the
        /// stacked element.
        /// </summary>
        private bool Command_CanExecute_Compare()
        {
            return _comparingTool.BaseElement.Model != null
               && _comparingTool.StackedElement.Model != null;
        }

        /// <summary>
        /// IsInteractable is recomputed only when this is called; it does not track the models by
        /// itself.
        /// </summary>
        public void UpdateToggleButtons()
        {
            IsInteractable = Command_CanExecute_Compare();
        }

        private void Command_ResetComparing()
        {
            _comparingTool.ResetComparing();
        }

        /// <summary>
        /// The reset is applied locally first and then sent to the peers, which skip it when they
        /// were the issuer.
        /// </summary>
        private void Command_ResetOptions()
        {
            ResetOptions();
            _comparingToolSynchronisation.RPC_SentResetOptions();
        }

        /// <summary>
        /// This is called by the synchronisation component for remote resets and on disconnect, so
        /// it must not broadcast.
        /// </summary>
        public void ResetOptions()
        {
            _comparingTool.ResetOption();
        }


        /// <summary>
        /// Each axis command reconfigures the local tool and then sends the axis as its int value
        /// to the peers.
        /// </summary>
        private void Command_CompareXAxisCommand(AresCommandConfig obj)
        {
            var compareMode = BaseCompareClippingConfiguration.CreateCompareMode(CompareAxis.XAxis);
            CompareAxisCommand(compareMode);
            _comparingToolSynchronisation.RPC_SentCompareAxis((int)CompareAxis.XAxis);
        }

        private void Command_CompareYAxisCommand(AresCommandConfig obj)
        {
            var compareMode = BaseCompareClippingConfiguration.CreateCompareMode(CompareAxis.YAxis);
            CompareAxisCommand(compareMode);
            _comparingToolSynchronisation.RPC_SentCompareAxis((int)CompareAxis.YAxis);
        }

        private void Command_CompareZAxisCommand(AresCommandConfig obj)
        {
            var compareMode = BaseCompareClippingConfiguration.CreateCompareMode(CompareAxis.ZAxis);
            CompareAxisCommand(compareMode);
            _comparingToolSynchronisation.RPC_SentCompareAxis((int)CompareAxis.ZAxis);
        }


        public void CompareAxisCommand(BaseCompareClippingConfiguration compareAxis)
        {
            _comparingTool.UpdateClippingAxis(compareAxis, false);
            UpdateButtons();
        }

        /// <summary>
        /// Exactly one config is enabled, the one matching the model's current axis. For example,
        /// with Axis == YAxis, only the Y config has IsEnabled true.
        /// </summary>
        private void UpdateButtons()
        {
            _xAxisCommandConfig.IsEnabled = _comparingTool.DataModel.Axis == CompareAxis.XAxis;
            _yAxisCommandConfig.IsEnabled = _comparingTool.DataModel.Axis == CompareAxis.YAxis;
            _zAxisCommandConfig.IsEnabled = _comparingTool.DataModel.Axis == CompareAxis.ZAxis;
        }


        #region Logic

        public void Destroy()
        {
            // Must be paired with Initialize. Without it, the data model keeps a reference to this
            // object through the handler.
            _dataModel.PropertyChanged -= DataModel_PropertyChanged;
            BindingManager.Instance.RemoveSource(this);
        }

        #endregion
    }
}
