/*
 * Picks the active assembly model from the AssemblyImporter's events and drives the app mode
 * (Admin, Training, FreeHand) for it. It also applies per-mode snapping, order and lock states and
 * runs QR-code realignment of the model. Start subscribes to the importer. The first initializing
 * import calls InitializeAssembly, and the first finished import becomes CurrentAssemblyData and
 * starts the default mode. Later imports go through SwitchToLatestAssemblyAsync, which resets the
 * older models and restores the previous mode. Deleting every file deinitializes everything. The
 * static CurrentAssemblyData and the instance's _currentAppMode are shared through static getters,
 * and many async void methods wait a frame so that flags and events settle in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Training;
using CalriNia.Assembly.Training.Definitions;
using CalriNia.Assembly.Utilities;
using CalriNia.Assembly.Utilities.Classification;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.LogUtils;
using CalriNia.Services.HierarchyService;
using JetBrains.Annotations;
using UnityEngine;
using Exception = System.Exception;

namespace CalriNia.Assembly.Core
{
	/// <summary>
	/// The negative execution order runs this component's Unity callbacks before scripts at the
	/// default order. RequireComponent guarantees the AssemblyImporter that Start fetches with
	/// GetComponent.
	/// </summary>
	[DefaultExecutionOrder(-100)]
	[RequireComponent(typeof(AssemblyImporter))]
	public class AppManager : Singleton<AppManager>
	{
		#region INJECTS

		/// <summary>
		/// These Zenject-injected mediators are read by the QR realignment flow and the state
		/// setters, so they must be bound in the container before those paths run.
		/// </summary>
		[Zenject.Inject]
		private WorkInstructionsModel _workInstructionsModel;
		[Zenject.Inject]
		private SceneManagementMediator _sceneManagementMediator;
		[Zenject.Inject]
		private SelectionPanelMediator _selectionPanelMediator;
		[Zenject.Inject]
		private ImageTrackingHandler _imageTrackingHandler;
		[Zenject.Inject]
		private RealignmentMediator _realignmentMediator;

		#endregion
		#region Public Variables

		/// <summary>
		/// Invokes this Handler if the objects of the current Assembly are reset to their initial state.
		/// Provides the <b>Data of the loaded Assembly</b>
		/// </summary>
		public event Action<AssemblyImportData> ResetInitialized;
		/// <summary>
		/// Invokes this Handler if a <b>TrainingDifficulty</b> was changed.
		/// Provides the <b>new TrainingDifficulty</b>
		/// </summary>
		public event Action<TrainingDifficulty> TrainingDifficultyChanged;

		/// <summary>
		/// Invokes this Handler if the <see cref="AppMode"/> was newly set or if it already was of this value.
		/// Provides the <b>new <see cref="AppMode"/></b>
		/// </summary>
		[UsedImplicitly]
		public static event EventHandler<AppMode> AppModeSwitched;
		/// <summary>
		/// Invokes this Handler if the <b>undo/redo</b> buttons should be synced.
		/// </summary>
		[UsedImplicitly]
		public static EventHandler<AttachmentManager> RequestedUndoRedoButtonsSync;
		/// <summary>
		/// Invokes this Handler if the current Assembly changed.
		/// Provides the <b>new Assembly</b> and wherether it's the first Assembly that is switched.
		/// </summary>
		public static event Action<AssemblyImportArgs> CurrentAssemblySwitched;
		/// <summary>
		/// Invokes this Handler if the realignment by QR was finished.
		/// </summary>
		public static event Action ManualRealignment;
		/// <summary>
		/// Invokes this Handler if the DoOverlay-setting was changed.
		/// Provides the current state of the setting.
		/// </summary>
		public static event Action<bool> OverlaySettingUpdated;
		/// <summary>
		/// Invokes this Handler if the AssemblyManager has changed it's admin mode setting.
		/// Provides the current state of the setting.
		/// </summary>
		public static event Action<bool> AdminModeSettingChanged;

		[UsedImplicitly]
		[field: SerializeField]
		public bool HidePreviousStepsInAdminMode { get; private set; } = false;

		[field: Tooltip("Instead of display Admin Mode or Training Mode the Menus will display the Trainings Name.")]
		[UsedImplicitly]
		[field: SerializeField]
		public bool ReplaceHandMenuTitleWithScenarioName { get; private set; }

		/// <summary>
		/// Should the *Virtual* instance be disabled when an instance with the same model is found?.
		/// </summary>
		[Tooltip("This will hide all Objects that are no Modular Step (disables their MeshRenderer).\nThe Status Object needs to be marked in VIPRA to be properly affected by this setting.")]
		[UsedImplicitly]
		[SerializeField]
		private bool _doOverlayRealPendant;

		/// <summary>
		/// Reads the serialized field through the singleton instance; ApplyOverlaySetting
		/// overwrites that field whenever it gets a forced state, so the value can change at
		/// runtime.
		/// </summary>
		public static bool DoOverlayRealPendant => Instance._doOverlayRealPendant;
		/// <summary>
		/// MR.AR setting to hide the virtual dummy objects.
		/// </summary>
		[field: Tooltip("This will hide all Virtual Objects that have no Modular Step (disabled the GameObjects).")]
		[UsedImplicitly]
		[field: SerializeField]
		public bool DoHideVirtualDummyObjects { get; private set; }
		[field: Tooltip("This will generate all Assembly related Folders on Startup.")]
		[field: SerializeField]
		public bool AutogenerateAssemblyFolders { get; private set; }

		#endregion
		#region Editor Fields

		/// <summary>
		/// The Admin Mode is only here for Internal use and is not supposed to be
		/// used in the full Version.
		/// </summary>
		[field: SerializeField]
		public bool AllowAdminMode { get; private set; } = true;

		/// <summary>
		/// These notification containers are handed to the notification service by Export and
		/// SwitchToEasyModeResetDialog; the difficulty-reset one also gets ResetTrainingAsync bound
		/// to its buttons.
		/// </summary>
		[UsedImplicitly]
		[SerializeField]
		private ARESAcknowledgementNotificationContainer _sequenceSavedNotification;
		[UsedImplicitly]
		[SerializeField]
		private ARESAcknowledgementNotificationContainer _sequenceFailedNotification;
		[UsedImplicitly]
		[SerializeField]
		private ARESAcknowledgementNotificationContainer _setupIncompleteNotification;
		[UsedImplicitly]
		[SerializeField]
		private ARESAcknowledgementNotificationContainer _setupIncompleteVirtualAttachablesNotification;
		[UsedImplicitly]
		[SerializeField]
		private ARESAcknowledgementNotificationContainer _difficultySwitchResetNotification;

		[SerializeField]
		private CompatibilityManager _compatibilityManager = new CompatibilityManager();

		/// <summary>
		/// Initialized in InitializeAssembly and disposed in DeinitializeAssemblyAsync;
		/// CurrentDevice reads its ActiveDevice.
		/// </summary>
		[SerializeField]
		private PlatformProviderListener _platformManager = new PlatformProviderListener();

		/// <summary>
		/// Stays null until the first initializing import runs InitializeAssembly, which builds it
		/// from the controller panel prefab.
		/// </summary>
		private AssemblyFeatureManager _assemblyFeatureManager;

		/// <summary>
		/// Resolved in Start from CalnoDex and used to show the notification containers above.
		/// </summary>
		private ICalriNiaNotificationService _notificationService;

		/// <summary>
		/// The Current Active App Mode
		/// </summary>
		[field: Tooltip("The Current Active App Mode")]
		[SerializeField, UsedImplicitly]
		private AppMode _currentAppMode = AppMode.Uninitialized;
		/// <summary>
		/// The Default <see cref="AppMode"/> that will be activated after the first Assembly was detected and initialized.
		/// </summary>
		[SpaceAttribute]
		[Tooltip("The Default Mode that will be initialized after an Assembly supported Model was detected.")]
		[SerializeField] private AppMode _defaultMode;
		/// <summary>
		/// The Default <see cref="_defaultTrainingDifficulty"/> that will be activated after the first Assembly was detected and initialized if it is Unspecified automatically switches to Easy.
		/// </summary>
		[SerializeField, Space, Tooltip("The Default Training Difficulty that will be applied after an Assembly supported Model was detected. If it is Unspecified the Difficulty will automatically be set to Easy.")]
		private TrainingDifficulty _defaultTrainingDifficulty = TrainingDifficulty.Unspecified;
		/// <summary>
		/// The <see cref="_currentTrainingDifficulty"/> inside the current Training File.
		/// </summary>
		[SerializeField, Tooltip("The Current Active Difficulty for Training Mode")]
		private TrainingDifficulty _currentTrainingDifficulty = TrainingDifficulty.Unspecified;

		/// <summary>
		/// Specifies the default state for each AppMode ([Admin, Training, Practice]).
		/// The value order must be the same as the actual Enum-ID.
		/// </summary>
		[SerializeField, Space, Tooltip("Default States for the Modes: \n• Admin\n• Training\n• Free-Hand")]
		private DefaultAppModeState[] _defaultAppModeStates = new DefaultAppModeState[]
		{
			new DefaultAppModeState(true, true, true),
			new DefaultAppModeState(true, true, true),
			new DefaultAppModeState(true, true, false),
		};

		/// <summary>
		/// Passed to the AssemblyFeatureManager constructor on each InitializeAssembly.
		/// </summary>
		[SerializeField] private GameObject _controllerPanelPrefab;

		#endregion

		#region Private Variables		

		/// <summary>
		/// Holds the mode that was active when a further import started, so ApplyPreviousAppMode
		/// can re-enter it after SwitchToLatestAssemblyAsync.
		/// </summary>
		private AppMode _previousAppMode;
		private AssemblyImporter _importer;
		/// <summary>
		/// Init is called again before each training-file lookup and after each successful export,
		/// so newly written files are seen.
		/// </summary>
		private TrainingLoader _trainingLoader = new TrainingLoader();

		/// <summary>
		/// Set during deinitialization and cleared by the next finished import;
		/// StartDefaultAppModeAsync checks it after its wait, so a model deleted meanwhile aborts
		/// the default mode.
		/// </summary>
		private bool _isGettingUninitialized;

		/// <summary>
		/// Set only after the first assembly is fully taken over in
		/// AssemblyImporter_OnImportFinished; StartDefaultAppModeAsync blocks until then.
		/// </summary>
		private bool _isInitialized;

		/// <summary>
		/// Raised by ApplyPreviousAppMode and consumed by ApplyPreviousState, choosing whether
		/// LoadPreviousOrDefaultStates keeps previous states or applies the defaults.
		/// </summary>
		private bool _hasPreviousAssemblyStatesToApply;

        private TrainingDifficulty _previousTrainingDifficulty;

		/// <summary>
		/// True while an automatically started QR alignment is awaited; manual realignment requests
		/// return early while it is set.
		/// </summary>
		private bool _isAutomaticAlignment = false;
		
		/// <summary>
		/// The running alignment; IsAligningToTransformation reports whether it is still
		/// incomplete.
		/// </summary>
		private Task _transformationAlignmentTask;
        /// <summary>
        /// Cancelling this token aborts AlignToQrCodeAsync at any of its waits with an
        /// OperationCanceledException. The automatic path replaces it after each run, so the next
        /// run gets an uncancelled token.
        /// </summary>
        private CancellationTokenSource _alignmentCTS;

        #endregion

        #region Public Getter

        /// <summary>
        /// The current Assemblies Data.
        /// </summary>
        public static AssemblyImportData CurrentAssemblyData { get; private set; }
		
        /// <summary>
        /// Indicator if an action is in process that required hand menu disabling
        /// </summary>
        public bool IsHandMenuActive => false;
        /// <summary>
        /// True only when data is loaded and the mode's enum value is non-negative;
        /// LoadPreviousOrDefaultStates and SetAppMode use the same sign test to skip their per-mode
        /// work.
        /// </summary>
        public static bool IsAssemblyActive => CurrentAssemblyData != null && CurrentAppMode >= 0;
        /// <summary>
        /// Tests the _instance field rather than Instance, so with no singleton yet it answers
        /// Uninitialized instead of going through the Instance getter.
        /// </summary>
        public static AppMode CurrentAppMode => _instance != null ? Instance._currentAppMode : AppMode.Uninitialized;
        /// <summary>
        /// Falls back to Unknown when there is no instance or no platform listener.
        /// </summary>
        public static DeviceModel CurrentDevice => Instance != null && Instance._platformManager != null ? Instance._platformManager.ActiveDevice : DeviceModel.Unknown;
        
        public TrainingDifficulty CurrentTrainingDifficulty
        {
	        get => _currentTrainingDifficulty;
	        private set
	        {
		        // The change handler is called before the field is written, but it yields a frame
		        // before raising TrainingDifficultyChanged, so listeners receive the new value.
		        // Assigning the same value raises nothing.
		        if (value != _currentTrainingDifficulty)
			        OnTrainingDifficultyChanged();
		        _currentTrainingDifficulty = value;
	        }
        }

		public static bool IsInitialized => Instance._isInitialized;
		/// <summary>
		/// A null task gives true through the null-coalescing fallback, which the negation turns
		/// into false. So "aligning" means only that a task exists and has not completed yet.
		/// </summary>
		public bool IsAligningToTransformation => !(_transformationAlignmentTask?.IsCompleted ?? true);
		/// <summary>
        /// Indicator if the AppManager has active Attachables. 
        /// </summary>
        public bool HasAssemblyData => CurrentAssemblyData != null;
        /// <summary>
        /// Indicator how many non attachable parts are assembled
        /// </summary>
        public int PreassembledPartsCount => HasAssemblyData ? CurrentAssemblyData.AttachmentManager.PreassembledPartsCount : 0;
        /// <summary>
        /// Indicator if the AppManager is displaying an currently Toast.
        /// Will be used to Queue parallel giving Toasts.
        /// </summary>
        [field: SerializeField]
        public bool IsDisplayingToast { get; private set; }
        #endregion

        #region UNITY SPECIFIC METHODS

        /// <summary>
        /// Importer events are wired here once; OnAllAssemblyFilesDeleted is a static event on
        /// AssemblyImporter.
        /// </summary>
        private void Start()		
		{
			_importer = GetComponent<AssemblyImporter>();
			_notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();

			_importer.OnInitializingImportStarted += AssemblyImporter_OnInitializingStarted;
			_importer.OnImportFinished += AssemblyImporter_OnImportFinished;
			_importer.OnAssemblyFileDeleted += AssemblyImporter_OnAssemblyFileDeleted;
			AssemblyImporter.OnAllAssemblyFilesDeleted += AssemblyImporter_OnAllAssemblyFilesDeleted;
		}

		#endregion

		#region Initialization and Deinitialization

		/// <summary>
		/// Runs on the first import, or again after all files were deleted. It marks the mode as
		/// Initializing, builds the feature manager, attaches the static event handlers, starts the
		/// platform listener and creates the assembly folders.
		/// </summary>
		private void InitializeAssembly()
		{
			_currentAppMode = AppMode.Initializing;
			
			_assemblyFeatureManager = new AssemblyFeatureManager(_controllerPanelPrefab);
			SubscribeEvents();
			_platformManager.Initialize();

			AssemblyFileIOUtilities.GenerateAssemblyFolders();
		}

		/// <summary>
		/// Flags are changed before anything else, so a pending StartDefaultAppModeAsync sees
		/// _isGettingUninitialized and aborts. The mode is then set to Uninitialized, which raises
		/// AppModeSwitched. The handlers are detached and the feature manager torn down only one
		/// frame later.
		/// </summary>
		private async void DeinitializeAssemblyAsync()
		{
			_platformManager.Dispose();
			_isInitialized = false;
			_isGettingUninitialized = true;
			CurrentAssemblyData = null;
			Debug.LogWarning("All Assembly Files were deleted! Deinitializing the <b>AppManager</b> now..");

			SetAppMode(AppMode.Uninitialized);
			await Task.Yield();

			UnsubscribeEvents();
			_assemblyFeatureManager.Deinitialize();
		}

		#endregion

		#region Events

		/// <summary>
		/// These handlers are on static events, so UnsubscribeEvents must mirror every one;
		/// otherwise a later InitializeAssembly would attach them twice.
		/// </summary>
		private void SubscribeEvents()
		{
			AttachmentManager.SwitchingToEasyModeAttempted += SwitchToEasyModeResetDialog;
			AttachmentManager.FreeHandModeDetected += FreeHandMode;
			PlatformProviderListener.XRDeviceChanged += PlatformProviderListener_XRDeviceChanged;					
			FunctionalPushButton.Pushed += FunctionalPushButton_Pushed;
		}

		/// <summary>
		/// The checks run in order: the button must resolve its managing assembly, the app must be
		/// in Training mode and that assembly must be active. Training is then started on
		/// CurrentAssemblyData, or a toast reports that it already runs.
		/// </summary>
		private void FunctionalPushButton_Pushed(FunctionalPushButton functionPushButton)
		{
			if (!functionPushButton.TryGetManagingAssembly(out var assemblyData))
			{
				Debug.LogError("Could not determine the Functional Push buttons managing Assembly..", functionPushButton.gameObject);
				return;
			}
			
			if (CurrentAppMode != AppMode.Training)
			{
				Debug.LogWarning("The Functional Push Button only works in Training Mode..", functionPushButton.gameObject);
				return;
			}

			if (!assemblyData.IsActive)
			{
				Instance.ShowToastAsync("Assembly is inactive!", null, 1f);
				return;
			}

			if (!CurrentAssemblyData.AttachmentManager.IsInTrainingMode)
			{
				Debug.Log("Starting Training via Functional Push Button..", functionPushButton.gameObject);
				StartTrainingAsync();
			}
			else
			{
				Instance.ShowToastAsync("Training already active!", null, 1f);
			}
		}

		private void UnsubscribeEvents()
		{
			PlatformProviderListener.XRDeviceChanged -= PlatformProviderListener_XRDeviceChanged;
			AttachmentManager.SwitchingToEasyModeAttempted -= SwitchToEasyModeResetDialog;
			AttachmentManager.FreeHandModeDetected -= FreeHandMode;
			FunctionalPushButton.Pushed -= FunctionalPushButton_Pushed;
		}

		/// <summary>
		/// Reacts to XR device changes. QR alignment handlers are attached or detached when support
		/// changes, and a switch between two controller-capable devices involving MagicLeap is
		/// forwarded to the feature manager. The tracked fingertip joint is always reset for the
		/// new device.
		/// </summary>
		private void PlatformProviderListener_XRDeviceChanged(DeviceModel previousDevice, DeviceModel newDevice)
		{
			if (AssemblyFeatureManager.QrAlignmentSupportChanged(previousDevice, newDevice, out var wasSupported, out var isSupported))
			{
				if (wasSupported && !isSupported)
				{
					// On losing support, the automatic alignment on assembly switch and the manual
					// QR trigger are both detached, and a running alignment is cancelled through
					// its token.
					CurrentAssemblySwitched -= StartAutomaticQrCodeAlignmentAsync;
					_imageTrackingHandler.RealignByQrStarted -= ImageTrackingHandler_RealignByQrStarted;
					if (newDevice != DeviceModel.Unknown)
						Debug.Log($"Disabling Qr Code Alignment on unsupported Platform <b>'{newDevice}'</b>..");
					
					if (IsAligningToTransformation && _alignmentCTS != null)
                    {
                        _alignmentCTS.Cancel();
                        Debug.LogWarning("QR Code Scanning was currently active and was automatically cancelled..");
                    }
				}
				else
				{
                    // This branch handles any reported support change other than a loss. It
                    // creates a fresh token source before subscribing, so later alignments start
                    // with an uncancelled token.
                    _alignmentCTS?.Dispose();
                    _alignmentCTS = new CancellationTokenSource();
                    CurrentAssemblySwitched += StartAutomaticQrCodeAlignmentAsync;
                    _imageTrackingHandler.RealignByQrStarted += ImageTrackingHandler_RealignByQrStarted;
					Debug.Log($"Enabling Qr Code Alignment on supported Platform <b>'{newDevice}'</b>..");
                }
			}

			if (AssemblyFeatureManager.HasControllerSupport(previousDevice) && AssemblyFeatureManager.HasControllerSupport(newDevice))
			{
				if (previousDevice == DeviceModel.MagicLeap || newDevice == DeviceModel.MagicLeap)
				{
					_assemblyFeatureManager.DeviceModelChangedFromToMagicLeap();
				}
				
				
			}

            // HoloLens 2 tracks the index distal joint; every other device, including Unknown,
            // tracks the index tip.
            CustomHandManager.Instance.SetTrackedTipJoint(newDevice == DeviceModel.HoloLens_2 ? TrackedHandJoint.IndexDistalJoint : TrackedHandJoint.IndexTip);

		}

		/// <summary>
		/// Starts Automatic QR alignment only if the newly imported Assembly has initialized and has a transformation Pose saved.
		/// </summary>
		/// <param name="assemblyImportArgs"></param>
		private async void StartAutomaticQrCodeAlignmentAsync(AssemblyImportArgs assemblyImportArgs)
		{
			// The event can fire before the new assembly has finished initializing, so this waits
			// until CurrentAssemblyData reports IsInitialized; a null CurrentAssemblyData keeps it
			// waiting.
			await UniTask.WaitUntil(() => CurrentAssemblyData?.IsInitialized ?? false);
			
			// Alignment is skipped when the root has no saved transformation pose or the pose is
			// already applied. A root without an AssemblyRoot component only logs a warning and
			// still goes on to align.
			if (assemblyImportArgs.AssemblyImportData.AssemblyConfigInfo.RootObject.TryGetComponent(out AssemblyRoot assemblyRoot))
			{
				if (!assemblyRoot.TransformationPoseHandler.HasTransformationPose) 
					return;

				if (assemblyRoot.TransformationPoseHandler.IsTransformationApplied)
				{
					Debug.Log("Skipping automatic alignment since the Object was already aligned..", assemblyRoot.gameObject);
					return;
				}
			}
			else
			{
				Debug.LogWarning("Could not find an AssemblyRoot on the Imported Assembly model..", assemblyImportArgs.AssemblyImportData.AssemblyConfigInfo.RootObject.gameObject);
			}

            // The task is stored before awaiting, so IsAligningToTransformation is true for its
            // whole run and manual requests back off.
            _transformationAlignmentTask =  AlignToQrCodeAsync(assemblyImportArgs.AssemblyImportData.ImportId, _alignmentCTS.Token);
			try
			{
				Debug.Log("Starting automatic QR alignment since the given object has a saved Transformation Pose..", assemblyRoot != null ? assemblyRoot.gameObject : null);
				_isAutomaticAlignment = true;
				await _transformationAlignmentTask;
			}
			catch (OperationCanceledException)
            {
                _imageTrackingHandler.CloseGUI();
				RealignmentDoneOrCancelled();
            }
			finally
			{
				// Runs on success, cancellation or other failure: it clears the automatic flag and
				// swaps in a new token source, since a cancelled source cannot be reused.
				_isAutomaticAlignment = false;
                _alignmentCTS.Dispose();
                _alignmentCTS = new CancellationTokenSource();
			}
		}

		private async Task AlignToQrCodeAsync(int importId, CancellationToken ct)
		{
			// Finds the confirmed scene file whose model was imported with this import id; without
			// one there is nothing to align, so it returns normally.
			var selectionList = _sceneManagementMediator.GetConfirmedSceneFiles();
			var trial = selectionList.Find(i => i.LocalModelData.ImportArgs.ImportId == importId);
			if (trial == null)
			{
				Debug.LogError($"There is no Assembly File with Import ID <b>\"{importId}\"</b>!");
				return;
			}

			// Collects the tree's root elements, which are selected first and whose model nodes
			// are handed to image tracking.
			var rootElements = new HashSet<HierarchyTreeElement>(trial.Tree.Roots.Count);
			foreach (var root in trial.Tree.Roots)
			{
				if (!rootElements.Contains(root))
					rootElements.Add(root);
			}

			var selectionChangeDone = false;
			// SetSelection is expected to raise SelectionChanged; tracking starts only after that
			// flag is seen, or the token cancels the wait.
			_selectionPanelMediator.SelectionChanged += () => selectionChangeDone = true;
			_selectionPanelMediator.SetSelection(rootElements, false);

			await UniTask.WaitUntil(() => selectionChangeDone,
				cancellationToken: ct);

			var hasClosedImageTrackingGui = false;
			var isRealignmentDone = false;
			_imageTrackingHandler.ClosedGui +=  (_,_) => hasClosedImageTrackingGui = true;
			_realignmentMediator.OnReAlignedDone += _ => isRealignmentDone = true;
			var rootNodes = rootElements.Select(hierarchyElement => hierarchyElement.ModelNode);
			_imageTrackingHandler.RealignObjectWithImageTracking(rootNodes);

			await Task.Yield(); // It CAN happen that the Image Tracking Window closes on the same frame if everything is tracked already.. Wait one frame for the Event to potentially be triggered
			await UniTask.WaitUntil(() => hasClosedImageTrackingGui, cancellationToken: ct);

			// After the tracking window closes, this gives the realignment event at most 0.25
			// seconds. Whichever finishes first ends the wait, and a cancelled token ends it with
			// an exception.
			var assemblyAlignment = UniTask.WaitUntil(() => isRealignmentDone, cancellationToken: ct);
			var earlyAbort = UniTask.Delay(TimeSpan.FromSeconds(.25), cancellationToken: ct);
			await UniTask.WhenAny(assemblyAlignment, earlyAbort);

			// Because && binds tighter than ||, this reads (window closed and not realigned) or
			// cancelled. Example: the window closes and no realignment arrives within 0.25
			// seconds, so this branch only clears the selection.
			if (hasClosedImageTrackingGui && !isRealignmentDone || ct.IsCancellationRequested)
			{
				RealignmentDoneOrCancelled();
				Debug.Log("<i>Realignment to QR Code cancelled..</i>");
			}
			else if (isRealignmentDone)
			{
				// On success the saved transformation pose is applied on top of the QR alignment,
				// and only then is the selection cleared.
				await ToggleQrAlignmentAsync();
				RealignmentDoneOrCancelled();
				Debug.Log("<i>Realignment to QR Code done..</i>");
			}
		}

		/// <summary>
		/// Handles a user-triggered QR realignment of the current assembly. It waits one frame
		/// first, then backs off if an automatic or other alignment is still running.
		/// </summary>
		private async void ImageTrackingHandler_RealignByQrStarted()
		{
			if (CurrentAssemblyData == null)
			{
				Debug.LogError("No Assembly is active that could be aligned..");
				return;
			}

			await UniTask.Yield(); // Ensure GUI is closed
			if (_isAutomaticAlignment)
			{
				// If the currently active assembly is currently aligning because of an automatic request, we don't queue another alignment
				return;
			}
			
			if (IsAligningToTransformation)
			{
				// Additional Alignment in progress that needs to be concluded first..
				return;
			}

			var assemblyRoot = CurrentAssemblyData.AssemblyConfigInfo.RootObject;
			
			Debug.Log("Realigning Assembly Model to QR Code..", assemblyRoot.gameObject);
			if (assemblyRoot.TryGetComponent(out AssemblyRoot assemblyComponent))
			{					
				// The manual path creates its own token source for this run.
				_alignmentCTS = new CancellationTokenSource();
				_transformationAlignmentTask = AlignToQrCodeAsync(assemblyComponent.AssemblyImportData.ImportId, _alignmentCTS.Token);
				try
                {
                    await _transformationAlignmentTask;
                    // ManualRealignment is raised whenever AlignToQrCodeAsync returns without an
                    // exception. That includes its early returns: no matching scene file, or the
                    // window closed without a realignment within the grace period.
                    OnManualRealignment();
                }
                catch (OperationCanceledException)
                {
                    _imageTrackingHandler.CloseGUI();
                    RealignmentDoneOrCancelled();
                }
			}
			else
			{
				Debug.LogWarning("Could not prepare the alignment Pose, since there is no AssemblyRoot Component attached to the Root Transform..", assemblyRoot.gameObject);
			}
		}

		private void OnManualRealignment()
		{
			ManualRealignment?.Invoke();
		}

		/// <summary>
		/// Clears the root selection set up in AlignToQrCodeAsync; both the success and the cancel
		/// paths end here.
		/// </summary>
		private void RealignmentDoneOrCancelled()
		{
			_selectionPanelMediator.DeselectAll();
		}
		
		/// <summary>
		/// Toggles the Qr Alignment onto the Original or Alignment Pose.
		/// </summary>
		/// <param name="inverse">wether the inverse (original) should be used for alignment.</param>
		private static async Task ToggleQrAlignmentAsync(bool inverse = false)
		{
			// Always works on the current assembly's root, not on the import id that was aligned.
			var root = CurrentAssemblyData.AssemblyConfigInfo.RootObject;
			if (root.TryGetComponent(out AssemblyRoot assemblyComponent))
			{
				if (!assemblyComponent.TransformationPoseHandler.HasTransformationPose)
				{
					Debug.Log($"No additional alignment required since there was no saved Transformation Pose on the Assembly Root <i>\"{assemblyComponent.name}\"</i>..", assemblyComponent.gameObject);
					return;
				}
				
				// Only the forward direction is skipped when the pose is already applied; an
				// inverse request always proceeds to restore the original pose.
				if (!inverse && assemblyComponent.TransformationPoseHandler.IsTransformationApplied)
				{
					Debug.Log("<i>The Assembly was already aligned to the Pose - Skipping the alignment and only repositioning the Assembly to the new scanned Root..</i>", assemblyComponent.gameObject);
					return;
				}
				
				Debug.Log($"Aligning to {(inverse ? "Original" : "Transformed")} Pose..");

				assemblyComponent.TransformationPoseHandler.AlignToTransformation(inverse, false);
				// Gives the alignment one frame before the caller clears the selection.
				await Task.Yield();
			}
			else
			{
				Debug.LogWarning("Could not apply the alignment, since there is no AssemblyRoot Component attached to this Root Transform..", root.gameObject);
			}
		}

		/// <summary>
		/// The frame delay lets the CurrentTrainingDifficulty setter store its value before
		/// listeners read it.
		/// </summary>
		private async void OnTrainingDifficultyChanged()
		{
			await Task.Yield();
			TrainingDifficultyChanged?.Invoke(CurrentTrainingDifficulty);
		}

		#endregion

		#region UI Input

		/// <summary>
		/// Ignored without an attachment manager or when the mode is already active. The user
		/// interface may only request Admin or Training; any other value, FreeHand included,
		/// throws.
		/// </summary>
		internal void SwitchAppMode(AppMode newAppMode)
		{
			if (CurrentAssemblyData?.AttachmentManager == null || CurrentAppMode == newAppMode) return;
			
			switch (newAppMode)
			{
				case AppMode.Admin:
					AdminMode();
					break;
				case AppMode.Training:
					TrainingModeAsync();
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(newAppMode), newAppMode, $"Undefined AppMode '{newAppMode}' requested by the User Interface");
			}
		}
		/// <summary>
		/// Raised by an AttachmentManager attempting a switch to Easy; the dialog's buttons are
		/// bound to ResetTrainingAsync.
		/// </summary>
		private void SwitchToEasyModeResetDialog(object sender, AttachmentManager e)
		{
			_notificationService.CreateNotification(_difficultySwitchResetNotification);
			_difficultySwitchResetNotification.AssignCallbacksToButtons(ResetTrainingAsync);
		}
		/// <summary>
		/// Sets Easy without awaiting, waits one frame, then restarts training on the current
		/// assembly. Nothing happens when no assembly is current.
		/// </summary>
		private async void ResetTrainingAsync()
		{
			if (CurrentAssemblyData != null)
			{
				CurrentAssemblyData.AttachmentManager.SetTrainingDifficultyAsync(TrainingDifficulty.Easy, true);
				await Task.Yield();
				await CurrentAssemblyData.AttachmentManager.StartTrainingAsync();
			}
		}

		#endregion

		#region Import Management

		/// <summary>
		/// A first import, or one with no imported assemblies yet, picks the start difficulty and
		/// initializes. Example: a default of Unspecified gives Easy, while Hard stays Hard. For
		/// later imports only the running mode is remembered; Uninitialized and Initializing are
		/// not stored.
		/// </summary>
		private void AssemblyImporter_OnInitializingStarted(object sender, EventArgs e)
		{
			if (CurrentAssemblyData == null || !_importer.HasImportedAssemblies)
			{
				CurrentTrainingDifficulty = _defaultTrainingDifficulty != TrainingDifficulty.Unspecified ? _defaultTrainingDifficulty : TrainingDifficulty.Easy;
				_previousTrainingDifficulty = CurrentTrainingDifficulty;
				InitializeAssembly();
			}
			else if (_currentAppMode != AppMode.Uninitialized && _currentAppMode != AppMode.Initializing)
			{
				_previousAppMode = _currentAppMode;
			}
		}

		private void AssemblyImporter_OnImportFinished(object sender, AssemblyImportData importData)
		{
			_isGettingUninitialized = false;
			// With an assembly already current, the new import takes over through
			// SwitchToLatestAssemblyAsync as a non-first switch.
			if (CurrentAssemblyData != null && _importer.HasImportedAssemblies)
			{
				SwitchToLatestAssemblyAsync(_importer.GetImportedAssemblies(), false);
			}
			else
			{
				// The first assembly becomes current directly. StartDefaultAppModeAsync starts
				// here but waits on _isInitialized, which is set only a few lines below, so the
				// mode starts after the overlay and switch steps.
				CurrentAssemblyData = importData;
				CurrentAssemblyData.SetAsActiveAssembly();

				StartDefaultAppModeAsync();
#region Admin Setting
				if (DoOverlayRealPendant)
				{
					ApplyOverlaySetting();
				}
				
#endregion

				_isInitialized = true;
				// Raised with IsFirstLoadedAssembly set; when QR support is on, this also starts
				// the automatic alignment.
				OnCurrentAssemblySwitched(CurrentAssemblyData, true);
			}
		}

		/// <summary>
		/// Starts the configured default mode once initialization is done. Admin is used only when
		/// AllowAdminMode is set, and every other value goes through Training. Example: a default
		/// of Admin with admin mode disallowed starts Training; a default of FreeHand starts
		/// Training and then switches to FreeHand.
		/// </summary>
		private async void StartDefaultAppModeAsync()
		{
			await UniTask.WaitUntil(() => _isInitialized);
			if (_isGettingUninitialized)
			{
				Debug.LogWarning($"Aborting Initialization of the Default App Mode, because the Model was deleted (AppMode: {_currentAppMode})");
				return;
			}

			switch (_defaultMode)
			{
				case AppMode.Admin when AllowAdminMode:
					AdminMode();
					break;
				default:
					TrainingModeAsync();
					break;
			}
			if (_defaultMode == AppMode.FreeHand)
			{
				FreeHandMode(null, null); 
			}	
		}

		private void AssemblyImporter_OnAssemblyFileDeleted(AssemblyImportData assemblyData, bool isCurrentAssembly)
		{
			// Deleting the current model clears CurrentAssemblyData first and then hands the
			// importer's list to SwitchToLatestAssemblyAsync. Deleting any other model only logs.
			if (isCurrentAssembly)
			{
				var currentName = CurrentAssemblyData.FileName;
				CurrentAssemblyData = null;
				Debug.LogWarning($"Current Assembly Model <i>\"{currentName}\"</i> was deleted!");
				
				var loadedAssemblies = _importer.GetImportedAssemblies();
				if (loadedAssemblies?.Any() ?? true)
				{
					SwitchToLatestAssemblyAsync(loadedAssemblies, false);
					return;
				}
			}
			else
			{
				Debug.LogWarning($"Assembly Model <i>\"{assemblyData.FileName}\"</i> was deleted!");
			}
		}

		/// <summary>
		/// The last entry of the list becomes the current assembly. Every earlier entry is reset to
		/// its initial state and marked inactive, and an entry whose reset throws is logged and
		/// left as it was. The resets are awaited one by one, so they all finish before the last
		/// entry is activated and CurrentAssemblySwitched is raised.
		/// </summary>
		private async void SwitchToLatestAssemblyAsync(List<AssemblyImportData> importData, bool isFirstLoadedAssembly)
		{
			foreach (var assembly in importData)
			{
				if (assembly == importData.Last())
				{
					assembly.SetAsActiveAssembly();

					CurrentAssemblyData = assembly;
					OnCurrentAssemblySwitched(CurrentAssemblyData, isFirstLoadedAssembly);

					// The training file is refreshed only for an initialized assembly, and only
					// when neither the current nor the remembered mode is Admin.
					if (CurrentAssemblyData.IsInitialized && _currentAppMode != AppMode.Admin && _previousAppMode != AppMode.Admin)
						assembly.AttachmentManager.RefreshTrainingFile();
				}
				else
				{
					try
					{
						await assembly.AttachmentManager.ResetToInitialAsync();
					}
					catch (Exception e)
					{
						Debug.LogError($"Could not Reset old Assembly <i>(\"{assembly.FileName}\")</i>:\n{e.AggregateMessages()}");
						continue;
					}
					
					assembly.SetAsInactiveAssembly();
				}
			}

			var toastMessage = $"Switching current Assembly to <i>\"{CurrentAssemblyData.FileName}\"</i>";
			Debug.Log(toastMessage);
			ShowToastAsync(toastMessage, Color.white, 1.5f);

			// After one frame the new current assembly is reset, and then the mode remembered at
			// import start is re-entered with previous states.
			await Task.Yield();
			await ResetObjectsAsync();

			ApplyPreviousAppMode();
		}
		private void OnCurrentAssemblySwitched(AssemblyImportData currentAssemblyData, bool isFirstLoadedAssembly)
		{
			CurrentAssemblySwitched?.Invoke(new AssemblyImportArgs()
			{
				AssemblyImportData = currentAssemblyData, 
				IsFirstLoadedAssembly = isFirstLoadedAssembly
			});
		}
		
		private void AssemblyImporter_OnAllAssemblyFilesDeleted()
		{
			DeinitializeAssemblyAsync();
		}

		/// <summary>
		/// Payload of CurrentAssemblySwitched. IsFirstLoadedAssembly is true only for the assembly
		/// taken over directly in AssemblyImporter_OnImportFinished.
		/// </summary>
		public class AssemblyImportArgs
		{
			public AssemblyImportData AssemblyImportData { get; set; }
			public bool IsFirstLoadedAssembly { get; set; }
		}

		#endregion

		#region Setter

		/// <summary>
		/// Applies one DefaultAppModeState entry. Each setter updates both the current attachment
		/// manager and the work instructions model.
		/// </summary>
		private void ApplyDefaultState(DefaultAppModeState defaultState)
		{
			SetSnappingMode(defaultState.SimpleSnapping);
			SetOrderVisibility(defaultState.ShowOrder);
			SetLockState(defaultState.ObjectsLocked);
		}
		/// <summary>
		/// Clears the flag so later mode changes fall back to defaults. Only Training re-applies
		/// the current difficulty; other modes keep whatever states are already set.
		/// </summary>
		private void ApplyPreviousState()
		{
			_hasPreviousAssemblyStatesToApply = false;
			if (_currentAppMode == AppMode.Training)
			{
				SetTrainingDifficulty(CurrentTrainingDifficulty);
			}
		}

		/// <summary>
		/// Fire-and-forget; it does nothing when no assembly or attachment manager is present.
		/// </summary>
		public void SetTrainingDifficulty(TrainingDifficulty difficulty) =>
			CurrentAssemblyData?.AttachmentManager?.SetTrainingDifficultyAsync(difficulty);
		
		public async void StartTrainingAsync()
		{
			Debug.Log("<i>Starting Training from ImportManager..</i>");
			if (CurrentAssemblyData == null) return;
			await CurrentAssemblyData.AttachmentManager.StartTrainingAsync();
		}
		
		/// <summary>
		/// True maps to Simple and false to Realistic. The work instructions model is updated even
		/// when no assembly is loaded.
		/// </summary>
		internal void SetSnappingMode(bool isSimple)
		{
			var mode = isSimple ? AttachmentMode.Simple : AttachmentMode.Realistic;
			CurrentAssemblyData?.AttachmentManager?.SetAttachmentMode(mode);
			_workInstructionsModel.AttachmentMode = mode;
		}

		internal void SetOrderVisibility(bool newState)
		{
			CurrentAssemblyData?.AttachmentManager?.SetOrderVisibility(newState);
			_workInstructionsModel.IsOrderVisible = newState;
		}

		internal void SetLockState(bool isLocked)
		{
			CurrentAssemblyData?.AttachmentManager?.SetLockState(isLocked);
			_workInstructionsModel.AreObjectsLocked = isLocked;
		}
		
		/// <summary>
		/// Listeners of ResetInitialized are notified before the reset runs, and the reset itself
		/// is awaited.
		/// </summary>
		public async UniTask ResetObjectsAsync()
		{
			ResetInitialized?.Invoke(CurrentAssemblyData);
			await CurrentAssemblyData.AttachmentManager.ResetToInitialAsync();
		}

		#endregion
		
		#region App Mode Handling

		/// <summary>
		/// Handles a request for the mode that is already active: when no training file exists for
		/// the current file, it recurses into FreeHand. Example: Training is active, Training is
		/// requested and no file exists, so the recursion switches to FreeHand and loads FreeHand
		/// states. The outer call then loads them again for FreeHand.
		/// </summary>
		private void SetAppMode(AppMode appMode)
		{
			// Are we already trying to set the targeted app mode?
			if (_currentAppMode == appMode && appMode != AppMode.Uninitialized)
			{
				// Check if active assembly has training file. Enter free hand mode if not.
				if(appMode != AppMode.FreeHand && !TrainingLoader.HasTrainingFile(CurrentAssemblyData.FileName))
					SetAppMode(AppMode.FreeHand);
				else
					Debug.LogWarning($"Trying to switch to <b>'{appMode}'</b> while the AppMode is already active!");

				LoadPreviousOrDefaultStates();
				return;
			}

			var localPreviousAppMode = _currentAppMode;
			_currentAppMode = appMode;

			OnAppModeSwitched(localPreviousAppMode, _currentAppMode);
			// Negative modes stop after raising the event, so no difficulty or states are pushed.
			if (_currentAppMode < 0 ) return;

			// Admin always runs the attachment manager at Medium without changing
			// CurrentTrainingDifficulty; the other modes pass the stored difficulty.
			TrainingDifficulty difficulty = appMode == AppMode.Admin ? TrainingDifficulty.Medium : CurrentTrainingDifficulty;
			SetTrainingDifficulty(difficulty);

			LoadPreviousOrDefaultStates();
		}

		/// <summary>
		/// AppModeSwitched also fires for Uninitialized, so listeners must handle a moment with no
		/// assembly.
		/// </summary>
		private void OnAppModeSwitched(AppMode previousAppMode, AppMode newAppMode)
		{
			AppModeSwitched?.Invoke(this, newAppMode);
			Debug.Log($"Switching AppMode from <b>'{previousAppMode}'</b> to <b>'{newAppMode}'</b> {(CurrentAssemblyData == null ? "" : $"<i>(\"{CurrentAssemblyData.FileName}\")</i>")}.");
		}

		private void LoadPreviousOrDefaultStates()
		{
			// Let's not set any default states when the app mode isn't yet initialized
			if (_currentAppMode < 0) return;
			
			Debug.Log($"Updating <i>'{(_hasPreviousAssemblyStatesToApply ? "Previous Assembly" : "Default")}'</i> States to the given Values of the current <b>'{_currentAppMode}'</b> Mode.");
			// The default states are looked up by the mode's integer value. The array therefore
			// needs one entry for every non-negative mode, in enum order.
			if (_hasPreviousAssemblyStatesToApply)
				ApplyPreviousState();
			else
				ApplyDefaultState(_defaultAppModeStates[(int)_currentAppMode]);
		}

		/// <summary>
		/// Sets the flag first, so the mode switch below keeps the previous states instead of
		/// applying defaults. FreeHand is re-entered through Training, which falls back to free
		/// hand on its own when no valid training file exists. Any other remembered value changes
		/// nothing and leaves the flag set.
		/// </summary>
		private void ApplyPreviousAppMode()
		{
			_hasPreviousAssemblyStatesToApply = true;
			switch (_previousAppMode)
			{
				case AppMode.Admin:
					AdminMode();
					break;
				case AppMode.Training:
					TrainingModeAsync();
					break;
				case AppMode.FreeHand:
					TrainingModeAsync();
					break;
			}
		}

		#endregion
		#region MODE SWITCHES
		
		/// <summary>
		/// Switches to Admin, then ends training, resets the objects and loads the newest training
		/// file. The two async calls are not awaited, so they run at the same time.
		/// </summary>
		public void AdminMode()
		{
			SetAppMode(AppMode.Admin);
			CurrentAssemblyData.AttachmentManager.EndTrainingModeAsync();
			ResetObjectsAsync();
			UpdateActiveTrainingFile();
		}

		/// <summary>
		/// Its signature matches the AttachmentManager event, so it serves as that handler and as a
		/// direct call with null arguments.
		/// </summary>
		private void FreeHandMode(object sender, AttachmentManager attachmentManager)
		{
			SetAppMode(AppMode.FreeHand);
		}

		/// <summary>
		/// Sets Training and waits a frame before resetting the objects. It then re-reads the
		/// training files and looks one up by the attachment manager's name.
		/// </summary>
		private async void TrainingModeAsync()
		{
			SetAppMode(AppMode.Training);
			await Task.Yield();

			await ResetObjectsAsync();
			_trainingLoader.Init();
			
			var trainingFile = _trainingLoader.GetCorrectTrainingFile(CurrentAssemblyData.AttachmentManager.Name);
			// A file that is missing or failed to deserialize leads to a four-second toast and a
			// hand-off to the attachment manager's free-hand detection instead of loading it.
			if (trainingFile != null && trainingFile.IsDeserialized)
			{
				CurrentAssemblyData.SetActiveTraining(trainingFile);
				CurrentAssemblyData.AttachmentManager.SetTrainingFile(trainingFile);
			}
			else
			{
				var errorMsg = $"No valid saved Training File for <i>\"{CurrentAssemblyData.AttachmentManager.Name}\"</i>!";

				Debug.LogWarning(errorMsg);
				ShowToastAsync($"{errorMsg} - Switching to Free Hand Mode", Color.white, 4);
				CurrentAssemblyData.AttachmentManager.OnFreeHandModeDetected();
			}
		}


		#endregion
		#region Hand Menu Interface
		
		public async void NextObjectHintAsync()
		{
			// False asks for only the next attachment; AutomaticAttachAllObjects passes true and
			// does not await the result.
			await CurrentAssemblyData.AttachmentManager.DoNextAttachmentAutomaticAsync(false);
		}

		public async void UndoLastObjectAsync()
		{
			await CurrentAssemblyData.AttachmentManager.UndoLastAttachmentAsync();
		}

		public void AutomaticAttachAllObjects()
		{
			CurrentAssemblyData.AttachmentManager.DoNextAttachmentAutomaticAsync(true);
		}
		//TRIGGER: Hand Menu Button "export"
		//Exports the current sequence to a json file.
		public void Export()
		{
			// Export needs at least one imported assembly; it then works only on
			// CurrentAssemblyData.
			var importedAssemblies = _importer.GetImportedAssemblies();
			if (importedAssemblies == null || !importedAssemblies.Any())
			{
				Debug.LogError("Could not find any <b>AttachmentManager</b> in the <b>AssemblyImporter</b>.. Aborting Export!");
				return;
			}

			// Lists the parts still open: NonAttached when it has entries, otherwise Unattached
			// when the manager reports that not everything is attached.
			var unattachedAttachables = new List<Attachable>();
			var nonAttachable = CurrentAssemblyData.AttachmentManager.NonAttached;
			if (nonAttachable != null && nonAttachable.Any())
			{
				unattachedAttachables.AddRange(nonAttachable);
			}
			else if(!CurrentAssemblyData.AttachmentManager.AreAllAttachablesAttached)
			{
				unattachedAttachables.AddRange(CurrentAssemblyData.AttachmentManager.Unattached);
			}

			// When only virtual attachables remain and some part is attached, they are attached
			// automatically and Export runs again.
			if (unattachedAttachables.Any() 
			    && unattachedAttachables.All(attachable => attachable is VirtualAttachable) 
			    && CurrentAssemblyData.AttachmentManager.HasAnyAttachedPart)
			{
				ExportWithRemainingVirtualAttachables(unattachedAttachables);
			}
			else if (!unattachedAttachables.Any() && CurrentAssemblyData.AttachmentManager.AreAllAttachablesAttached)
			{
				// A full export writes the list. On success the loader is re-read and the newest
				// file reloaded, so the just-saved training becomes active.
				if (CurrentAssemblyData.AttachmentManager.ExportList(out var filename))
				{
					Debug.Log($"Successfully exported the new {("Training".Equals("Assembly") ? "Sequence" : "Training")} File <i>\"{filename}\"</i>!");
					_notificationService.CreateNotification(_sequenceSavedNotification);
					
					_trainingLoader.Init();
					UpdateActiveTrainingFile();
				}
				else
				{
					Debug.LogError("Failed to save the Training!");
					_notificationService.CreateNotification(_sequenceFailedNotification);
				}
			}
			else
			{
				Debug.LogWarning($"Could not Export the Assembly {("Training".Equals("Assembly") ? "Sequence" : "Training")} as there are unattached Attachables:\n{unattachedAttachables.ConvertNamesToReadableString()}");
				_notificationService.CreateNotification(_setupIncompleteNotification);
			}
		}

		private void UpdateActiveTrainingFile()
		{
			CurrentAssemblyData.LoadNewestTrainingFile();
		}

		/// <summary>
		/// Exports the current Attachables (mainly used to keep virtual objects that are only displayed in admin mode)
		/// </summary>
		private async void ExportWithRemainingVirtualAttachables(List<Attachable> unattachedAttachables)
		{
			Debug.Log("Automatically attaching remaining Virtual Attachables..");
			// Each remaining virtual attachable is attached automatically. The method then waits
			// until the manager reports nothing left before calling Export again, which repeats
			// the checks from the start.
			foreach (var unattachedAttachable in unattachedAttachables)
			{
				unattachedAttachable.AttachAutomatically();
			}

			await UniTask.WaitUntil(() =>
				CurrentAssemblyData.AttachmentManager.NonAttached != null
				&& !CurrentAssemblyData.AttachmentManager.NonAttached.Any()
				&& CurrentAssemblyData.AttachmentManager.AreAllAttachablesAttached);

			await Task.Yield();
			Export();
		}

		#endregion

		#region Toast Display

		/// <summary>
		/// Toasts are queued through IsDisplayingToast: each one holds the flag for its delay plus
		/// 0.25 seconds and one frame. Example: a 1.5-second toast blocks the next for about 1.75
		/// seconds.
		/// </summary>
		public async void ShowToastAsync(string message, Color? msgColor = null, float delay = 3f, Action onFinish = null, GameObject context = null)
		{
			if (IsDisplayingToast)
			{
				await UniTask.WaitUntil(() => !IsDisplayingToast);				
			}
			
			IsDisplayingToast = true;
			UtilityBox.Singleton2<HudNotification>.Instance.ToastMessageWorldspace.Show(message, msgColor, delay, onFinish);
			await UniTask.Delay(TimeSpan.FromSeconds(delay + .25f));

			await Task.Yield();
			IsDisplayingToast = false;
		}
		#endregion

		#region General Setting Builds

		/// <summary>
		/// Skipped in edit mode; otherwise it broadcasts the AllowAdminMode value.
		/// </summary>
		private static void OnAdminModeSettingChanged()
		{
			if(Application.isEditor && !Application.isPlaying) return;
			AdminModeSettingChanged?.Invoke(Singleton<AppManager>.Instance.AllowAdminMode);
		}

		/// <summary>
		/// A forced state is also written back to the serialized field, so DoOverlayRealPendant
		/// reports it from then on. Overlay on disables the MeshRenderer of every StatusObject
		/// under the root, inactive ones included, and overlay off enables them.
		/// </summary>
		internal void ApplyOverlaySetting(bool? forcedState = null)
		{
			if(Application.isEditor && !Application.isPlaying) return;

			var useOverlay = forcedState ?? DoOverlayRealPendant;
			if (forcedState != null)
			{
				_doOverlayRealPendant = forcedState.Value;
			}
			Debug.Log($"{(useOverlay ? "Activating" : "Deactivating")} Overlay behaviour..");
			var assemblyRoot = CurrentAssemblyData.AssemblyRoot;
			var attachmentManager = CurrentAssemblyData.AttachmentManager;
			foreach (var statusObject 
				in assemblyRoot.GetComponentsInChildren<StatusObject>(true))
			{
				if (statusObject.TryGetComponent(out MeshRenderer meshRenderer))
					meshRenderer.enabled = !useOverlay;
			}
			OverlaySettingUpdated?.Invoke(useOverlay);
		}

		/// <summary>
		/// Only virtual attachables marked as dummy objects are touched. Their GameObjects are
		/// deactivated when DoHideVirtualDummyObjects is set and activated otherwise.
		/// </summary>
		private void ApplyDummySetting()
		{
			if(Application.isEditor && !Application.isPlaying) return;

			if (CurrentAssemblyData.AssemblyConfigInfo.VirtualAttachables == null || !CurrentAssemblyData.AssemblyConfigInfo.VirtualAttachables.Any())
				return;
			
			foreach (var virtualAttachable in CurrentAssemblyData.AssemblyConfigInfo.VirtualAttachables)
			{
				if (virtualAttachable.IsDummyObject) 
					virtualAttachable.gameObject.SetActive(!DoHideVirtualDummyObjects);
			}
		}
		#endregion
	}
}
