/*
 * Runs a VisionLib model-tracking session for one hierarchy element that the user selects.
 * Initialize fetches services and reads settings, then waits for a one-shot ConfigFileCreated
 * callback. That callback creates the tracking components, hooks the ModelTrackingMediator events
 * and runs the initializer. StartTrackingOfSelectedElements checks that exactly one element is
 * selected and wraps the hierarchy root in a helper parent at that element's pose.
 * StartModelTracking, guarded by _isTrackerStarted, then applies license, tracker start, settings
 * and foreign manipulation. Apply, cancel and relearn events stop tracking and reset the init
 * pose; in a multi-user session, apply and cancel also push the reference transform. A 2D-mode
 * toggle hides tracking meshes and shows a debug camera image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API.Native;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class VisionLibModelTrackingMediator : BaseCalnoDexMediator
    {
        public bool UseIsar;
        public bool UseAutoInit;

        [SerializeField]
        private GameObject ModelTrackingInitGUI;

        [SerializeField]
        private LicensingService _licensing;

        [SerializeField]
        private UsedTrackingMediatorContainer _usedMediators;

        [SerializeField]
        private UnityTrackingFeedbackEvents _events;

        [SerializeField]
        private TrackingComponents trackingComponents;

        [SerializeField]
        private SettingComponents _settingComponents;

        internal SettingComponents Settings => _settingComponents;

        [SerializeField]
        private List<MeshRenderer> DisabledMeshesFor2DMode;

        private TrackingReferenceDescription _trackingReferenceDescription;
        /// <summary>
        /// Guards start and stop so each runs at most once per session; StopModelTracking clears
        /// it.
        /// </summary>
        private bool _isTrackerStarted = false;
        private readonly AresTrackingStateProvider _aresTrackingStateProvider = new AresTrackingStateProvider();
        public AresTrackingStateProvider TrackingStateProvider => _aresTrackingStateProvider;
        public DeviceModel DeviceModel => _currentDeviceModel;
        public TrackingSettings TrackingSettings => _newSettings;

        internal SettingComponents SettingComponents => _settingComponents;

        private DeviceModel _currentDeviceModel;
        private TrackingSettings _newSettings;
        private ICalriNiaSelectionService _selectionService;
        private MultiUserService _multiUserService;
        private VisionLibLicenseProvider _licensingProvider;
        private IModelTrackingGuiEvents _modelTrackingGuiEvents;
        
        /// <summary>
        /// Awake uses _modelTrackingGuiEvents set here, so injection has to happen before Awake.
        /// SettingComponents is also injected before Initialize hands it this mediator.
        /// </summary>
        [Inject]
        private void Inject(DiContainer diContainer, VisionLibLicenseProvider visionLibLicenseProvider,
            IModelTrackingGuiEvents modelTrackingGuiEvents)
        {
            diContainer.Inject(SettingComponents);
            _licensingProvider = visionLibLicenseProvider;
            _modelTrackingGuiEvents = modelTrackingGuiEvents;
        }

        protected override void Awake()
        {
            base.Awake();
            // Removed in OnDestroy, not OnDisable, so 2D toggles still arrive while the component
            // is disabled.
            _modelTrackingGuiEvents.OnToggle2DMode.AddListener(Gui_Toggled2dMode);
        }

        public override void Initialize()
        {
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
             // The device model is fixed here and not derived from the running hardware.
             _currentDeviceModel = DeviceModel.HoloLens_2;
            ReInitialize();
        }

        private void ReInitialize()
        {
            _newSettings = _usedMediators.ModelTrackingMediator.GetSettings();

            // Subscribed before EnsureConfigFile so the event is not missed if it is raised during
            // that call; each ReInitialize subscribes again.
            _settingComponents.ConfigFileCreated += Settings_ConfigFileCreated;
            _settingComponents.Initialize(this);
            _settingComponents.EnsureConfigFile(true);
        }

        private void Settings_ConfigFileCreated(ICalriNiaFile configFile)
        {
            // Unsubscribing first makes this a one-shot handler, so later config file events do
            // not instantiate the tracking components again.
            _settingComponents.ConfigFileCreated -= Settings_ConfigFileCreated;
            // On failure nothing is registered and the initializer does not run, so no tracking
            // events reach this mediator.
            if (!trackingComponents.InstantiateTrackingComponents(this))
            {
                Debug.LogError("Basic initialization for vision lib failed !");
                return;
            }

            // Events are hooked before the runtime parameters and the initializer run, so settings
            // or apply signals raised during initialization are handled.
            RegisterEvents();
            _settingComponents.InitializeRuntimeParameters();
            trackingComponents.Initializer.Initialize(this);
        }


        private void RegisterEvents()
        {
            _events.RegisterTrackingStateUnityEvents(trackingComponents.TrackingStateProvider);
            
            var modelTrackingMediator = _usedMediators.ModelTrackingMediator;
            modelTrackingMediator.OnSettingsChanged +=
                ModelTrackingMediator_SettingsChanged;
            modelTrackingMediator.OnApplyTracking.AddListener(ModelTrackingMediator_TrackingApplied);
            modelTrackingMediator.OnCancelTracking.AddListener(ModelTrackingMediator_TrackingCancelled);
            modelTrackingMediator.OnResetTracking.AddListener(ModelTrackingMediator_OnTrackingReset);
        }
        private void OnDisable()
        {
            DeregisterEvents();
        }
        
        private void DeregisterEvents()
        {
        
            _events.DeregisterTrackingStateUnityEvents(trackingComponents.TrackingStateProvider);
            var modelTrackingMediator = _usedMediators.ModelTrackingMediator;
            modelTrackingMediator.OnSettingsChanged -=
                ModelTrackingMediator_SettingsChanged;
            modelTrackingMediator.OnApplyTracking.RemoveListener(ModelTrackingMediator_TrackingApplied);
            modelTrackingMediator.OnCancelTracking.RemoveListener(ModelTrackingMediator_TrackingCancelled);
        }

        private void StartModelTracking()
        {
            // Repeated calls are no-ops until StopModelTracking resets the flag.
            if (_isTrackerStarted)
            {
                return;
            }
            _isTrackerStarted = true;
            
            // The ARES state provider takes its target name from the VisionLib state provider's
            // anchor before it is activated.
            var targetName = trackingComponents.TrackingStateProvider.trackingAnchorName;
            _aresTrackingStateProvider.TrackingTargetName = targetName;
            _aresTrackingStateProvider.Activate();

            // A license string is stored only when an internal license exists;
            // StartTrackingWithIsarIntrinsics then chooses its license path by whether that string
            // is empty.
            if (_licensingProvider.IsInternalLicenseAvailable)
            {
                ApplyLicense();
            }
            
            // Order: tracking starts with the license set, then settings are applied to the
            // running tracker, then manipulation begins, and listeners hear OnTrackingStarted
            // last.
            StartTrackingWithIsarIntrinsics();
            _settingComponents.ApplyAllSettings();
            StartManipulation();
            OnTrackingStarted();
        }

        private void ApplyLicense()
        {
            var content = _licensingProvider.GetLicenseContent();

            AddLicenseAsString(content);
        }

        private void OnTrackingStarted()
        {
            _events.OnTrackingStarted?.Invoke();
        }

        private void StopModelTracking()
        {
            if (!_isTrackerStarted)
            {
                return;
            }

            // Teardown runs deactivate, hard reset, stop, camera-selection cancel and component
            // removal; the flag is cleared only afterwards.
            _aresTrackingStateProvider.DeActivate();
            trackingComponents.ModelTracker.ResetTrackingHard();
            trackingComponents.TrackingManager.StopTracking();
            trackingComponents.TrackingConfig.CancelCameraSelection();

            trackingComponents.RemoveTrackingModelComponents();

            _isTrackerStarted = false;
            StopManipulation();
            DeActivateDebugImage();

            // The stopped notifications are queued to the main thread from a worker task, so they
            // fire after this method returns, not inside it.
            Task.Run(
                () => { CalnoDex.EnqueueActionToMainThreadQueue(OnModelTrackingStopped); });
        }

        private void OnModelTrackingStopped()
        {
            _events.OnTrackingStopped?.Invoke();
            ModelTrackingStopped?.Invoke();
        }

        public event Action ModelTrackingStopped;

        private void StartManipulation()
        {
            var manipulationEventArgs = new ManipulationEventArgs();
            // This mediator is the owner of the foreign manipulation; StopManipulation ends it
            // with the same reference.
            _usedMediators.ManipulationMediator.StartForeignManipulation(this, manipulationEventArgs);
        }

        private void StopManipulation()
        {
            _usedMediators.ManipulationMediator.EndForeignManipulation(this);
        }

        public void StartTrackingOfSelectedElements()
        {
            if (_isTrackerStarted)
            {
                Debug.LogWarning("Tracker has already started. Will not start again", this);
                return;
            }

            if (!GetSelectedElements(out var selectedElements))
            {
                HudNotification.Instance.ToastMessageWorldspace.Show("Select the tracked model in the hierarchy!");
                Debug.Log("No Elements Selected for Model Tracking");
                return;
            }

            // Exactly one element is accepted; with two selected the user gets a toast and nothing
            // starts.
            if (selectedElements.Count > 1)
            {
                HudNotification.Instance.ToastMessageWorldspace.Show("Select only one model");
                return;
            }

            // FirstOrDefault yields the single selected element confirmed above.
            _trackingReferenceDescription = GetTrackingDescription(selectedElements.FirstOrDefault());
            trackingComponents.AddTrackingModelComponent(_trackingReferenceDescription);
            trackingComponents.InitPoseInitializer.SetContentAndInitialize(_trackingReferenceDescription);
            StartModelTracking();
        }

        private bool GetSelectedElements(out List<HierarchyTreeElement> selectedElements)
        {
            // ToList takes a snapshot, so later selection changes do not affect this call.
            selectedElements = _selectionService.CurrentlySelectedHierarchyElements.ToList();
            if (selectedElements.Count == 0)
            {
                return false;
            }

            return true;
        }

        private TrackingReferenceDescription GetTrackingDescription(HierarchyTreeElement selection)
        {
            var trackingReferenceDescription = new TrackingReferenceDescription();
            var mNode = selection.ModelNode;
            var rootGo = selection.HierarchyTree.Roots[0].ModelNode
                .gameObject; // Temporarily, we use the root of the hierarchy, since it will always be the Static Root, containing element 0
            trackingReferenceDescription.TrackingRootStartingTransformInfo =
                new TransformInfo(rootGo.transform);

            // The original parent is recorded in the description before the root is moved under
            // the helper.
            var rootgoOrigParent = rootGo.transform.parent;
            trackingReferenceDescription.TrackingRootGoOrigParent = rootgoOrigParent;

            // The helper is created at the selected node's world pose and placed under the root's
            // original parent. The root is then reparented under it, both with worldPositionStays
            // true, so nothing moves visibly, but moving the helper moves the whole hierarchy
            // about the selected node.
            var rootGoHelperParent = new GameObject("TrackingHelperParent").transform;
            rootGoHelperParent.SetPositionAndRotation(mNode.position, mNode.rotation);
            trackingReferenceDescription.TrackingRootGoHelperParent = rootGoHelperParent;
            rootGoHelperParent.SetParent(rootgoOrigParent, true);
            rootGo.transform.SetParent(rootGoHelperParent, true);

            var transformInformation = new TransformInfo(mNode);
            trackingReferenceDescription.StartTransformInformation = transformInformation;
            trackingReferenceDescription.TrackingReferenceGo = mNode.gameObject;

            // The element's mesh renderer property value becomes the manipulation info for the
            // tracked reference.
            var property = selection.GetProperty<ElementMeshRenderersProperty>();

            trackingReferenceDescription.TrackingRefManipulationInfo =
                property.Value;

            return trackingReferenceDescription;
        }

        private void ModelTrackingMediator_SettingsChanged(TrackingSettings settings)
        {
            _newSettings = settings;

            // When a relearn is needed, a handler that only removes itself is attached before
            // stopping. If tracking is not running, StopModelTracking returns early and the
            // handler stays attached until a later stop.
            if (settings.RelearnNecessary)
            {
                ModelTrackingStopped += ModelTrackingMediator_TrackingStopped;
                StopModelTracking();
            }
            else
                UpdateSettings();
        }

        private void UpdateSettings()
        {
            // Debug logging only when LogDebugSettings is set, Error otherwise; the debug view is
            // activated either way.
            var logLevel = VLSDK.LogLevel.Debug;
            if (!_newSettings.DebugSettings.LogDebugSettings)
                logLevel = VLSDK.LogLevel.Error;

                trackingComponents.TrackingManager.logLevel = logLevel;
                trackingComponents.GeneralSettings.logLevel = logLevel;

                trackingComponents.Initializer.ActivateDebugView();
            
            _settingComponents.UpdateSettings();
        }

        private void ModelTrackingMediator_TrackingApplied()
        {
            // Apply stops the tracker, resets the pose initializer and restores any meshes hidden
            // for 2D mode before the multi-user sync.
            StopModelTracking();
            ResetTrackerAfterApply();
            ShowAllTrackingComponents(true);

            if (_multiUserService.IsInSession)
            {
                var trackingReference = _trackingReferenceDescription.TrackingReferenceGo;
                _multiUserService.SyncTransformHard(trackingReference.transform);
            }
        }

        private void ModelTrackingMediator_TrackingCancelled()
        {
            // A null description means tracking was never set up from a selection, so cancel does
            // nothing.
            if (_trackingReferenceDescription == null){
                return;
            }
            StopModelTracking();
            ResetTrackerAfterCancel();
            ShowAllTrackingComponents(true);

            if (_multiUserService.IsInSession)
            {
                var trackingReference = _trackingReferenceDescription.TrackingReferenceGo;
                _multiUserService.SyncTransformHard(trackingReference.transform);
            }
        }

        private void ModelTrackingMediator_OnTrackingReset()
        {
            // A soft reset leaves the tracker running and keeps _isTrackerStarted set.
            trackingComponents.ModelTracker.ResetTrackingSoft();
        }

        private void ModelTrackingMediator_TrackingStopped()
        {
            ModelTrackingStopped -= ModelTrackingMediator_TrackingStopped;
        }

        private void ResetTrackerAfterCancel()
        {
            trackingComponents.InitPoseInitializer.ResetAfterCancel();
        }

        private void ResetTrackerAfterApply()
        {
            trackingComponents.InitPoseInitializer.ResetAfterApply();
        }

        private void Gui_Toggled2dMode(bool toggle2D)
        {
            if (toggle2D)
            {
                ToggleDebugImage(true);
                ShowAllTrackingComponents(false);
            }
            else
            {
                ToggleDebugImage(false);
                ShowAllTrackingComponents(true);
            }
        }

        private void ShowAllTrackingComponents(bool showComponents)
        {
            // Only renderers that are enabled are disabled and recorded, so restoring never turns
            // on renderers that were already off. A second hide finds them disabled and adds no
            // duplicates.
            foreach (var trackingModel in trackingComponents.TrackingModels)
            {
                if (!showComponents)
                {
                    var meshRendererComponents = trackingModel.GetComponentsInChildren<MeshRenderer>();
                    foreach (var meshRendererComponent in meshRendererComponents)
                    {
                        if (meshRendererComponent.enabled)
                        {
                            meshRendererComponent.enabled = false;
                            DisabledMeshesFor2DMode.Add(meshRendererComponent);
                        }
                    }
                }
            }

            // Re-enables every recorded renderer and empties the list; with nothing hidden this
            // does nothing.
            if (showComponents)
            {
                foreach (var meshRenderer in DisabledMeshesFor2DMode)
                {
                    meshRenderer.enabled = true;
                }

                DisabledMeshesFor2DMode.Clear();
            }
        }

        public GameObject DebugImagePrefab;
        private DebugImage _debugImage;
        private GameObject _debugImageGameObject;
        private string _licenseString;

        public void OpenInitializeGui()
        {
            ModelTrackingInitGUI.SetActive(true);
        }

        public void CloseInitializeGui()
        {
            ModelTrackingInitGUI.SetActive(false);
        }

        /// <summary>
        /// The GUI closes before tracking starts, even when the selection checks then reject the
        /// start.
        /// </summary>
        public void OnButtonUnityEvent_ConfirmInitializePosition()
        {
            CloseInitializeGui();
            StartTrackingOfSelectedElements();
        }

        private void ToggleDebugImage(bool toggleDebugImage)
        {
            if (toggleDebugImage)
                ActivateDebugImage();
            else
                DeActivateDebugImage();
        }

        public void ActivateDebugImage()
        {
            // Created lazily under the main camera and reused afterwards; Unity's bool check also
            // recreates it if the instance was destroyed.
            if (!_debugImage)
            {
                _debugImageGameObject =
                    Instantiate(DebugImagePrefab, CameraCache.Main.transform);
                _debugImage = _debugImageGameObject.GetComponentInChildren<DebugImage>();
            }

            _debugImage.gameObject.SetActive(true);
            _debugImage.ShowDebugImage(true);
        }

        public void DeActivateDebugImage()
        {
            // Does nothing if the debug image was never created.
            if (_debugImage)
            {
                _debugImage.gameObject.SetActive(false);
                _debugImage.ShowDebugImage(false);
            }
        }

        private void OnDestroy()
        {
            // Returns only when there is no TrackingManager and no session is running; otherwise
            // tracking is stopped and the listeners are removed.
            if (!trackingComponents.TrackingManager && !_isTrackerStarted)
                return;
            trackingComponents.TrackingManager.StopTracking();
            trackingComponents.TrackingConfig.CancelCameraSelection();

            _events.DeregisterTrackingStateUnityEvents(trackingComponents.TrackingStateProvider);
            
            _modelTrackingGuiEvents.OnToggle2DMode.RemoveListener(Gui_Toggled2dMode);
        }

        public void StartTrackingWithIsarIntrinsics()
        {
            // Which branch runs depends on whether ApplyLicense stored a license string during
            // StartModelTracking.
            if (string.IsNullOrEmpty(_licenseString))
            {
                SetLicenseAndCalibrationInTrackingManager();
            }
            else
            {
                AddLicenseContentToTracker();
            }

            trackingComponents.TrackingConfig.StartTrackingWithParameters(false);
        }

        public void AddLicenseAsString(string license)
        {
            _licenseString = license;
        }

        private void AddLicenseContentToTracker()
        {
            // Writes into the shared TrackingManager singleton's license file, so it affects every
            // user of that instance.
            TrackingManager.Instance.licenseFile.content = _licenseString;
            if (string.IsNullOrEmpty(_licenseString))
                Debug.LogError("No valid license found !");
        }

        private void SetLicenseAndCalibrationInTrackingManager()
        {
        }
    }
}
