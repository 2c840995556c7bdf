/*
 * Keeps a bindable list of steps that can carry time markers, built from the current assembly
 * data, and lets the UI track or untrack each step and then save or reset the result. Zenject
 * calls Initialize, which subscribes to property changes on the work-instructions model and panel
 * view model and creates the two commands. Deinitialize undoes that setup. When the active
 * training file or the import data changes, the list is rebuilt: attachables are ordered, modular
 * steps are interleaved after them, and each step's tracked state is read from the active marker
 * registry. Tracked states are snapshotted at each rebuild and compared after every toggle to
 * drive IsUiDirty and whether saving is allowed.
 */
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.TimeMarkers.Utils;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Peppermint.DataBinding;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CalriNia.Assembly.Scripts.DataBinding.MVVM
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/Assembly Time Marker ViewModel")]
    public class AssemblyTimeMarkerSubPanelViewModel : SerializedViewModelBase
    {
        /// <summary>
        /// Notification asset shown by ShowSuccessfullySavedNotification after a save.
        /// </summary>
        [SerializeField] private ARESAcknowledgementNotificationContainer _timeMarkersSavedNotification;
        private ObservableList<BindableTimeMarkableStep> _validTimeMarkerTargets = new();
        /// <summary>
        /// Snapshot of each target's IsTracked value, in list order, taken when the list was last
        /// rebuilt or cleared.
        /// </summary>
        private List<bool> _stepsTrackedStatesCache;
        /// <summary>
        /// True while the current tracked states differ from the snapshot. It is reset to false on
        /// every rebuild, and it alone decides both IsUiDirty and whether SaveMarkersCommand can
        /// execute.
        /// </summary>
        private bool _isStepsTrackedStatesChanged;
        private WorkInstructionsModel _workInstructionsModel;
        private WorkInstructionsPanelViewModel _workInstructionsPanelViewModel;
        public bool IsUiDirty => _isStepsTrackedStatesChanged;

        [SerializeField] private BindableTimeMarkableStep _selectedStep;
        private ICommand _saveMarkersCommand;
        private ICommand _resetMarkersCommand;

        public BindableTimeMarkableStep SelectedStep
        {
            get { return _selectedStep; }
            set
            {
                SetProperty(ref _selectedStep, value);
            }
        }
        public ObservableList<BindableTimeMarkableStep> ValidTimeMarkerTargets
        {
            get { return _validTimeMarkerTargets; }
            set
            {
                SetProperty(ref _validTimeMarkerTargets, value);
            }
        }
        public ICommand SaveMarkersCommand
        {
            get { return _saveMarkersCommand; }
            set
            {
                SetProperty(ref _saveMarkersCommand, value);
            }
        }
        public ICommand ResetMarkersCommand
        {
            get { return _resetMarkersCommand; }
            set
            {
                SetProperty(ref _resetMarkersCommand, value);
            }
        }
        /// <summary>
        /// Track and Untrack already changed the registry, so saving only asks the attachment
        /// manager to persist it.
        /// </summary>
        internal void SaveMarkers()
        {
            _workInstructionsModel.CurrentAttachmentManager.SaveTimeMarkerData();
        }

        /// <summary>
        /// Events are registered before the commands exist, so a model change that arrives early
        /// still rebuilds the list.
        /// </summary>
        [Inject]
        private void Initialize(WorkInstructionsModel workInstructionsModel, WorkInstructionsPanelViewModel workInstructionsPanelViewModel)
        {
            _workInstructionsModel = workInstructionsModel;
            _workInstructionsPanelViewModel = workInstructionsPanelViewModel;

            RegisterEvents();
            AttachBindings();
        }

        /// <summary>
        /// UnregisterEvents null-checks both sources, so this also works when Initialize never ran.
        /// </summary>
        public void Deinitialize()
        {
            UnregisterEvents();
            DetachBindings();
            ResetScriptableObjectValues();
        }

        private void AttachBindings()
        {
            // Only save has a can-execute predicate, tied to the dirty flag; reset can always run.
            _saveMarkersCommand = new DelegateCommand(SaveMarkersCommand_Execute, SaveMarkersCommand_CanExecute);
            _resetMarkersCommand = new DelegateCommand(ResetMarkersCommand_Execute);
        }

        private void DetachBindings()
        {
            _saveMarkersCommand = null;
            _resetMarkersCommand = null;
        }

        private void RegisterEvents()
        {
            _workInstructionsModel.PropertyChanged += WorkInstructionsModel_PropertyChanged;
            _workInstructionsPanelViewModel.PropertyChanged += WorkInstructionsViewModel_PropertyChanged;
        }

        private void UnregisterEvents()
        {
            if (_workInstructionsModel != null)
            {
                _workInstructionsModel.PropertyChanged -= WorkInstructionsModel_PropertyChanged;
            }
            if (_workInstructionsPanelViewModel != null)
            {
                _workInstructionsPanelViewModel.PropertyChanged -= WorkInstructionsViewModel_PropertyChanged;
            }
        }

        private void LoadNewestTrainingFile()
        {
            _workInstructionsModel.CurrentAssemblyImportData.LoadNewestTrainingFile();
        }

        /// <summary>
        /// The step must already be in _validTimeMarkerTargets, because First throws otherwise.
        /// Only screws supply a group ID; other steps pass null. For example, a screw that is the
        /// third list entry gets the marker index 3 and its GroupID.
        /// </summary>
        private void Track(ITimeMarkableStep step)
        {
            BindableTimeMarkableStep bindableTimeMarkerTarget = _validTimeMarkerTargets.First(markableStep => markableStep.TimeMarkableStep == step);
            int combinedIndex = CalculateCombinedIndex(bindableTimeMarkerTarget);
            string groupGuid = (step as Screw)?.GroupID;
            TimeMarker timeMarker = new(step, "ViewModel", combinedIndex, groupGuid);

            _workInstructionsModel.CurrentTimeMarkerRegistry.AddTimeMarker(timeMarker);
        }

        /// <summary>
        /// Gives a one-based position, so the first target maps to 1. An item not in the list gives
        /// IndexOf -1, which becomes 0.
        /// </summary>
        private int CalculateCombinedIndex(BindableTimeMarkableStep bindableStep)
        {
            // get the index of the bindable step in the list of time marker targets
            int bindableIndex = _validTimeMarkerTargets.IndexOf(bindableStep);

            // the combined index is the index of the bindable step in the list of time marker targets + 1
            return bindableIndex + 1;
        }

        private void Untrack(ITimeMarkableStep step)
        {
            _workInstructionsModel.CurrentTimeMarkerRegistry.RemoveTimeMarker(step);
        }

        /// <summary>
        /// Runs as async void from the model's change handler, so nothing awaits it. Without an
        /// active training file, an active time-marker UI and import data, the list is cleared in
        /// place. Clearing also clears the snapshot, so the dirty flag drops to false.
        /// </summary>
        private async void UpdateValidTimeMarkerTargetsAsync()
        {
            bool isValidData = _workInstructionsModel.ActiveTrainingFile != null;
            bool shouldUpdateTargets = isValidData && _workInstructionsPanelViewModel.IsTimeMarkerUiActive && _workInstructionsModel.CurrentAssemblyImportData != null;

            if (!shouldUpdateTargets)
            {
                ValidTimeMarkerTargets.Clear();
                CacheStepsTrackedState(ValidTimeMarkerTargets);
                return;
            }
            // The setter replaces the list instance, so bindings receive a new collection. Caching
            // and subscribing then run on the new items only.
            ValidTimeMarkerTargets = await GetValidTimeMarkerTargetsAsync(_workInstructionsModel.CurrentAssemblyImportData);
            CacheStepsTrackedState(ValidTimeMarkerTargets);
            SubscribeToStepTrackedStateChanged(ValidTimeMarkerTargets);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so ordering runs only when a training is active. Ordering
        /// is awaited before GetAttachables, so the attachables come back in the defined order. A
        /// missing training or a failed ordering yields an empty list.
        /// </summary>
        private async Task<ObservableList<BindableTimeMarkableStep>> GetValidTimeMarkerTargetsAsync(AssemblyImportData currentAssemblyData)
        {
            if (currentAssemblyData.ActiveTraining == null || await DefineOrderForAttachables() == false)
            {
                return new ObservableList<BindableTimeMarkableStep>();
            }
            List<StepData> modularData = currentAssemblyData?.ActiveTraining?.StepData;
            List<ITimeMarkableStep> timeMarkerTargets = OrderAndCombineSteps(currentAssemblyData?.AttachmentManager?.GetAttachables(), modularData);
            // Tracked states line up with timeMarkerTargets index by index.
            List<bool> trackedStates = GetStepTrackedStatus(timeMarkerTargets);

            return ConvertStepsToBindable(timeMarkerTargets, trackedStates);
        }

        private void CacheStepsTrackedState(IList<BindableTimeMarkableStep> timeMarkableSteps)
        {
            _stepsTrackedStatesCache = GetStepsTrackedStates(timeMarkableSteps);
            _isStepsTrackedStatesChanged = false;
        }

        private static List<bool> GetStepsTrackedStates(IList<BindableTimeMarkableStep> timeMarkableSteps)
        {
            return timeMarkableSteps.Select(step => step.IsTracked).ToList();
        }

        private void SubscribeToStepTrackedStateChanged(ObservableList<BindableTimeMarkableStep> bindableTimeMarkableSteps)
        {
            foreach (var markableStep in bindableTimeMarkableSteps)
            {
                markableStep.PropertyChanged += BindableStep_PropertyChanged;
            }
        }

        /// <summary>
        /// If the snapshot was [true, false] and the user tracks the second step, the new states
        /// are [true, true] and the flag becomes true. Untracking it again restores equality and
        /// sets the flag back to false.
        /// </summary>
        private void CompareNewStepsTrackedStates()
        {
            List<bool> newTrackedStates = GetStepsTrackedStates(_validTimeMarkerTargets);
            _isStepsTrackedStatesChanged = !_stepsTrackedStatesCache.SequenceEqual(newTrackedStates);
        }

        /// <summary>
        /// Both lists are read by the same index, so targetsTrackedStatus must be at least as long
        /// as timeMarkerTargets.
        /// </summary>
        private ObservableList<BindableTimeMarkableStep> ConvertStepsToBindable(List<ITimeMarkableStep> timeMarkerTargets, List<bool> targetsTrackedStatus)
        {
            ObservableList<BindableTimeMarkableStep> bindableTimeMarkableSteps = new(timeMarkerTargets.Count);
            for (int i = 0; i < timeMarkerTargets.Count; i++)
            {
                ITimeMarkableStep step = timeMarkerTargets[i];
                bool isTracked = targetsTrackedStatus[i];
                bindableTimeMarkableSteps.Add(ConvertStepToBindable(step, isTracked));
            }

            return bindableTimeMarkableSteps;
        }

        /// <summary>
        /// The commands capture step, so toggling IsTracked on the wrapper calls back into this
        /// view model's Track or Untrack for that step.
        /// </summary>
        private BindableTimeMarkableStep ConvertStepToBindable(ITimeMarkableStep step, bool isTracked)
        {
            DelegateCommand trackCommand = new(() =>
            {
                Track(step);
            });
            DelegateCommand untrackCommand = new(() =>
            {
                Untrack(step);
            });

            return new BindableTimeMarkableStep(step, isTracked, trackCommand, untrackCommand);
        }

        /// <summary>
        /// UI-facing wrapper around one markable step that exposes its display name and a settable
        /// tracked flag.
        /// </summary>
        [System.Serializable]
        public class BindableTimeMarkableStep : BindableObject
        {
            private ITimeMarkableStep _timeMarkableStep;
            private string _name;
            private bool _isTracked;
            private readonly DelegateCommand _trackCommand;
            private readonly DelegateCommand _untrackCommand;

            public BindableTimeMarkableStep(ITimeMarkableStep step, bool isTracked, DelegateCommand trackCommand, DelegateCommand untrackCommand)
            {
                TimeMarkableStep = step;
                Name = TimeMarkerUtils.GetStepName(step);
                // The field is set directly, so building a wrapper for an already tracked step
                // does not run the track command again.
                _isTracked = isTracked;
                _trackCommand = trackCommand;
                _untrackCommand = untrackCommand;
            }

            public ITimeMarkableStep TimeMarkableStep
            {
                get { return _timeMarkableStep; }
                private set { _timeMarkableStep = value; }
            }
            public string Name
            {
                get { return _name; }
                private set { SetProperty(ref _name, value); }
            }
            public bool IsTracked
            {
                get { return _isTracked; }
                // Setting the current value does nothing. Otherwise the registry is changed first
                // and the change is raised last, so listeners comparing tracked states already see
                // the updated registry.
                set
                {
                    if (value == _isTracked)
                    {
                        return;
                    }

                    if (value)
                    {
                        _trackCommand.Execute();
                    }
                    else
                    {
                        _untrackCommand.Execute();
                    }

                    SetProperty(ref _isTracked, value);
                }
            }
        }

        /// <summary>
        /// The registry is read through the static AppManager rather than _workInstructionsModel. A
        /// step counts as tracked only when it is a key among the active markers.
        /// </summary>
        private static List<bool> GetStepTrackedStatus(List<ITimeMarkableStep> validTargets)
        {
            List<bool> targetsTrackedStatus = new(validTargets.Count);
            Dictionary<ITimeMarkableStep, TimeMarker> activeTimeMarkers = AppManager.CurrentAssemblyData.WorkTimeSystem.TimeMarkerRegistry.GetActiveTimeMarkers();
            foreach (ITimeMarkableStep step in validTargets)
            {
                if (activeTimeMarkers.TryGetValue(step, out _))
                {
                    targetsTrackedStatus.Add(true);
                }
                else
                {
                    targetsTrackedStatus.Add(false);
                }
            }

            return targetsTrackedStatus;
        }

        /// <summary>
        /// Returns false without an attachment manager; otherwise returns the result of its
        /// asynchronous ordering.
        /// </summary>
        private async Task<bool> DefineOrderForAttachables()
        {
            if (_workInstructionsModel.CurrentAttachmentManager == null)
            {
                return false;
            }
            return await _workInstructionsModel.CurrentAttachmentManager.DefineOrderAsync();
        }

        /// <summary>
        /// With attachables [A, B], and modular steps X at CorrectIndex 1 and Y, Z at CorrectIndex
        /// 2, the result is [A, X, B, Y, Z]. Modular steps whose CorrectIndex is below 1 or above
        /// the attachable count never appear. Null attachables give an empty list, and null step
        /// data gives the attachables alone.
        /// </summary>
        private static List<ITimeMarkableStep> OrderAndCombineSteps(List<Attachable> attachables, List<StepData> modularStepData)
        {
            List<ITimeMarkableStep> orderedAttachables = new List<ITimeMarkableStep>();

            if (attachables == null)
            {
                return orderedAttachables;
            }
            for (int i = 0; i < attachables.Count; i++)
            {
                Attachable item = attachables[i];
                orderedAttachables.Add(item);
                int attachableIndex = i + 1;
                IEnumerable<ITimeMarkableStep> modularAttachable = modularStepData?.Where(data => data.CorrectIndex == attachableIndex);
                if (modularAttachable != null)
                {
                    orderedAttachables.AddRange(modularAttachable);
                }
            }
            return orderedAttachables;
        }

        private void ShowSuccessfullySavedNotification()
        {
            // The notification service is resolved through the service locator at each call, not
            // injected.
            ICalriNiaNotificationService notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();
            notificationService.CreateNotification(_timeMarkersSavedNotification);
        }

        private void WorkInstructionsViewModel_PropertyChanged(object sender, string property)
        {
            switch (property)
            {
                case nameof(WorkInstructionsPanelViewModel.IsTimeMarkerUiActive):
                {
                    // Only activation reloads the newest training file; deactivation is ignored
                    // here.
                    if (_workInstructionsPanelViewModel.IsTimeMarkerUiActive)
                    {
                        LoadNewestTrainingFile();
                    }

                    break;
                }
            }
        }

        private void WorkInstructionsModel_PropertyChanged(object sender, string property)
        {
            switch (property)
            {
                // A change to either property triggers a full rebuild of the targets.
                case nameof(WorkInstructionsModel.ActiveTrainingFile):
                case nameof(WorkInstructionsModel.CurrentAssemblyImportData):
                {
                    UpdateValidTimeMarkerTargetsAsync();

                    break;
                }
            }
        }

        private void ResetMarkersCommand_Execute()
        {
            LoadNewestTrainingFile();
        }

        private bool SaveMarkersCommand_CanExecute()
        {
            return _isStepsTrackedStatesChanged;
        }

        private void SaveMarkersCommand_Execute()
        {
            // Persisting comes before the reload, so the reloaded file already contains the saved
            // markers; the notification follows last.
            SaveMarkers();
            LoadNewestTrainingFile();
            ShowSuccessfullySavedNotification();
        }

        private void BindableStep_PropertyChanged(object sender, string property)
        {
            switch (property)
            {
                // Every tracked toggle re-compares all states against the snapshot rather than
                // flipping the flag.
                case nameof(BindableTimeMarkableStep.IsTracked):
                {
                    CompareNewStepsTrackedStates();

                    break;
                }
            }
        }
    }
}
