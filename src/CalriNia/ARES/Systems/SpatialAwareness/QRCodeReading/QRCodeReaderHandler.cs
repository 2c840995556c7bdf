/*
 * Connects the bar-code service to the QR reader GUI. When the platform provider is initialized,
 * it fetches the service, picks the first tracker configuration that supports the active XR
 * platform (from the ISAR list when CalnoDex.IsIsar is set), and starts service initialization.
 * Every later state change is cached in _initResult. StartScanning stores the callbacks and runs a
 * coroutine that waits for initialization up to a timeout, checks the service and tracker states,
 * and opens the GUI, which starts tracking. Scanning ends through the GUI actions: a cancel passes
 * null and fires no callback, while a finished animation delivers the last decoded string to
 * QrCodeFound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using CalriNia.Services.SpatialAwarenessService.BarCodeService;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using UnityEngine;
using UnityEngine.Assertions;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    /// <summary>
    ///     Handles connections for QRCode Reader and Guide.
    /// </summary>
    public class QRCodeReaderHandler : BaseCalriNiaGUIMediator
    {
        [SerializeField] private List<QRCodeReaderGUIContainer> _GUIContainers;

        [SerializeField] private ARESAcknowledgementNotificationContainer
            _trackerNotSupportedNotificationContainer;

        [SerializeField] private ARESAcknowledgementNotificationContainer
            _trackerPermissionsDeniedOrFailedNotificationContainer;

        private QRCodeReaderGUIContainer _activeGUIContainer;

        private QRCodeReaderGUIActions _guiActions;

        private IQRCodeReaderGUIController _guiController;

        /// <summary>
        /// Measured in seconds, because the wait loop adds up Time.deltaTime.
        /// </summary>
        [SerializeField] private float initializationTimeout = 3f;

        private ICalriNiaBarCodeService _barCodeService;

        private bool _isScanningActive;

        private bool _isOpen;

        /// <summary>
        /// Read again from CalnoDex on every access, so it can be null until that service exists.
        /// </summary>
        private ICalriNiaNotificationService _notificationService => CalnoDex.NotificationService;

        private Action<string> QrCodeFound;

        private Action QrCodeScanCancelled;

        /// <summary>
        /// Overwritten by every found event; the value held when the animation finishes is the one
        /// delivered.
        /// </summary>
        private string _lastDecodedString;

        /// <summary>
        /// Written when the service lookup fails, when no configuration matches, and on every state
        /// change. StartScanningCoroutine and StopScanning decide from it.
        /// </summary>
        private BarCodeServiceStatusEventArgs _initResult;

        private BarCodeTrackerConfiguration _trackerConfiguration;


        /// <summary>
        /// Turned on by StartScanning and off by StopScanning, so state notifications appear only
        /// while a scan is requested.
        /// </summary>
        private bool _showStateNotifications;

        protected override void OnPlatformProviderInitialized(
            CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnPlatformProviderInitialized(eventArgs);

            InitializeBarCodeService();
        }

        private void InitializeBarCodeService()
        {
            // Short-circuit: when the service is missing, the notification service is not checked.
            if (!GetBarCodeService() ||
                !IsNotificationServiceInitialized())
            {
                Debug.LogError("Could not initialize all dependencies!", this);
                return;
            }

            CalriNiaBarCodeServiceConfiguration barcodeServiceConfigurationProfile =
                (CalriNiaBarCodeServiceConfiguration)_barCodeService.ServiceConfiguration.ConfigurationProfile;

            if (!CalnoDex.IsIsar)
            {
                var barCodeTrackerConfigurationContainer = barcodeServiceConfigurationProfile.BarCodeTrackerConfigurationContainers;
                // FirstOrDefault takes the first container whose DeviceParameters support the
                // active platform. The ?. operator yields null when none matches.
                _trackerConfiguration = barCodeTrackerConfigurationContainer
																								.FirstOrDefault((configurationContainer) => configurationContainer.DeviceParameters.Supports(_ActiveXRPlatform))
																								?.BarCodeTrackerConfiguration;
            }
            else
            {
                _trackerConfiguration = 
                    barcodeServiceConfigurationProfile.ISARBarCodeTrackerConfigurationContainers
						.FirstOrDefault((configurationContainer) => configurationContainer.DeviceParameters.Supports(_ActiveXRPlatform))
						?.BarCodeTrackerConfiguration;
            }

            // With no matching configuration, the cached result becomes Initializing/NotSupported,
            // which makes StartScanningCoroutine refuse to scan.
            if (!_trackerConfiguration)
            {
                _initResult = new BarCodeServiceStatusEventArgs(
                    QRServiceState.Initializing,
                    QRTrackerState.NotSupported);
            }

            // Subscribed before Initialize, so that state changes raised during that call still
            // reach _initResult.
            _barCodeService.OnStateChanged += BarCodeService_StateChanged;
            _barCodeService.Initialize(_trackerConfiguration);
        }

        public override void Initialize()
        {
            // Relies on _barCodeService from InitializeBarCodeService; the event subscriptions
            // below need it.
            base.Initialize();

            InitializeGuiParameters(_GUIContainers, out _activeGUIContainer,
                out _guiActions, out _guiController);

            QRCodeReaderGUIProfile qrCodeReaderGUIProfile =
                (QRCodeReaderGUIProfile)_activeGUIContainer.GUIProfile;

            _barCodeService.OnCodeFound += BarCodeService_QrCodeFound;
            _barCodeService.OnCodeLost += BarCodeService_QrCodeLost;

            // The buttons of both notifications run TrackingCanceled, which stops scanning without
            // delivering a result.
            _trackerNotSupportedNotificationContainer
                .AssignCallbacksToButtons(_guiActions.TrackingCanceled);
            _trackerPermissionsDeniedOrFailedNotificationContainer
                .AssignCallbacksToButtons(_guiActions.TrackingCanceled);

            // A new raycast instance is created on each Initialize and handed to the controller,
            // which passes it to the visualizer when that is created.
            _guiController.RayCast =
                (ICalriNiaRayCast)Activator.CreateInstance(qrCodeReaderGUIProfile.RayCast.Type);
        }

        private void BarCodeService_QrCodeFound(object sender, BarCodeTrackingEventArgs args)
        {
            // The controller creates or moves the visualizer at the code's transform. Only the log
            // line goes through the main-thread queue.
            _guiController.ImageTargetFound(args.CurrentTransform);
            _lastDecodedString = args.DecodedString;
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                Debug.Log($"Barcode result: {args.DecodedString}");
            });
        }

        private void BarCodeService_QrCodeLost(object sender, BarCodeTrackingEventArgs args)
        {
            _guiController.ImageTargetLost();
            // The visualizer is destroyed on loss, so the next find starts a fresh progress
            // animation.
            _guiController.DecommissionProcessVisualizerIfExists();
        }

        private bool GetBarCodeService()
        {
            _barCodeService = CalnoDex.GetService<ICalriNiaBarCodeService>();
            if (_barCodeService == null)
            {
                Debug.LogError("Could not get bar-code service", this);
                _initResult = new BarCodeServiceStatusEventArgs(
                    QRServiceState.NotInitialized,
                    QRTrackerState.UnknownError);
                return false;
            }

            return true;
        }

        private bool IsNotificationServiceInitialized()
        {
            if (_notificationService == null)
            {
                Debug.LogError("Could not get NotificationService!", this);
                return false;
            }

            return true;
        }

        private void BarCodeService_StateChanged(object sender,
            BarCodeServiceStatusEventArgs args)
        {
            // The state is always cached; notifications are shown only while scanning is
            // requested.
            _initResult = args;
            if (_showStateNotifications)
            {
                CheckServiceState(args.ServiceState, args.TrackerState);
            }
        }

        /// <summary>
        /// Returns true only when the service is Initialized and CheckTrackerState accepts the
        /// tracker state. NotInitialized, Initializing and ConfigurationProfileMissing show the
        /// not-supported notice and return false. Any other service state returns false with no
        /// notice.
        /// </summary>
        private bool CheckServiceState(QRServiceState serviceState, QRTrackerState trackerState)
        {
            switch (serviceState)
            {
                case QRServiceState.NotInitialized:
                    _notificationService.CreateNotification(
                        _trackerNotSupportedNotificationContainer);
                    break;
                case QRServiceState.Initializing:
                    _notificationService.CreateNotification(
                        _trackerNotSupportedNotificationContainer);
                    break;
                case QRServiceState.Initialized:
                    return CheckTrackerState(trackerState);
                case QRServiceState.ConfigurationProfileMissing:
                    _notificationService.CreateNotification(
                        _trackerNotSupportedNotificationContainer);
                    break;
            }

            return false;
        }

        /// <summary>
        /// NotSupported and PermissionDenied each show their own notice, then jump to Deactivated
        /// and return false. Paused and Initialized return true, UnknownError returns false, and
        /// any other value throws.
        /// </summary>
        private bool CheckTrackerState(QRTrackerState state)
        {
            switch (state)
            {
                case QRTrackerState.NotSupported:
                    _notificationService.CreateNotification(
                        _trackerNotSupportedNotificationContainer);
                    goto case QRTrackerState.Deactivated;
                case QRTrackerState.PermissionDenied:
                    _notificationService.CreateNotification(
                        _trackerPermissionsDeniedOrFailedNotificationContainer);
                    goto case QRTrackerState.Deactivated;
                case QRTrackerState.Paused:
                    return true;
                case QRTrackerState.Initialized:
                    return true;
                case QRTrackerState.Deactivated:
                    return false;
                case QRTrackerState.UnknownError:
                    return false;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        public void StartScanning(Action<string> onQrCodeFound, Action onQrCodeScanCancelled)
        {
            // Set even when a scan is already running, so notifications return after a
            // StopScanning.
            _showStateNotifications = true;

            if (_isScanningActive)
            {
                return;
            }

            // The callbacks are replaced only when no scan is active; a second call during a scan
            // keeps the first pair.
            QrCodeFound = onQrCodeFound;
            QrCodeScanCancelled = onQrCodeScanCancelled;

            CalnoDex.RemoteStartCoroutine(StartScanningCoroutine());
        }

        private IEnumerator StartScanningCoroutine()
        {
            // The guard is repeated here because _isScanningActive is set only inside the
            // coroutine.
            if (_isScanningActive)
            {
                yield break;
            }

            _isScanningActive = true;

            if (_barCodeService == null ||
                _barCodeService.State == QRServiceState.NotInitialized)
            {
                _notificationService.CreateNotification(
                    _trackerNotSupportedNotificationContainer);
                _isScanningActive = false;
                Debug.LogWarning("QR Service not found!", this);
                yield break;
            }

            // While the service is still initializing, Initialize is called again and _initResult
            // is polled once per frame. With the default timeout of 3 seconds at about 60 fps, it
            // gives up after roughly 180 frames, logging a warning and showing no notice.
            if (_barCodeService.State == QRServiceState.Initializing)
            {
                if (!_trackerConfiguration ||
                    _initResult.TrackerState == QRTrackerState.NotSupported)
                {
                    _notificationService.CreateNotification(
                        _trackerNotSupportedNotificationContainer);
                    _isScanningActive = false;
                    Debug.LogWarning("No supported tracker configuration!", this);
                    yield break;
                }

                _barCodeService.Initialize(_trackerConfiguration);

                var timer = 0f;
                while (_initResult.ServiceState == QRServiceState.Initializing)
                {
                    timer += Time.deltaTime;
                    if (timer > initializationTimeout)
                    {
                        _isScanningActive = false;
                        Debug.LogWarning("Initialization timed out!", this);
                        yield break;
                    }

                    yield return null;
                }
            }

            // The live states must pass CheckServiceState, and the cached tracker state must be
            // exactly Initialized. For example, a Paused tracker passes the first check but fails
            // the second, so the GUI is closed.
            if (!CheckServiceState(_barCodeService.State, _barCodeService.TrackerState) ||
                _initResult.TrackerState != QRTrackerState.Initialized)
            {
                CloseGUI();
                _isScanningActive = false;
                yield break;
            }

            // OpenGUI is what starts tracking, so tracking runs only after every check above has
            // passed.
            OpenGUI();
        }

        public void StopScanning()
        {
            // Acts only when the cached tracker state is Paused. In any other state, nothing is
            // closed or reset.
            if (_initResult.TrackerState != QRTrackerState.Paused)
            {
                return;
            }

            CloseGUI();
            _isScanningActive = false;
            _showStateNotifications = false;
        }

        public override void OpenGUI()
        {
            // The _isOpen flag makes repeated opens start tracking only once; CloseGUI mirrors
            // this.
            if (_isOpen)
            {
                return;
            }

            _isOpen = true;

            base.OpenGUI();

            _barCodeService.StartTracking();
            _guiController.OpenGUI();
        }

        public override void CloseGUI()
        {
            if (!_isOpen)
            {
                return;
            }

            _isOpen = false;

            base.CloseGUI();

            _barCodeService.StopTracking();
            _guiController.CloseGui();
            // The visualizer's collider is disabled even though the visualizer itself is left in
            // place.
            _guiController.DisableVisualizerCollider();
        }

        /// <summary>
        /// Routes GUI cancel to Gui_TrackingCanceled and animation end to
        /// Gui_TrackingAnimationFinished.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions() => new QRCodeReaderGUIActions
        {
            TrackingCanceled = Gui_TrackingCanceled,
            TrackingAnimationFinished = Gui_TrackingAnimationFinished
        };

        private void Gui_TrackingCanceled()
        {
            StopScanningAndNotify(null);
        }

        private void Gui_TrackingAnimationFinished()
        {
            StopScanningAndNotify(_lastDecodedString);
        }

        private void AppNavigator_MainMenuAnimationStateChanged(bool isAnimationRunning)
        {
            // Cancel is refused while the main menu animation runs and allowed again once it
            // stops.
            _guiController.SetCancelTrackingAllowedState(!isAnimationRunning);
        }

        private void StopScanningAndNotify(string decodedString)
        {
            StopScanning();
            // StopScanning always runs first. A null, empty or whitespace string, such as the null
            // from a cancel, skips the callback.
            if (string.IsNullOrWhiteSpace(decodedString)) return;
            // An exception from the caller's callback is logged instead of being passed back to
            // the GUI code that invoked the action.
            try
            {
                OnQrCodeFound(decodedString);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void OnQrCodeFound(string decodedString)
        {
            QrCodeFound?.Invoke(decodedString);
        }
    }
}
