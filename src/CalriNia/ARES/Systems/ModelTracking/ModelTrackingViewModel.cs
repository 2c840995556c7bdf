/*
 * Presents VisionLib model-tracking state and commands to the data-bound GUI as a ScriptableObject
 * view model. Zenject calls Inject, which stores the data model and the controller, subscribes to
 * the data model's PropertyChanged and then builds the commands in AttachDataBinding, so every
 * command is null until injection has run. Changes in the data model are copied into the matching
 * properties here by name. UseKeepUpright and TrackAllModels also write back to the data model
 * when their values differ. The commands forward to the controller, and their can-execute checks
 * read the mirrored flags.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using Peppermint.DataBinding;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;


namespace CalriNia.ARES.Systems.ModelTracking
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/ModelTrackingViewModel")]
    public class ModelTrackingViewModel : SerializedBindableScriptableObject
    {
        /// <summary>
        /// Set only by Inject and null before it, which is why the write-back setters test it
        /// first.
        /// </summary>
        private VisionLibDTrackingDataModel _visionLibDTrackingDataModel;
        private VisionLibTrackingController _visionLibTrackingController;

        /// <summary>
        /// Copies of data model values, kept current by VisionLibDTrackingDataModel_PropertyChanged
        /// rather than read on demand.
        /// </summary>
        private bool _isTrackingRunning;
        private bool _isGuiOpen;
        private bool _trackingLicenseAvailable;
        private ModelTrackingState _trackingState;
        private bool _trackAllModels;
        private bool _useKeepUpright;


        private ICommand _setInitPose;
        private ICommand _confirmTracking;
        private ICommand _resetTracking;
        private ICommand _openGui;
        private ICommand _closeGui;


        [Inject]
        public void Inject(VisionLibDTrackingDataModel visionLibDTrackingDataModel,
                            VisionLibTrackingController visionLibTrackingController)
        {
            _visionLibDTrackingDataModel = visionLibDTrackingDataModel;
            _visionLibTrackingController = visionLibTrackingController;

            _visionLibDTrackingDataModel.PropertyChanged += VisionLibDTrackingDataModel_PropertyChanged;

            AttachDataBinding();
        }

      
        /// <summary>
        /// Puts the mirrored flags back to defaults and builds the commands. Values are not pulled
        /// from the data model here, so each mirrored flag keeps its default until the data model
        /// raises a change for it.
        /// </summary>
        private void AttachDataBinding()
        {
            IsTrackingRunning = false;
            IsGuiOpen = false;
            TrackingState = ModelTrackingState.None;

            // OpenGui can only run while a license is available and the data model reports at
            // least one tracking property enabled (see CanOpenUI).
            OpenGui = new DelegateCommand(() => _visionLibTrackingController.OpenGui(true),
                                () => CanOpenUI(),
                                null);

            // CloseGui calls the same controller method with false and is gated only on the
            // license flag.
            CloseGui = new DelegateCommand(() => _visionLibTrackingController.OpenGui(false),
                                () => TrackingLicenseAvailable,
                                null);


            // SetInitPose is allowed only while tracking is stopped, and ResetTracking and
            // ConfirmTracking only while it runs, so at any time either the first command or the
            // other two can execute.
            SetInitPose = new DelegateCommand(Command_InitializeAndTrack,
                                () => IsTrackingRunning == false,
                                _visionLibTrackingController);

            ResetTracking = new DelegateCommand(Command_ResetTracking,
                                () => IsTrackingRunning == true,
                                _visionLibTrackingController);

            ConfirmTracking = new DelegateCommand(Command_ConfirmTracking,
                                () => IsTrackingRunning == true,
                                _visionLibTrackingController);

            // Assigning through the property and not the field also pushes false into the data
            // model whenever its current value differs, so injection overrides whatever the data
            // model held.
            UseKeepUpright = false;

            TrackAllModels = false;

        }

        /// <summary>
        /// Puts the flags back to defaults and sets every command to null; the PropertyChanged
        /// subscription made in Inject stays in place.
        /// </summary>
        private void DetachDataBinding()
        {
            IsTrackingRunning = false;
            IsGuiOpen = false;
            TrackingState = ModelTrackingState.None;

            OpenGui = null;
            CloseGui = null;

            IsGuiOpen = false;
            SetInitPose = null;
            ConfirmTracking = null;
            ResetTracking = null;
        }

        /// <summary>
        /// Matches the changed property by name; any other name is ignored. Each assignment goes
        /// through a setter, so this view model raises its own change notification for bound views.
        /// </summary>
        private void VisionLibDTrackingDataModel_PropertyChanged(object sender, string propertyName)
        {
            switch (propertyName)
            {
                case nameof(VisionLibDTrackingDataModel.IsTrackingRunning):
                    IsTrackingRunning = _visionLibDTrackingDataModel.IsTrackingRunning;
                    break;
                case nameof(VisionLibDTrackingDataModel.IsGuiOpen):
                    IsGuiOpen = _visionLibDTrackingDataModel.IsGuiOpen;
                    break;
                case nameof(VisionLibDTrackingDataModel.TrackingLicenseAvailable):
                    TrackingLicenseAvailable = _visionLibDTrackingDataModel.TrackingLicenseAvailable;
                    break;
                case nameof(VisionLibDTrackingDataModel.TrackingState):
                    TrackingState = _visionLibDTrackingDataModel.TrackingState;
                    break;
                case nameof(VisionLibDTrackingDataModel.UseKeepUpright):
                    UseKeepUpright = _visionLibDTrackingDataModel.UseKeepUpright;
                    break;
                case nameof(VisionLibDTrackingDataModel.TrackAllModels):
                    TrackAllModels = _visionLibDTrackingDataModel.TrackAllModels;
                    break;
                default:
                    break;
                    
            }
        }


        //Odin Serializer does not serialize nor backup properties which implements getter and setter
        //NOT public properties are neither serialized, nor backupped
        //Thus there should be added [OdinSerialize] with public property implementation 
        #region Special Properties for Odin Serializer
        [OdinSerialize]
        public bool TrackingLicenseAvailable
        {
            get
            {
                return _trackingLicenseAvailable;
            }
            set
            {
                SetProperty(ref _trackingLicenseAvailable, value);
            }
        }

        [OdinSerialize]
        public bool IsTrackingRunning
        {
            get
            {
                return _isTrackingRunning;
            }
            set
            {
                SetProperty(ref _isTrackingRunning, value);
            }
        }

        [OdinSerialize]
        public ModelTrackingState TrackingState
        {
            get
            {
                return _trackingState;
            }
            set
            {
                SetProperty(ref _trackingState, value);
            }
        }

        [OdinSerialize]
        public bool UseKeepUpright
        {
            get
            {
                return _useKeepUpright;
            }
            set
            {
                SetProperty(ref _useKeepUpright, value);

                // The implicit bool test on the UnityEngine.Object is false for a null or
                // destroyed data model. The inequality check ends the round trip: a GUI toggle to
                // true sets the data model to true, the data model raises its change, the handler
                // assigns true here again, and since the data model already holds true nothing is
                // written back.
                if (_visionLibDTrackingDataModel && _visionLibDTrackingDataModel.UseKeepUpright != value)
                {
                    _visionLibDTrackingDataModel.UseKeepUpright = value;
                }
            }
        }

        [OdinSerialize]
        public bool TrackAllModels
        {
            get
            {
                return _trackAllModels;
            }
            set
            {
                SetProperty(ref _trackAllModels, value);

                // Same round-trip guard as UseKeepUpright: the data model is written only when it
                // exists and holds a different value.
                if (_visionLibDTrackingDataModel && _visionLibDTrackingDataModel.TrackAllModels != value)
                {
                    _visionLibDTrackingDataModel.TrackAllModels = value;
                }
            }
        }

        [OdinSerialize]
        public ICommand OpenGui
        {
            get
            {
                return _openGui;
            }
            set
            {
                SetProperty(ref _openGui, value);
            }
        }

        [OdinSerialize]
        public ICommand CloseGui
        {
            get
            {
                return _closeGui;
            }
            set
            {
                SetProperty(ref _closeGui, value);
            }
        }

        [OdinSerialize]
        public bool IsGuiOpen
        {
            get
            {
                return _isGuiOpen;
            }
            set
            {
                SetProperty(ref _isGuiOpen, value);
            }
        }

        [OdinSerialize]
        public ICommand SetInitPose
        {
            get
            {
                return _setInitPose;
            }
            set
            {
                SetProperty(ref _setInitPose, value);
            }
        }

        [OdinSerialize]
        public ICommand ConfirmTracking
        {
            get
            {
                return _confirmTracking;
            }
            set
            {
                SetProperty(ref _confirmTracking, value);
            }
        }

        [OdinSerialize]
        public ICommand ResetTracking
        {
            get
            {
                return _resetTracking;
            }
            set
            {
                SetProperty(ref _resetTracking, value);
            }
        }
        #endregion //Special Properties for Odin Serializer

        #region Commands
        /// <summary>
        /// The three command handlers forward to the controller with no extra checks; their gating
        /// lives in the can-execute lambdas built in AttachDataBinding.
        /// </summary>
        private void Command_InitializeAndTrack()
        {
            _visionLibTrackingController.InitializeAndTrack();
        }

        private void Command_ConfirmTracking()
        {
            _visionLibTrackingController.ConfirmTracking();
        }

        private void Command_ResetTracking()
        {
            _visionLibTrackingController.ResetTracking();
        }
        #endregion

        /// <summary>
        /// Reads the data model without a null test, which holds because this is only called from
        /// OpenGui, a command that exists only after Inject has set the field.
        /// </summary>
        private bool CanOpenUI()
        {
            return TrackingLicenseAvailable && _visionLibDTrackingDataModel.AnyTrackingPropertyEnabled;
        }
    }
}
