/*
 * Backs the work instructions panel as a ScriptableObject view model. Zenject injects the work
 * instructions model, the time marker sub panel view model, AppManager, the modular step spawner
 * and the screenshot recorder. Initialize then builds the commands, copies the current state in
 * and subscribes to model and AppManager events. Toggles send changes out to AppManager only when
 * the model disagrees, and model or AppManager events send them back in, with equality guards
 * ending each round trip. Tab changes go through TrySwitchToAppMode, which asks for confirmation
 * through a shared notification when admin work is unsaved, and Deinitialize removes the
 * subscriptions again.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Recording.Screenshot;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Peppermint.DataBinding;
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Color = UnityEngine.Color;

namespace CalriNia.Assembly.Scripts.DataBinding.MVVM
{
    /// <summary>
    /// Created as an asset from the DataBinding/ViewModels menu; the [OdinSerialize] properties are
    /// serialized by Odin, not by Unity's own serializer.
    /// </summary>
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/Work Instructions Gui Panel ViewModel")]
    public class WorkInstructionsPanelViewModel : SerializedViewModelBase
    {
        #region CONSTANTS

        private const string DEFAULT_NO_TRAINING_INFO_TEXT = "<No training loaded>";
        private const string DEFAULT_NO_ASSEMBLY_RECORDING_STATUS_TEXT = "Not initialized..";

        #endregion

        #region EXPOSED VARIABLES

        [OdinSerialize]
        public bool AreAutomaticScreenshotsEnabled
        {
            get => _areAutomaticScreenshotsEnabled;
            set
            {
                // Stores the flag first, then passes it to the recorder only when one has been
                // injected and its DoAutoScreenshots differs. A value set on the asset before
                // injection is applied later by SetInitialValues.
                SetProperty(ref _areAutomaticScreenshotsEnabled, value);
                if (_screenshotRecorder && _screenshotRecorder.DoAutoScreenshots != value)
                {
                    _screenshotRecorder.DoAutoScreenshots = value;
                }
            }
        }

        /// <summary>
        /// Mirrored from the work instructions model by WorkInstructionsModel_PropertyChanged; the
        /// start, reset, save, next step and previous step commands all test it in their
        /// can-execute checks.
        /// </summary>
        [OdinSerialize]
        [Tooltip("Whether any assemblies are loaded at the current time.")]
        public bool HasImportedAssemblies
        {
            get => _hasImportedAssemblies;
            set => SetProperty(ref _hasImportedAssemblies, value);
        }
        
        [OdinSerialize] 
        public string ActiveTrainingName
        {
            get => _activeTrainingName;
            set => SetProperty(ref _activeTrainingName, value);
        }

        [OdinSerialize]
        public List<string> ListOfTrainings
        {
            get => _listOfTrainings;
            set => SetProperty(ref _listOfTrainings, value);
        }

        [OdinSerialize]
        public ICommand LoadTrainingCommand
        {
            get => _loadTrainingCommand;
            set => SetProperty(ref _loadTrainingCommand, value);
        }

        [OdinSerialize]
        public ICommand QrCodeAlignmentCommand
        {
            get => _qrCodeAlignmentCommand;
            set => SetProperty(ref _qrCodeAlignmentCommand, value);
        }

        [OdinSerialize]
        public ICommand RemoveTraining
        {
            get => _removeTraining;
            set => SetProperty(ref _removeTraining, value);
        }

        [OdinSerialize]
        public AppMode TrainingMode
        {
            get => _trainingMode;
            set
            {
                // Example: assigning Training sets IsAdminMode to false, which does nothing more,
                // and IsTrainingMode to true, which calls SetTrainingMode. SetTrainingMode
                // switches AppManager only if its current mode differs, so a value that arrived
                // from the AppModeSwitched event does not switch again once the manager already
                // reports it.
                SetProperty(ref _trainingMode, value);
                IsAdminMode = value == AppMode.Admin;
                IsTrainingMode = value == AppMode.Training;
            }
        }

        [OdinSerialize]
        public bool IsTrainingMode
        {
            get => _isTrainingMode;
            set
            {
                // Returning on an unchanged value keeps SetTrainingMode from running on writes
                // that change nothing, such as the repeated assignments TrainingMode makes on
                // every app mode event.
                if (value == _isTrainingMode) { return; }
                
                SetProperty(ref _isTrainingMode, value);
                // SetTrainingMode acts only on true; clearing the flag changes no app state.
                SetTrainingMode(value);
            }
        }
        
        [OdinSerialize]
        public bool IsAdminMode
        {
            get => _isAdminMode;
            set
            {
                if (value == _isAdminMode) { return; }
                
                SetProperty(ref _isAdminMode, value);
                // SetAdminMode acts only on true, and it clears IsTrainingMode itself when it
                // switches the manager to Admin.
                SetAdminMode(value);
            }
        }

        [OdinSerialize]
        public AssemblyUiMode UiMode
        {
            get => _uiMode;
            set
            {
                if (value == _uiMode) { return; }
                
                // SetProperty stores the new mode before the three flags are assigned, so when the
                // flag that becomes true writes UiMode back, the guard above returns at once.
                // Example: UiMode = Admin sets IsAdminModeUiActive, which calls
                // TrySwitchToAppMode(Admin), then clears the training and time marker flags;
                // clearing the time marker flag may save markers.
                SetProperty(ref _uiMode, value);
                IsAdminModeUiActive   = value == AssemblyUiMode.Admin;
                IsTrainingModeUiActive = value == AssemblyUiMode.Training;
                IsTimeMarkerUiActive  = value == AssemblyUiMode.TimeMarkers;
            }
        }

        [OdinSerialize]
        public bool IsTrainingModeUiActive
        {
            get => _isTrainingModeUiActive;
            set
            {
                if (value == _isTrainingModeUiActive) { return; }

                SetProperty(ref _isTrainingModeUiActive, value);
                // Only activation acts. The flag writes UiMode, which clears the other two flags
                // like radio buttons, then requests the Training app mode. Deactivation comes from
                // those UiMode writes and does nothing more here.
                if (value)
                {
                    UiMode = AssemblyUiMode.Training;
                    TrySwitchToAppMode(AppMode.Training);
                }
            }
        }

        [OdinSerialize]
        public bool IsAdminModeUiActive
        {
            get => _isAdminModeUiActive;
            set
            {
                if (value == _isAdminModeUiActive) { return; }

                SetProperty(ref _isAdminModeUiActive, value);
                // Same as the training tab, but requests the Admin app mode.
                if (value)
                {
                    UiMode = AssemblyUiMode.Admin;
                    TrySwitchToAppMode(AppMode.Admin);
                }
            }
        }

        [OdinSerialize]
        public bool IsTimeMarkerUiActive
        {
            get => _isTimeMarkerUiActive;
            set
            {
                if (value == _isTimeMarkerUiActive) { return; }

                SetProperty(ref _isTimeMarkerUiActive, value);
                // Leaving the time marker tab first saves marker edits if the sub panel reports
                // them dirty. The toast goes through the static AppManager.Instance, not the
                // injected _appManager.
                if (!value && _markerSubPanelViewModel.IsUiDirty)
                {
                    _markerSubPanelViewModel.SaveMarkers();
                    AppManager.Instance.ShowToastAsync("Changes to Time Markers were successfully saved.");
                }
                
                if (value)
                {
                    UiMode = AssemblyUiMode.TimeMarkers;
                    // The time marker tab has no app mode of its own and runs in Admin. Moving to
                    // it from the admin tab calls TrySwitchToAppMode with the mode already set,
                    // and that call returns early.
                    TrySwitchToAppMode(AppMode.Admin);
                }
            }
        }

        [OdinSerialize]
        public bool IsPreciseAttachmentEnabled
        {
            get => _isPreciseAttachmentEnabled;
            set
            {
                if (value == _isPreciseAttachmentEnabled) { return; }
                
                SetProperty(ref _isPreciseAttachmentEnabled, value);

                // True means Realistic attachment. The manager is told through SetSnappingMode
                // with the inverted flag, so false turns snapping on (Simple). The call is skipped
                // when the model already holds that mode, which is the case when this setter was
                // reached from the model's own AttachmentMode change event.
                AttachmentMode state = value ? AttachmentMode.Realistic : AttachmentMode.Simple;
                if (_appManager && _workInstructionsModel.AttachmentMode != state)
                {
                    _appManager.SetSnappingMode(!value);
                }
            }
        }

        [OdinSerialize]
        public bool IsLockAttachedPartsEnabled
        {
            get => _isLockAttachedPartsEnabled;
            set
            {
                if (value == _isLockAttachedPartsEnabled) { return; }
                
                SetProperty(ref _isLockAttachedPartsEnabled, value);

                // Same send-only-on-difference pattern as precise attachment: a change coming from
                // the model's AreObjectsLocked event already matches and is not sent back.
                if (_appManager && _workInstructionsModel.AreObjectsLocked != value)
                {
                    _appManager.SetLockState(value);
                }
            }
        }
        
        [OdinSerialize]
        public bool IsShowOrderEnabled
        {
            get => _isShowOrderEnabled;
            set
            {
                if (value == _isShowOrderEnabled) { return; }
                
                SetProperty(ref _isShowOrderEnabled, value);
                
                // Mirrors the lock toggle, for order visibility.
                if (_appManager && _workInstructionsModel.IsOrderVisible != value)
                {
                    _appManager.SetOrderVisibility(value);
                }
            }
        }

        [OdinSerialize]
        public ICommand AddSnappingActivityCommand
        {
            get => _addSnappingActivityCommand;
            set => SetProperty(ref _addSnappingActivityCommand, value);
        }

        [OdinSerialize]
        public ICommand AddVisualCheckActivityCommand
        {
            get => _addVisualCheckActivityCommand;
            set => SetProperty(ref _addVisualCheckActivityCommand, value);
        }

        [OdinSerialize]
        public ICommand AddScanningActivityCommand
        {
            get => _addScanningActivityCommand;
            set => SetProperty(ref _addScanningActivityCommand, value);
        }

        [OdinSerialize]
        public ICommand AddMediaActivityCommand
        {
            get => _addMediaActivityCommand;
            set => SetProperty(ref _addMediaActivityCommand, value);
        }

        [OdinSerialize]
        public ICommand AddKinematicActivityCommand
        {
            get => _addKinematicActivityCommand;
            set => SetProperty(ref _addKinematicActivityCommand, value);
        }

        [OdinSerialize]
        public ICommand AddWipingActivityCommand
        {
            get => _addWipingActivityCommand;
            set => SetProperty(ref _addWipingActivityCommand, value);
        }

        [OdinSerialize]
        public ICommand SaveWorkInstructionsCommand
        {
            get => _saveWorkInstructionsCommand;
            set => SetProperty(ref _saveWorkInstructionsCommand, value);
        }

        [OdinSerialize]
        public ICommand ResetWorkInstructionsCommand
        {
            get => _resetWorkInstructionsCommand;
            set => SetProperty(ref _resetWorkInstructionsCommand, value);
        }
        
        [OdinSerialize]
        public bool IsTrainingStarted
        {
            get => _isTrainingStarted;
            set
            {
                // There is no equality guard, so every true write calls StartTrainingAsync,
                // including each execution of StartOrRestartTrainingCommand while the flag is
                // already true. The call is not awaited, and the property is stored after it.
                if (_appManager & value)
                {
                    _appManager.StartTrainingAsync();
                }
                SetProperty(ref _isTrainingStarted, value);
            }
        }

        public ICommand StartOrRestartTrainingCommand
        {
            get => _startOrRestartTrainingCommand;
            set => SetProperty(ref _startOrRestartTrainingCommand, value);
        }

        [OdinSerialize]
        public ICommand NextStepCommand
        {
            get => _nextStepCommand;
            set => SetProperty(ref _nextStepCommand, value);
        }

        [OdinSerialize]
        public ICommand PreviousStepCommand
        {
            get => _previousStepCommand;
            set => SetProperty(ref _previousStepCommand, value);
        }

        [OdinSerialize]
        public IAresCommand SetDifficultyCommand
        {
            get => _setDifficultyCommand;
            set => SetProperty(ref _setDifficultyCommand, value);
        }
        
        #endregion

        #region SERIALIZED FIELDS

        /// <summary>
        /// One notification container serves both switch directions. Each Create...Notification
        /// call reassigns its button callbacks, so it holds the callbacks of the latest prompt.
        /// </summary>
        [SerializeField] 
        private ARESConfirmationNotificationContainer _switchAppModeNotification;
        
        #endregion
        
        #region PRIVATE VARIABLES
        
        /// <summary>
        /// Set only by Initialize. The time marker setter and the mode switch checks dereference
        /// the model and sub panel without null checks, so they depend on injection having
        /// happened.
        /// </summary>
        private WorkInstructionsModel _workInstructionsModel;
        private AssemblyTimeMarkerSubPanelViewModel _markerSubPanelViewModel;
        private AppManager _appManager;
        private ModularSystemStepSpawner _modularStepSpawner;
        private ScreenshotRecorder _screenshotRecorder;
        
        private bool _hasImportedAssemblies;
        private string _activeTrainingName;
        private List<string> _listOfTrainings;
        private ICommand _loadTrainingCommand;
        private ICommand _qrCodeAlignmentCommand;
        private ICommand _removeTraining;
        private AppMode _trainingMode;
        private bool _isTrainingMode;
        private bool _isAdminMode;

        // UI State
        private AssemblyUiMode _uiMode;
        private bool _isTrainingModeUiActive;
        private bool _isAdminModeUiActive;
        private bool _isTimeMarkerUiActive;
        
        private bool _isPreciseAttachmentEnabled;
        private bool _isLockAttachedPartsEnabled;
        private bool _isShowOrderEnabled;
        
        private ICommand _addSnappingActivityCommand;
        private ICommand _addVisualCheckActivityCommand;
        private ICommand _addScanningActivityCommand;
        private ICommand _addMediaActivityCommand;
        private ICommand _addKinematicActivityCommand;
        private ICommand _addWipingActivityCommand;
        private ICommand _saveWorkInstructionsCommand;
        private ICommand _resetWorkInstructionsCommand;
        
        private bool _isTrainingStarted;
        private ICommand _startOrRestartTrainingCommand;
        private ICommand _nextStepCommand;
        private ICommand _previousStepCommand;
        private bool _areAutomaticScreenshotsEnabled;

        // Difficulty
        private AresCommandConfig _setDifficultyCommandConfig;
        private IAresCommand _setDifficultyCommand;
        
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Zenject calls this with the bound instances. The fields are assigned before
        /// AttachDataBinding because the command delegates and the difficulty config read them, and
        /// events are registered last, once the state is filled in.
        /// </summary>
        [Inject]
        private void Initialize(
            WorkInstructionsModel                      workInstructionsModel,
            AssemblyTimeMarkerSubPanelViewModel        markerSubPanelViewModel,
            AppManager                                 appManager,
            ModularSystemStepSpawner                   modularSystemStepSpawner,
            ScreenshotRecorder                         screenshotRecorder)
        {
            _workInstructionsModel = workInstructionsModel;
            _markerSubPanelViewModel = markerSubPanelViewModel;
            _appManager = appManager;
            _modularStepSpawner = modularSystemStepSpawner;
            _screenshotRecorder = screenshotRecorder;
            AttachDataBinding();
            SetInitialValues();
            RegisterEvents();
        }

        public void Deinitialize()
        {
            DetachDataBinding();
            UnregisterEvents();
            this.ResetScriptableObjectValues();
        }

        #endregion
        
        #region PRIVATE METHODS

        /// <summary>
        /// Builds every command on each Initialize. Step navigation and the async activity creators
        /// are wrapped in lambdas that drop the returned value. The difficulty config starts at the
        /// index for the manager's current difficulty, so the toggle opens on the active setting.
        /// </summary>
        private void AttachDataBinding()
        {
            // Activity Buttons
            NextStepCommand = new DelegateCommand(() =>
                _appManager.NextObjectHintAsync(), Command_NextStepCanExecute);
            PreviousStepCommand = new DelegateCommand(() =>
                _appManager.UndoLastObjectAsync(), Command_PreviousStepCanExecute);
            StartOrRestartTrainingCommand = new DelegateCommand(
                () =>
                {
                    IsTrainingStarted = true;
                },
                () =>
                {
                    return HasImportedAssemblies;
                });

            // Create Settings
            _setDifficultyCommandConfig = new AresCommandConfig(Command_UpdateDifficulty)
            {
                CurrentIndex = TrainingDifficultyToCircularToggleIndex(_appManager.CurrentTrainingDifficulty),
            };
            SetDifficultyCommand       = new AresDelegateCommand(_setDifficultyCommandConfig);
            
            // The add-activity method groups are bound to the spawner instance injected now. All
            // six commands share one can-execute check, the spawner's CanPlaceModularSteps.
            AddSnappingActivityCommand = new DelegateCommand(
                _modularStepSpawner.CreateNewSnapObject, Command_AddModularStepCanExecute);
            AddVisualCheckActivityCommand = new DelegateCommand(
                _modularStepSpawner.CreateNewVisualCheckObject, Command_AddModularStepCanExecute);
            AddScanningActivityCommand = new DelegateCommand(
                _modularStepSpawner.CreateNewScannableCodeObject, Command_AddModularStepCanExecute);
            AddMediaActivityCommand = new DelegateCommand(
                () => _modularStepSpawner.CreateNewMediaObjectAsync(), Command_AddModularStepCanExecute);
            AddKinematicActivityCommand = new DelegateCommand(
                () => _modularStepSpawner.CreateNewKinematicInteractionObjectAsync(), Command_AddModularStepCanExecute);
            AddWipingActivityCommand = new DelegateCommand(
                _modularStepSpawner.CreateNewWipeObject, Command_AddModularStepCanExecute);

            ResetWorkInstructionsCommand = new DelegateCommand(
                Command_ResetWorkInstructions,
                () => { return HasImportedAssemblies; } );
            // Save is enabled only when a loaded assembly has both managers and IsAdminModeDirty
            // reports unsaved admin work, the same condition that triggers the switch
            // confirmation. Executing it calls AppManager.Export.
            SaveWorkInstructionsCommand = new DelegateCommand(
                () => { _appManager.Export(); },
                () =>
                {
                    if (!HasImportedAssemblies) { return false; }
                    AssemblyImportData currAssemblyData = _workInstructionsModel.CurrentAssemblyImportData;
                    return currAssemblyData?.AttachmentManager != null &&
                        currAssemblyData.ModularSystemManager != null &&
                        IsAdminModeDirty(currAssemblyData);
                }
            );
        }

        private void SetInitialValues()
        {
            HasImportedAssemblies = _workInstructionsModel.HasImportedAssemblies;
            // Assigning TrainingMode also sets IsAdminMode and IsTrainingMode. Because the value
            // comes from AppManager.CurrentAppMode, SetAdminMode and SetTrainingMode find the
            // manager already in that mode and do not switch it.
            TrainingMode = AppManager.CurrentAppMode;
            ActiveTrainingName = AppManager.CurrentAssemblyData != null ? AppManager.CurrentAssemblyData.FileName : DEFAULT_NO_TRAINING_INFO_TEXT;
            // Passes the asset's stored screenshot flag to the recorder without the null and
            // difference checks the property setter uses.
            _screenshotRecorder.DoAutoScreenshots = AreAutomaticScreenshotsEnabled;
        }
        
        private void RegisterEvents()
        {
            // Mixes instance events with static ones on AssemblyImporter and AppManager. A static
            // event keeps this asset referenced and called until UnregisterEvents removes the
            // handler, so the two lists must stay matched.
            _workInstructionsModel.PropertyChanged += WorkInstructionsModel_PropertyChanged;
            AssemblyImporter.OnAllAssemblyFilesDeleted += AssemblyImporter_AllAssemblyFilesDeleted;
            
            AppManager.AppModeSwitched += AppManager_AppModeSwitched;
            AppManager.CurrentAssemblySwitched += AppManager_CurrentAssemblySwitched;
            _appManager.TrainingDifficultyChanged += AppManager_TrainingDifficultyChanged;
        }
        
        private void UnregisterEvents()
        {
            _workInstructionsModel.PropertyChanged -= WorkInstructionsModel_PropertyChanged;
            AssemblyImporter.OnAllAssemblyFilesDeleted -= AssemblyImporter_AllAssemblyFilesDeleted;
            AppManager.AppModeSwitched -= AppManager_AppModeSwitched;
            AppManager.CurrentAssemblySwitched -= AppManager_CurrentAssemblySwitched;
            _appManager.TrainingDifficultyChanged -= AppManager_TrainingDifficultyChanged;
        }

        private void TrySwitchToAppMode(AppMode appMode)
        {
            // Returns when the app is already in the requested mode, for instance when the time
            // marker tab requests Admin while in Admin.
            if (TrainingMode == appMode) return;

            AssemblyImportData currAssemblyData = _workInstructionsModel == null ? null : _workInstructionsModel.CurrentAssemblyImportData;

            // Without a current assembly that has both managers, nothing is switched and no prompt
            // is shown. The UI tab flag that called this stays changed while TrainingMode keeps
            // its old value.
            if (currAssemblyData?.AttachmentManager == null || currAssemblyData.ModularSystemManager == null)
            {
                return;
            }

            var dirty = IsAdminModeDirty(currAssemblyData);

            switch (appMode)
            {
                case AppMode.Admin:
                    TrySwitchToAdminMode(dirty);
                    break;

                case AppMode.Training:
                    TrySwitchToTrainingMode(dirty);
                    break;
            }
        }

        private static bool IsAdminModeDirty(AssemblyImportData currAssemblyData)
        {
            // Example: unsaved progress with 0 attached parts and no modular steps is not dirty,
            // so the switch goes ahead silently; unsaved progress with 3 attached parts is dirty
            // and prompts. Callers check both managers for null first.
            return currAssemblyData.AttachmentManager.HasUnsavedProgress &&
                   (currAssemblyData.AttachmentManager.AttachedCount > 0 ||
                   currAssemblyData.ModularSystemManager.HasSteps);
        }

        private void TrySwitchToTrainingMode(bool isModeDirty)
        {
            // A dirty state prompts instead of switching; the switch then happens only from the
            // notification's callback.
            if (isModeDirty)
            {
                CreateAdminToTrainSwitchNotification();
            }
            else
            {
                IsTrainingMode = true;
            }
        }

        private void TrySwitchToAdminMode(bool isModeDirty)
        {
            if (isModeDirty)
            {
                CreateTrainToAdminSwitchNotification();
            }
            else
            {
                IsAdminMode = true;
            }
        }

        private void CreateAdminToTrainSwitchNotification()
        {
            CalnoDex.GetService<ICalriNiaNotificationService>()
                .CreateNotification(_switchAppModeNotification);

            // The first callback sets IsTrainingMode directly, skipping the dirty check. The
            // second selects the admin tab again, and its TrySwitchToAppMode(Admin) returns early
            // because TrainingMode is still Admin.
            _switchAppModeNotification.AssignCallbacksToButtons(() => IsTrainingMode = true, () => IsAdminModeUiActive = true);
        }

        private void CreateTrainToAdminSwitchNotification()
        {
            CalnoDex.GetService<ICalriNiaNotificationService>()
                .CreateNotification(_switchAppModeNotification);

            // Reverse of the admin-to-training prompt: the first callback switches to Admin, and
            // the second restores the training tab without another prompt.
            _switchAppModeNotification.AssignCallbacksToButtons(() => IsAdminMode = true, () => IsTrainingModeUiActive = true);
        }

        private void DetachDataBinding()
        {
            return;
        }

        private void SetAdminMode(bool value)
        {
            // Acts only when admin is turned on and the manager reports a different mode. Clearing
            // IsTrainingMode goes through the property, which raises its change notification and
            // calls SetTrainingMode(false), which does nothing.
            if (value && _appManager && AppManager.CurrentAppMode != AppMode.Admin)
            {
                _appManager.SwitchAppMode(AppMode.Admin);

                if (IsTrainingMode)
                {
                    IsTrainingMode = false;
                }
            }
        }

        private void SetTrainingMode(bool value)
        {
            if (value && _appManager && AppManager.CurrentAppMode != AppMode.Training)
            {
                _appManager.SwitchAppMode(AppMode.Training);
                
                // Here the admin flag is cleared through its backing field, so this path raises no
                // IsAdminMode change notification.
                if (_isAdminMode)
                {
                    _isAdminMode = false;
                }
            }
        }

        private void UpdateActiveTrainingName(AppManager.AssemblyImportArgs newAssemblyImportArgs)
        {
            // A null argument, or one without import data, shows the placeholder text instead of a
            // file name.
            if (newAssemblyImportArgs == null || newAssemblyImportArgs.AssemblyImportData == null)
            {
                ActiveTrainingName = DEFAULT_NO_TRAINING_INFO_TEXT;
                return;
            }

            ActiveTrainingName = newAssemblyImportArgs.AssemblyImportData.FileName;
        }
        
        private static int TrainingDifficultyToCircularToggleIndex(TrainingDifficulty difficulty)
        {
            // Casts the enum to its integer and clamps it to the three toggle positions: 5 yields
            // 2 and -1 yields 0. This matches the cases in Command_UpdateDifficulty only while
            // Easy, Medium and Hard have the integer values 0, 1 and 2.
            return Math.Clamp((int)difficulty, 0, 2);
        }
        
        #endregion

        #region EVENT CALLBACKS

        private void WorkInstructionsModel_PropertyChanged(object sender, string property)
        {
            // nameof on a member access yields only the member name, such as "AttachmentMode", so
            // the cases match the bare property names the model reports. Each case writes a view
            // property whose setter ignores unchanged values and does not send back to AppManager
            // when the model already agrees.
            switch (property)
            {
                case nameof(_workInstructionsModel.HasImportedAssemblies):
                    HasImportedAssemblies = _workInstructionsModel.HasImportedAssemblies;
                    break;

                case nameof(_workInstructionsModel.AttachmentMode):
                    IsPreciseAttachmentEnabled = _workInstructionsModel.AttachmentMode == AttachmentMode.Realistic;
                    break;
                
                case nameof(_workInstructionsModel.IsOrderVisible):
                    IsShowOrderEnabled = _workInstructionsModel.IsOrderVisible;
                    break;
                
                case nameof(_workInstructionsModel.AreObjectsLocked):
                    IsLockAttachedPartsEnabled = _workInstructionsModel.AreObjectsLocked;
                    break;
            }
        }

        private void AssemblyImporter_AllAssemblyFilesDeleted()
        {
            // Deleting all files only resets the displayed name; HasImportedAssemblies is left to
            // the model's own change event.
            ActiveTrainingName = DEFAULT_NO_TRAINING_INFO_TEXT;
        }

        private void AppManager_CurrentAssemblySwitched(AppManager.AssemblyImportArgs newAssemblyImportArgs)
        {
            UpdateActiveTrainingName(newAssemblyImportArgs);
        }

        private void AppManager_TrainingDifficultyChanged(TrainingDifficulty newDifficulty)
        {  
            // Keeps the toggle in step when difficulty changes elsewhere. Only the index moves
            // here; Command_UpdateDifficulty is not called.
            _setDifficultyCommandConfig.CurrentIndex = TrainingDifficultyToCircularToggleIndex(newDifficulty);
        }

        private void AppManager_AppModeSwitched(object sender, AppMode mode)
        {
            // Routes every mode change from AppManager through TrainingMode, which re-derives the
            // two mode flags.
            TrainingMode = mode;
        }
        
        #endregion

        #region COMMAND CALLBACKS

        private void Command_ResetWorkInstructions()
        {
            // Forget runs the UniTask without awaiting it, so the command returns before the reset
            // finishes.
            _appManager.ResetObjectsAsync().Forget();
        }

        private bool Command_AddModularStepCanExecute()
        {
            return _modularStepSpawner.CanPlaceModularSteps;
        }

        /// <summary>
        /// The property pattern also fails when AttachmentManager is null, so undo is offered only
        /// in training mode with something to undo.
        /// </summary>
        private bool Command_PreviousStepCanExecute()
        {
            // Logic for "PreviousStepCommand"
            return HasImportedAssemblies && AppManager.CurrentAssemblyData != null &&
                   AppManager.CurrentAssemblyData.AttachmentManager is { IsInTrainingMode: true, CanUndo: true };
        }

        /// <summary>
        /// Same checks as the previous step, using CanNext instead of CanUndo.
        /// </summary>
        private bool Command_NextStepCanExecute()
        {
            // Logic for "NextStepCommand"
            return HasImportedAssemblies && AppManager.CurrentAssemblyData != null &&
                   AppManager.CurrentAssemblyData.AttachmentManager is { IsInTrainingMode: true, CanNext: true };
        }

        private void Command_UpdateDifficulty(AresCommandConfig buttonConfig)
        {
            // Indexes 0, 1 and 2 map to Easy, Medium and Hard. Any other index is logged with this
            // asset as context, and the difficulty is left unchanged.
            switch (buttonConfig.CurrentIndex)
            {
                case 0:
                    _appManager.SetTrainingDifficulty(TrainingDifficulty.Easy);
                    break;
                case 1:
                    _appManager.SetTrainingDifficulty(TrainingDifficulty.Medium);
                    break;
                case 2:
                    _appManager.SetTrainingDifficulty(TrainingDifficulty.Hard);
                    break;
                default:
                    Debug.LogError("Unexpected value from Work Instructions' Difficulty toggle! Ignoring...", this);
                    break;
            }
        }

        #endregion
    }
}
