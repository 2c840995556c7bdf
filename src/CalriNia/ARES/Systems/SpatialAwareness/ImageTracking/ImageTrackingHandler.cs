/*
 * Drives realignment from a scanned reference image. Once platform services are registered, it
 * resolves its service dependencies and picks an image tracker configuration that matches the
 * active XR platform. Initialize then wires the tracking events and a raycast into the GUI
 * controller. RealignAppOrigin and RealignObjectWithImageTracking open the GUI, which starts
 * tracking, and record what to realign. While the GUI reports scanning, Update samples the first
 * trackable's pose every frame. When the tracking animation finishes, the sampled medians become
 * the reference transform, optionally shifted to a QR corner, and that transform is handed to the
 * realignment mediator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Implements the image tracking GUI-specific features.
    /// </summary>
    public class ImageTrackingHandler : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Insert here the <see cref="SceneManagementMediator"/> used for looking up the loaded models
        /// </summary>
        [SerializeField] private SceneManagementMediator _sceneManagementMediator;
        
        [SerializeField] private ARESCancelConfirmationNotificationContainer _setAppWorldCancelConfirmationContainer;
        
        [SerializeField] private ARESConfirmationNotificationContainer _setAppWorldConfirmationContainer;

        /// <summary>
        /// Receives the final reference transform, either to confirm a new app origin or to move a
        /// loaded model container.
        /// </summary>
        [SerializeField] private RealignmentMediator _realignmentMediator;
        
        /// <summary>
        /// Candidates passed to InitializeGuiParameters, which outputs the active container and the
        /// GUI controller.
        /// </summary>
        [SerializeField] private List<ImageTrackingGUIContainer> _GUIContainers;
        
        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;

        /// <summary>
        /// Pose samples from the current scan, kept in three parallel lists with rotations stored
        /// as Euler angles. They are cleared when a scan starts, and their medians are shown live
        /// and become the final pose.
        /// </summary>
        private readonly List<Vector3> _imageTargetPositions = new List<Vector3>();
        private readonly List<Vector3> _imageTargetRotations = new List<Vector3>();
        private readonly List<Vector3> _imageTargetScales = new List<Vector3>();
        
        private ImageTrackingGUIContainer _activeGUIContainer;

        private ICalriNiaImageTrackingGUIController _imageTrackingGuiController;

        private ICalriNiaImageTrackingService _imageTrackingService;

        private ICalriNiaNotificationService _notificationService;

        private MultiUserService _multiUserService;

        private ImageTrackerConfiguration _imageTrackerConfiguration;

        private ICalnoDexSettingsProvider _settingsProvider;

        private bool _isGuiOpen;

        /// <summary>
        /// Set only through the ScanningStateChanged GUI action; Update samples only while it is
        /// true.
        /// </summary>
        private bool _scanningInProgress;
        
        private float _lastSampleTaken = float.NegativeInfinity;
        
        public event Action RealignByQrStarted;

        /// <summary>
        /// The pose being realigned to: the tracked object's transform while scanning, then the
        /// reference visualizer's transform.
        /// </summary>
        private Transform _currentReferenceTransform;

        /// <summary>
        /// Chosen by the public realign entry points and read only after the tracking animation
        /// finishes.
        /// </summary>
        private RealignTarget _target;
        
        /// <summary>
        /// The loaded model whose roots match the ones given to RealignObjectWithImageTracking;
        /// null when none match or after cleanup.
        /// </summary>
        private SceneFileContainer _currentObjectContainer;
        public SceneFileContainer CurrentObjectContainer => _currentObjectContainer;

        protected override void OnPlatformProviderInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {

            base.OnPlatformProviderInitialized(eventArgs);
            // Runs after the base handler, so the services are registered by the time they are
            // looked up.
            InitializeImageTrackingService();
        }

        private void InitializeImageTrackingService()
        {
            // If any lookup fails, the tracker is never initialized and this method returns early.
            if (!InitializeDependencies())
            {
                Debug.LogError("Could not initialize all dependencies!",this);
                return;
            }

            // The cast throws InvalidCastException if the service's profile is another
            // configuration type.
            var serviceProfile =
                (CalriNiaImageTrackingServiceConfiguration)_imageTrackingService.ServiceConfiguration
                    .ConfigurationProfile;

            // IsIsar selects which list of configuration containers is searched. The first
            // container that supports the active platform wins, so list order sets priority, and
            // ?. yields null when none match.
            if (CalnoDex.IsIsar == false)
            {
                _imageTrackerConfiguration = serviceProfile.ImageTrackerConfigurationContainers.FirstOrDefault(
                    (configurationContainer) =>
                    {
                        return configurationContainer.DeviceParameters.Supports(_ActiveXRPlatform);
                    })?.ImageTrackerConfiguration;
            }
            else
            {
                _imageTrackerConfiguration = serviceProfile.ISARImageTrackerConfigurationContainers.FirstOrDefault(
                    (configurationContainer) =>
                    {
                        return configurationContainer.DeviceParameters.Supports(_ActiveXRPlatform);
                    })?.ImageTrackerConfiguration;
            }

            if (!_imageTrackerConfiguration)
            {
                Debug.LogError("Current Platform: " + _ActiveXRPlatform.ActiveXRDevice.XRDeviceModel.ToString());
                Debug.LogError("Could find not supported device parameters!",this);
                
            }
            _imageTrackingService.Initialize(_imageTrackerConfiguration);
        }

        public override void Initialize()
        {
            base.Initialize();
            InitializeGuiParameters(_GUIContainers, out _activeGUIContainer, out ImageTrackingGUIActions imageTrackingGuiActions,
                out _imageTrackingGuiController);

            // The cast throws if the active container's profile is not an ImageTrackingGUIProfile.
            var guiProfile = (ImageTrackingGUIProfile) _activeGUIContainer.GUIProfile;

            // Needs _imageTrackingService to be set, so dependency lookup must have succeeded
            // before Initialize runs.
            _imageTrackingService.ReferenceFound += OnReferenceFound;
            _imageTrackingService.ReferenceLost += OnReferenceLost;
            // The raycast type comes from the GUI profile. Activator needs a public parameterless
            // constructor, and the cast throws if the type does not implement ICalriNiaRayCast.
            _imageTrackingGuiController.RayCast =
                (ICalriNiaRayCast) Activator.CreateInstance(guiProfile.RayCast.Type);
        }
       
        /// <summary>
        /// Creates the image tracking GUI actions and returns them
        /// to the GUI Handler.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            // Both closing and cancelling tracking route to CloseGUI, which also stops the
            // tracking service.
            return new ImageTrackingGUIActions
            {
                CloseGUI = CloseGUI,
                TrackingCanceled = CloseGUI,
                TrackingAnimationFinished = TrackingAnimationFinished,
                CancelSetAppWorld = CancelSetAppWorld,
                ScanningStateChanged = OnScanningStateChanged
            };
        }

        private void CancelSetAppWorld()
        {
            // Dropping the reference means no realignment uses the scanned pose afterwards.
            _currentReferenceTransform = null;
            _imageTrackingGuiController.ShowAxes(false);
        }

        /// <summary>
        /// Opens the Image Tracking GUI.
        /// </summary>
        public override void OpenGUI()
        {
            // The guard makes repeated open requests harmless, so a second realign call does not
            // restart tracking.
            if (_isGuiOpen) return;
            _isGuiOpen = true;
            base.OpenGUI();
            
            _imageTrackingService.StartTracking();
            _imageTrackingGuiController.OpenGUI();
            _imageTrackingGuiController.ShowImage(false);
        }

        /// <summary>
        /// Closes the Image Tracking GUI.
        /// </summary>
        public override void CloseGUI()
        {
            // Closing also stops tracking; the guard keeps the service from being stopped twice.
            if (!_isGuiOpen) return;
            _isGuiOpen = false;
            base.CloseGUI();
            _imageTrackingService.StopTracking();
            _imageTrackingGuiController.CloseGui();
        }

        public void CleanUpQrVisuals()
        {
            _imageTrackingGuiController.ShowImage(false);
        }
        
        private void Update()
        {

            // The service stays null when dependency lookup failed during platform initialization.
            if (_imageTrackingService == null) return;
            
            if (!_imageTrackingService.IsTracking) return;
            // Samples are taken only while the GUI is open, tracking runs and the visualizer
            // reports a scan.
            if (!_scanningInProgress) return;

            
            // Only the first trackable object is sampled.
            var trackable = _imageTrackingService.TrackableObjects[0];
            _currentReferenceTransform = _imageTrackingService.GetTrackableObjectTransform(trackable);

            if (_scanningInProgress)
            {
                _imageTargetPositions.Add(_currentReferenceTransform.position);
                _imageTargetRotations.Add(_currentReferenceTransform.rotation.eulerAngles);
                _imageTargetScales.Add(_currentReferenceTransform.transform.lossyScale);

                // The running median of all samples so far moves the visualizer, which smooths
                // jitter from single frames.
                _imageTrackingGuiController.SetImageTargetTransform(_imageTargetPositions.Median(),
                    _imageTargetRotations.Median(), _imageTargetScales.Median());
            }

            _lastSampleTaken = Time.time;
        }

        private bool InitializeDependencies()
        {
            // && short-circuits, so after the first failure the remaining lookups are skipped and
            // their fields stay unset.
            return GetImageTrackingService() && 
                   GetAppWorldService() && 
                   GetNotificationService() && 
                   GetMultiUserService() && 
                   GetSettingsProvider();
        }

        private bool GetImageTrackingService()
        {
            _imageTrackingService = CalnoDex.GetService<ICalriNiaImageTrackingService>(null);

            if (_imageTrackingService == null)
            {
                Debug.LogError("Could not get ImageTrackingService!",this);
                return false;
            }

            return true;
        }

        private bool GetAppWorldService()
        {
            // _appWorldService reads CalnoDex.AppWorldService on every access; nothing is cached
            // here.
            if (_appWorldService == null)
            {
                Debug.LogError("Could not get AppWorldService!",this);
                return false;
            }

            return true;
        }

        private bool GetNotificationService()
        {
            _notificationService = CalnoDex.NotificationService;

            if (_notificationService == null)
            {
                Debug.LogError("Could not get NotificationService!",this);
                return false;
            }

            return true;
        }

        private bool GetMultiUserService()
        {
            // The cast to the concrete MultiUserService throws InvalidCastException if another
            // implementation is registered.
            _multiUserService = (MultiUserService) CalnoDex.GetService<ICalriNiaMultiUserService>(null);

            if (_multiUserService == null)
            {
                Debug.LogError("Could not get MultiUserService!",this);
                return false;
            }

            return true;
        }

        private bool GetSettingsProvider()
        {
            _settingsProvider = CalnoDex.GetService<ICalnoDexSettingsProvider>(null);
            
            if (_settingsProvider == null)
            {
                Debug.LogError( "Could not get SettingsProvider!",this);
                return false;
            }
            
            return true;
        }

        private void OnReferenceFound(object sender, ImageTrackingEventArgs args)
        {
            // Hands the found image's transform to the controller so the progress visualizer can
            // be placed on it.
            _imageTrackingGuiController.ImageTargetFound(args.CurrentTransform);
            _lastSampleTaken = Time.time;
        }

        private void OnReferenceLost(object sender, ImageTrackingEventArgs args)
        {
            _imageTrackingGuiController.ImageTargetLost();
            _imageTrackingGuiController.DecommissionProcessVisualizerIfExists();
        }

        private void OnScanningStateChanged(bool isScanning)
        {
            // A new scan starts from empty lists, so the medians reflect only that scan. Stopping
            // keeps the samples, so they can still be read when the animation finishes.
            if (isScanning)
            {
                _imageTargetPositions.Clear();
                _imageTargetRotations.Clear();
                _imageTargetScales.Clear();
            }

            _scanningInProgress = isScanning;
        }
        
        private void TrackingAnimationFinished()
        {
            // Closing first stops tracking, so no more samples arrive while the final pose is
            // computed.
            CloseGUI();
            _scanningInProgress = false;
            _lastSampleTaken = Single.NegativeInfinity;

            var positionMedian = _imageTargetPositions.Median();
            var rotationMedian = _imageTargetRotations.Median();
            // The controller takes Euler angles, while the reference visualizer takes a
            // quaternion.
            var rotationMedianQuaternion = Quaternion.Euler(rotationMedian);
            var scaleMedian = _imageTargetScales.Median();
            _imageTrackingGuiController.SetImageTargetTransform(positionMedian, rotationMedian, scaleMedian);
            _imageTrackingGuiController.DisableVisualizerCollider();
            // The returned visualizer transform becomes the reference that is later offset and
            // handed to the mediator.
            _currentReferenceTransform = _imageTrackingGuiController.SetReferencePointVisualizer(positionMedian,rotationMedianQuaternion,scaleMedian);

            if (_target == RealignTarget.Object)
            {
                // The corner offset applies only to object realignment, and only when the setting
                // exists; otherwise the image center is used.
                if (_settingsProvider.TryGetValueFromSettings("SceneManagement", "QRCorner",
                    out int qrCornerValue))
                {
                    QRCorner qrCorner = (QRCorner) qrCornerValue;
                    // Unit offsets in the image's local X/Z plane. Any stored value other than
                    // these three throws ArgumentOutOfRangeException.
                    var offsetCenter = qrCorner switch
                    {
                        QRCorner.Center => new Vector3(0, 0, 0),
                        QRCorner.TopLeft => new Vector3(-1, 0, 1),
                        QRCorner.TopRight => new Vector3(1, 0, 1),
                        _ => throw new ArgumentOutOfRangeException(nameof(qrCorner), qrCorner, null)
                    };

                    // Half the scale moves from the center to an edge. For example, TopRight
                    // (1,0,1) with scale (0.2,0.2,0.2) gives an offset of (0.1,0,0.1).
                    var qrOffset = new Vector3(offsetCenter.x * scaleMedian.x * .5f, offsetCenter.y * scaleMedian.y * .5f, offsetCenter.z * scaleMedian.z * .5f);

                    var position = _currentReferenceTransform.position;
                    // Rotating the offset by the reference rotation keeps the shift aligned with
                    // the image's orientation.
                    _currentReferenceTransform.position = position + _currentReferenceTransform.rotation * qrOffset;
                }
            }
            
            _imageTrackingGuiController.ShowImage(false);
            // AppOrigin waits for a confirmation, while Object moves the container at once. Any
            // other target value only hides the image.
            switch (_target)
            {
                case RealignTarget.AppOrigin:
                    _imageTrackingGuiController.ShowAxes(true);
                    // The same cleanup is passed for both callbacks, so either outcome clears the
                    // container and the visuals.
                    _realignmentMediator.StartRealignmentConfirmation(_currentReferenceTransform, CleanupAfterConfirmation, CleanupAfterConfirmation);
                    break;
                case RealignTarget.Object:
                    _imageTrackingGuiController.ShowAxes(false);
                    // _currentObjectContainer may be null here if no loaded model matched the
                    // given roots.
                    _realignmentMediator.RealignObjectToReference(_currentReferenceTransform, _currentObjectContainer);
                    break;
            }
        }

        public void RealignAppOrigin()
        {
            // Setting the target after opening is fine, because it is read only once the animation
            // finishes.
            OpenGUI();
            _target = RealignTarget.AppOrigin;
            OnRealignByQrStarted();
        }
        
        private void OnMainMenuAnimationStateChanged(bool isAnimationRunning)
        {
            // Cancelling tracking is allowed only while no animation is running.
            _imageTrackingGuiController.SetCancelTrackingAllowedState(!isAnimationRunning);
        }
        
        /// <summary>
        /// Start image tracking. After the scan has finished, the loaded object with the given roots will be realigned
        /// to that transform.
        /// </summary>
        public void RealignObjectWithImageTracking(IEnumerable<Transform> roots)
        {
            OpenGUI();
            _target = RealignTarget.Object;
            OnRealignByQrStarted();

            var loadedModels = _sceneManagementMediator.GetAllLoadedModelsContainers();
            // Containers are matched by their set of roots, regardless of order.
            _currentObjectContainer = loadedModels.FirstOrDefault(con => CompareIfListsAreEqual(con.Roots,roots));
        }

        private void CleanupAfterConfirmation()
        {
            _currentObjectContainer = null;
            _imageTrackingGuiController.ShowAxes(false);
            _imageTrackingGuiController.ShowImage(false);
        }

        private bool CompareIfListsAreEqual<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            // Set comparison ignores order and duplicates: [a, a, b] equals [b, a]. Except throws
            // if either sequence is null.
            return !first.Except(second).Any() && !second.Except(first).Any();
        }

        private void OnRealignByQrStarted()
        {
            RealignByQrStarted?.Invoke();
        }
    }
}
