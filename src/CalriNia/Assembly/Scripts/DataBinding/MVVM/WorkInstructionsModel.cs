/*
 * A ScriptableObject model that mirrors the app's current assembly state for data binding: whether
 * assemblies are imported, the active training file, training flags, display toggles and the order
 * in which steps and parts were actually installed. Zenject injection calls Initialize, which
 * seeds values from the importer and AppManager and subscribes to static and instance events.
 * Deinitialize must be called to remove those subscriptions. Changing CurrentAssemblyImportData
 * moves the step subscriptions to the new modular system manager. ActualStepInstallationOrder is
 * filled by both attachment and modular-step handlers and is cleared whenever the training flag
 * flips.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.Training.Definitions;
using CalriNia.Assembly.Utilities;
using Sirenix.Serialization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CalriNia.Assembly.Scripts.DataBinding.MVVM
{
    [CreateAssetMenu(menuName = "DataBinding/Models/Work Instructions Model")]
    public class WorkInstructionsModel : SerializedModelBase
    {
        /// <summary>
        /// Kept so that Deinitialize unsubscribes from the same importer instance that Initialize
        /// subscribed to.
        /// </summary>
        private AssemblyImporter _assemblyImporter = null;
        /// <summary>
        /// Remembered only so its ActiveTrainingChanged handler can be detached when the next
        /// assembly is switched in.
        /// </summary>
        private AppManager.AssemblyImportArgs _currentAssemblyImportArgs = null;
        /// <summary>
        /// Backing field; assign through CurrentModularSystemManager so the step event
        /// subscriptions move with the value.
        /// </summary>
        private ModularSystemManager _currentModularSystemManager = null;
        
        private TrainingFile _activeTrainingFile = null;
        public TrainingFile ActiveTrainingFile
        {
            get => _activeTrainingFile;
            set => SetProperty(ref _activeTrainingFile, value);
        }

        [SerializeField]
        [Tooltip("Whether any assemblies are loaded at the current time.")]
        private bool _hasImportedAssemblies = false;
        [OdinSerialize]
        public bool HasImportedAssemblies
        {
            get => _hasImportedAssemblies;
            set => SetProperty(ref _hasImportedAssemblies, value);
        }
        
        private bool _isTrainingStarted = false;
        [OdinSerialize]
        public bool IsTrainingStarted
        {
            get => _isTrainingStarted;
            private set
            {
                // Returning early means the list is only cleared on a real change, so a repeated
                // start event does not wipe the order recorded so far.
                if (value == _isTrainingStarted)
                    return;
                // Cleared before the flag is set, so anything reacting to the flag change already
                // sees an empty list.
                ActualStepInstallationOrder.Clear();
                SetProperty(ref _isTrainingStarted, value);
            }
        }

        /// <summary>
        /// Holds both modular step data and attachables; Add(attachable) compiles, so Attachable is
        /// an ITimeMarkableStep. Duplicates are allowed, and Remove drops only the first match.
        /// </summary>
        public List<ITimeMarkableStep> ActualStepInstallationOrder { get; } = new();

        private bool _wasTrainingCompletedTrigger = false;
        /// <summary>
        /// Acts as a one-frame pulse: setting it stores the value, then the backing field is reset
        /// on the next frame.
        /// </summary>
        public bool WasTrainingCompletedTrigger
        {
            get => _wasTrainingCompletedTrigger;
            set 
            {
                SetProperty(ref _wasTrainingCompletedTrigger, value);
                // Fire-and-forget; it runs on every assignment, including false.
                ResetTrainingCompletedTriggerAsync();
            }
        }

        private async void ResetTrainingCompletedTriggerAsync()
        {
            await UniTask.NextFrame();
            // Written to the field directly, so the reset bypasses SetProperty.
            _wasTrainingCompletedTrigger = false;
        }

        private AssemblyImportData _currentAssemblyImportData = null;
        public AssemblyImportData CurrentAssemblyImportData
        {
            get => _currentAssemblyImportData;
            set
            {
                // Reference check, so the manager subscriptions below are only touched when the
                // data object really changes.
                if (value == _currentAssemblyImportData)
                    return;
                SetProperty(ref _currentAssemblyImportData, value);
                // Null import data gives a null manager, which unsubscribes the old manager's step
                // events and registers none.
                CurrentModularSystemManager = _currentAssemblyImportData?.ModularSystemManager;
            }
        }

        private AttachmentMode _attachmentMode = default;
        public AttachmentMode AttachmentMode
        {
            get => _attachmentMode;
            set => SetProperty(ref _attachmentMode, value);
        }

        private bool _isOrderVisible = default;
        public bool IsOrderVisible
        {
            get => _isOrderVisible;
            set => SetProperty(ref _isOrderVisible, value);
        }

        private bool _areObjectsLocked = default;
        public bool AreObjectsLocked
        {
            get => _areObjectsLocked;
            set => SetProperty(ref _areObjectsLocked, value);
        }

        [OdinSerialize]
        public bool WasLastTrainingSuccessful
        {
            // Computed on each read from AppManager.CurrentAssemblyData rather than from
            // CurrentAssemblyImportData, and there is no setter.
            get
            {
                AttachmentManager attachmentManager = AppManager.CurrentAssemblyData.AttachmentManager;
                if (attachmentManager == null)
                    return false;

                // True only when there are no wrongly assembled and no wrongly ordered
                // attachables; with no attachment manager the result is false.
                return !attachmentManager.WrongAssembledAttachables.Any() && !attachmentManager.WrongOrderedAttachables.Any();
            }
        }

        public AttachmentManager CurrentAttachmentManager => CurrentAssemblyImportData?.AttachmentManager;
        public ModularSystemManager CurrentModularSystemManager
        {
            get => _currentModularSystemManager;
            set
            {
                // Prevents a second subscription of the same handlers when the same manager is
                // assigned again.
                if (value == _currentModularSystemManager)
                    return;

                // Order matters: detach from the old manager before the field changes, and attach
                // to the new one after.
                UnregisterModularStepEvents(_currentModularSystemManager);
                _currentModularSystemManager = value;
                RegisterModularStepEvents(_currentModularSystemManager);
            }
        }

        public IWorkTimeTracker CurrentWorkTimeTracker => CurrentAssemblyImportData?.WorkTimeSystem?.WorkTimeTracker;
        public TimeMarkerRegistry CurrentTimeMarkerRegistry => CurrentAssemblyImportData?.WorkTimeSystem?.TimeMarkerRegistry;

        [Inject]
        void Initialize(AssemblyImporter assemblyImporter)
        {

            // The importer is stored first because RegisterEvents and Deinitialize both rely on
            // it.
            _assemblyImporter = assemblyImporter;
            HasImportedAssemblies = _assemblyImporter.HasImportedAssemblies;
            // Going through the property also subscribes to the step events of this data's modular
            // system manager.
            CurrentAssemblyImportData = AppManager.CurrentAssemblyData;
            RegisterEvents(_assemblyImporter);
        }

        /// <summary>
        /// Passes the current manager, so the step handlers of whichever manager is active at
        /// teardown are removed too.
        /// </summary>
        public void Deinitialize() => UnregisterEvents(_assemblyImporter, CurrentModularSystemManager);

        private void UpdateActiveTraining(AppManager.AssemblyImportArgs assemblyImportArgs)
        {
            // Detaches from the previous assembly's data so that training changes there no longer
            // update this model.
            if (_currentAssemblyImportArgs != null)
                _currentAssemblyImportArgs.AssemblyImportData.ActiveTrainingChanged -= CurrentAssembly_ActiveTrainingChanged;

            _currentAssemblyImportArgs = assemblyImportArgs;

            // Reads CurrentAssemblyImportData rather than the args, so callers must set that
            // property first.
            UpdateActiveTraining();

            assemblyImportArgs.AssemblyImportData.ActiveTrainingChanged += CurrentAssembly_ActiveTrainingChanged;
        }

        /// <summary>
        /// Null import data clears the active training file.
        /// </summary>
        private void UpdateActiveTraining() => ActiveTrainingFile = CurrentAssemblyImportData?.ActiveTraining;

        private void RegisterEvents(AssemblyImporter assemblyImporter)
        {
            AppManager.CurrentAssemblySwitched += AppManager_CurrentAssemblySwitched;

            assemblyImporter.OnImportFinished += AssemblyImporter_ImportFinished;
            // Static event on the type, unlike the instance event OnImportFinished above.
            AssemblyImporter.OnAllAssemblyFilesDeleted += AssemblyImporter_AllAssemblyFilesDeleted;

            // Static events, so training and part events from any attachment manager reach this
            // model.
            AttachmentManager.TrainingStarted += AttachmentManager_TrainingStarted;
            AttachmentManager.TrainingEnded += AttachmentManager_TrainingEnded;
            AttachmentManager.TrainingCompleted += AttachmentManager_TrainingCompleted;
            AttachmentManager.AnyPartAttached += AttachmentManager_AnyPartAttached;
            AttachmentManager.AnyPartDetached += AttachmentManager_AnyPartDetached;
        }

        private void UnregisterEvents(AssemblyImporter assemblyImporter, ModularSystemManager modularSystemManager)
        {
            AppManager.CurrentAssemblySwitched -= AppManager_CurrentAssemblySwitched;

            assemblyImporter.OnImportFinished -= AssemblyImporter_ImportFinished;
            AssemblyImporter.OnAllAssemblyFilesDeleted -= AssemblyImporter_AllAssemblyFilesDeleted;

            AttachmentManager.TrainingStarted -= AttachmentManager_TrainingStarted;
            AttachmentManager.TrainingEnded -= AttachmentManager_TrainingEnded;
            AttachmentManager.TrainingCompleted -= AttachmentManager_TrainingCompleted;
            AttachmentManager.AnyPartAttached -= AttachmentManager_AnyPartAttached;
            AttachmentManager.AnyPartDetached -= AttachmentManager_AnyPartDetached;

            UnregisterModularStepEvents(modularSystemManager);
        }
        private void RegisterModularStepEvents(ModularSystemManager modularSystemManager)
        {
            // A null manager is ignored, which allows the setter to pass through a cleared value.
            if (modularSystemManager != null)
            {
                modularSystemManager.OnStepConfirmed += ModularStepSystem_StepConfirmed;
                modularSystemManager.OnStepUndo += ModularStepSystem_StepUndo;
            }
        }

        /// <summary>
        /// Removing an entry that is not present does nothing.
        /// </summary>
        private void ModularStepSystem_StepUndo(object sender, Step step) => ActualStepInstallationOrder.Remove(step.Data);

        private void ModularStepSystem_StepConfirmed(object sender, Step step) => ActualStepInstallationOrder.Add(step.Data);

        /// <summary>
        /// Detaching a part removes its first matching entry; detaching a part that is not in the
        /// list changes nothing.
        /// </summary>
        private void AttachmentManager_AnyPartDetached(AttachmentManager sender, Attachments.Attachable attachable) => ActualStepInstallationOrder.Remove(attachable);
        
        private void AttachmentManager_AnyPartAttached(AttachmentManager sender, Attachments.Attachable attachable) => ActualStepInstallationOrder.Add(attachable);

        private void UnregisterModularStepEvents(ModularSystemManager modularSystemManager)
        {
            if (modularSystemManager != null)
            {
                modularSystemManager.OnStepConfirmed -= ModularStepSystem_StepConfirmed;
                modularSystemManager.OnStepUndo -= ModularStepSystem_StepUndo;
            }
        }

        private void AppManager_CurrentAssemblySwitched(AppManager.AssemblyImportArgs assemblyImportArgs)
        {
            // Import data is set first so that UpdateActiveTraining reads the newly switched
            // assembly.
            CurrentAssemblyImportData = assemblyImportArgs.AssemblyImportData;
            UpdateActiveTraining(assemblyImportArgs);
        }

        private void CurrentAssembly_ActiveTrainingChanged(TrainingFile trainingFile) => UpdateActiveTraining();

        /// <summary>
        /// Only ever sets true; the value is reset a frame later by
        /// ResetTrainingCompletedTriggerAsync.
        /// </summary>
        private void AttachmentManager_TrainingCompleted(object sender, AttachmentManager a) => WasTrainingCompletedTrigger = true;

        /// <summary>
        /// Either transition goes through the IsTrainingStarted setter, so ending a training also
        /// clears the recorded order.
        /// </summary>
        private void AttachmentManager_TrainingEnded(object sender, AttachmentManager attachmentManager) => IsTrainingStarted = false;
        private void AttachmentManager_TrainingStarted(object sender, AttachmentManager attachmentManager) => IsTrainingStarted = true;
        
        private void AssemblyImporter_AllAssemblyFilesDeleted()
        {
            // Setting CurrentAssemblyImportData to null also drops the modular step subscriptions
            // through the setter chain.
            ActiveTrainingFile = null;
            HasImportedAssemblies = false;
            CurrentAssemblyImportData = null;
        }
        /// <summary>
        /// Only ever sets true; the flag goes back to false only when all assembly files are
        /// deleted.
        /// </summary>
        private void AssemblyImporter_ImportFinished(object sender, AssemblyImportData e) => HasImportedAssemblies = true;
    }
}
