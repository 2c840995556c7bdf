/*
 * Drives manual realignment of the app world and applies the AppLifecycle visibility setting to
 * the world's indicator. Initialize finds the AppWorldIndicator and subscribes to its confirm and
 * cancel events and to the image tracking handler. It then reads settings at once, or after the
 * settings manager reports it is ready. StartRealignWorldOrigin shows a directional indicator
 * aimed at the indicator, and a confirmed position goes to the RealignmentMediator. The mediator's
 * callbacks either end the operation or hand control back to the indicator, and starting a QR
 * realignment cancels a manual one.
 */
using System.Collections.Generic;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.ARES.Systems.AppWorldManager
{
    public class AppWorldManager : BaseCalnoDexMediator
    {
        /// <summary>
        /// Resolved from CalnoDex on every access, so these three read the current services rather
        /// than ones captured at startup.
        /// </summary>
        private ICalnoDexSettingsProvider _settingsService => CalnoDex.ApplicationSettingsProvider;
        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;
        private Services.AppWorldService.AppWorld _appWorld => _appWorldService.AppWorld;

        [SerializeField]
        private SettingsManager _settingsManager;

        [SerializeField]
        private DirectionalIndicator _directionalIndicator;

        [SerializeField]
        private RealignmentMediator _alignmentMediator;

        [SerializeField]
        private ImageTrackingHandler _imageTrackingHandler;

        private bool _showAppWorldObject;

        private AppWorldIndicator _appWorldIndicator;

        private const string SHOW_APP_WORLD_KEY = "ShowAppWorldObject";
        private const string SHOW_APP_WORLD_ADVANCED_KEY = "ShowAppWorldObjectAdvanced";

        private List<Material> _materials = new List<Material>();
        private MeshRenderer[] _meshRenderers;

        private readonly int _passTroughRenderQueueValue = 2100;
        private const string RENDER_QUEUE_OVERRIDE_PROPERTY = "_RenderQueueOverride";


        /// <summary>
        /// Collects every MeshRenderer under this object; reading renderer.material in Unity gives
        /// each renderer its own material instance, and that instance is what goes into _materials.
        /// </summary>
        void Awake()
        {
            _meshRenderers = GetComponentsInChildren<MeshRenderer>();

            foreach (var renderer in _meshRenderers)
            {
                _materials.Add(renderer.material);
            }
        }

        public override void Initialize()
        {
            // InitAppWorld must run first: when settings are already initialized, GetSettings
            // applies them straight away, and ApplySettings reaches _appWorldIndicator through
            // OnVisibilityChanged.
            InitAppWorld();
            GetSettings();
            _imageTrackingHandler.RealignByQrStarted += ImageTrackingHandler_RealignByQrStarted;
        }


        /// <summary>
        /// Cancel the alignment operation if the QR Code realignment helper is used/is to be used. 
        /// </summary>
        void ImageTrackingHandler_RealignByQrStarted()
        {
            _appWorldIndicator.CancelAlignment();
        }

        /// <summary>
        /// Get and init Transformation objects.
        /// </summary>
        private void InitAppWorld()
        {
            _appWorldIndicator = _appWorld.Indicator.GetComponent<AppWorldIndicator>();
            _appWorldIndicator.OnConfirmPosition += AppWorldIndicator_RealignmentConfirmed;
            _appWorldIndicator.OnCancelRealignment += AppWorldIndicator_RealignmentCancelled;
        }


        /// <summary>
        /// Get settings from the SettingsProvider.
        /// </summary>
        private void GetSettings()
        {
            if (_settingsService.IsInitialized)
            {
                InitializeSettings();
            }
            else
            {
                // Settings that are not ready yet are applied later from
                // SettingsManager_SettingsInitialized; the change subscription below is made in
                // both cases.
                _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
            }

            _settingsService.SettingsDataChanged += SettingsService_SettingsChanged;
        }

        private void InitializeSettings()
        {
            // Unsubscribing first makes the one-time handler act at most once; removing a handler
            // that was never added, as on the immediate path, does nothing.
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;

            var container =
                _settingsService.GetParsedSettingsContainer(SettingsCategory.AppLifecycle.ToString());
            ApplySettings(container);
        }

        private void SettingsManager_SettingsInitialized()
        {
            InitializeSettings();
        }

        private void SettingsService_SettingsChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Changes to any other category are ignored.
            if (container.Category == SettingsCategory.AppLifecycle.ToString())
            {
                ApplySettings(container);
            }
        }

        private void ApplySettings(IParsedSettingsContainer container)
        {
            foreach (KeyValuePair<string, object> item in container.Settings)
            {
                // Only the advanced visibility key is acted on; every other key in the container,
                // including SHOW_APP_WORLD_KEY, is skipped.
                if (item.Key == SHOW_APP_WORLD_ADVANCED_KEY)
                {
                    // The value is unboxed straight to AppWorldVisibility with no type check, so
                    // the settings container must hold it in that form.
                    AppWorldVisibility appWorldVisibility = (AppWorldVisibility)item.Value;
                    OnVisibilityChanged(appWorldVisibility);
                }
            }
        }

        /// <summary>
        /// Start the AppWorld realignment displaying the directional indicator to point at the AppWorldIndicator.
        /// </summary>
        public void StartRealignWorldOrigin()
        {
            // The QR helper's GUI is closed first; the directional indicator is then aimed at the
            // indicator's transform and shown, and CleanUp hides it again.
            _imageTrackingHandler.CloseGUI();
            _appWorldIndicator.StartAlignment();
            _directionalIndicator.DirectionalTarget = _appWorldIndicator.transform;
            _directionalIndicator.gameObject.SetActive(true);
        }

        private void AppWorldIndicator_RealignmentConfirmed(Transform newWorldPosition)
        {
            // Confirming a position does not finish the realignment by itself: the mediator gets
            // the new transform plus two callbacks, and only its confirm callback hides the
            // directional indicator.
            _alignmentMediator.StartRealignmentConfirmation(newWorldPosition, OnCancelAlignmentNotification,OnConfirmAlignmentNotification );
        }

        private void OnCancelAlignmentNotification()
        {
            // A rejected confirmation hands control back to the indicator; the directional
            // indicator is not hidden here.
            _appWorldIndicator.CancelAlignment();
        }

        private void OnConfirmAlignmentNotification()
        {
            _imageTrackingHandler.CleanUpQrVisuals();
            CleanUp();
        }

        private void AppWorldIndicator_RealignmentCancelled()
        {
            CleanUp();
        }

        /// <summary>
        /// Disables the directional indicator to conclude the AppWorld realignment operation.
        /// </summary>
        private void CleanUp()
        {
            _directionalIndicator.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Unity's overloaded bool check skips unsubscribing when the indicator was never found
            // or is already destroyed.
            if (_appWorldIndicator)
            {
                _appWorldIndicator.OnConfirmPosition -= AppWorldIndicator_RealignmentConfirmed;
                _appWorldIndicator.OnCancelRealignment -= AppWorldIndicator_RealignmentCancelled;
            }

            _imageTrackingHandler.RealignByQrStarted -= ImageTrackingHandler_RealignByQrStarted;
        }


        private void OnVisibilityChanged(AppWorldVisibility visibility)
        {
            _appWorldIndicator.OnVisibilityChanged(visibility);
        }
    }
}
