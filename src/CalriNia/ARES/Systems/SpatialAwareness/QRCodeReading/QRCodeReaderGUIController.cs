/*
 * Builds and tears down the QR scanning GUI. It creates a reticule under AppUiTransform when the
 * GUI initializes, and creates a tracking progress visualizer on the first found target. A cancel
 * request from the reticule and the visualizer's finish event are forwarded to the actions'
 * TrackingCanceled and TrackingAnimationFinished. Cancel is ignored while it is disallowed or
 * while the visualizer is animating. RayCast must be set before the first ImageTargetFound,
 * because it is copied into the visualizer only when the visualizer is created.
 */
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.VeldeLin.Core.GUI;
using System;
using CalriNia.VeldeLin.Definitions.Raycast;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    /// <summary>
	/// MVC pattern
	/// Model: GUIProfile ScriptableObject, e.g. BehaviorContainer
	/// View: GUIPrefab, hierarchically structured UI elements that are filled with data containers initialized in the constructor
	/// Controller: GUIController with a template for constructor, initialization and bug handling 
	/// </summary>
    public class QRCodeReaderGUIController : BaseUiController, IQRCodeReaderGUIController
    {
        private readonly QRCodeReaderGUIProfile _GUIProfile;

        private readonly QRCodeReaderGUIActions _actions;

        private GameObject _reticuleGUI;

        private IImageTrackingGUIReticule _reticule;

        private TrackingProgressVisualizer _trackingProgressVisualizer;

        public ICalriNiaRayCast RayCast { get; set; }

        /// <summary>
        /// The actions object goes to the base class and is also kept here, so its two callbacks
        /// can be invoked directly.
        /// </summary>
        public QRCodeReaderGUIController(QRCodeReaderGUIProfile guiProfile, QRCodeReaderGUIActions actions) : base(actions)
        {
            _GUIProfile = guiProfile;

            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // The reticule must exist before InitializeGUI, because it is the element being
            // registered.
            CreateScanningReticule();

            return InitializeGUI(_reticuleGUI);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // The visualizer is removed first; the result returned is the one from destroying the
            // reticule.
            DecommissionProcessVisualizerIfExists();
            return DecommissionReticule();
        }

        private ICalriNiaGUIElement DecommissionReticule()
        {
            // DestroyGui is still called, with null, when no reticule exists.
            GameObject overviewButtonToDestroy = null;

            if (_reticuleGUI)
            {
                overviewButtonToDestroy = _reticuleGUI;
                // Clearing the fields makes a second DestroyGui skip the reticule.
                _reticuleGUI = null;
                _reticule = null;
            }

            return DestroyGui(overviewButtonToDestroy, true);
        }

        private void CreateScanningReticule()
        {
            _reticuleGUI = UnityEngine.Object.Instantiate(_GUIProfile.QRCodeScanningGUIReticule, AppUiTransform);
            _reticuleGUI.name = "QRScanningGUIReticule";

            _reticule = _reticuleGUI.GetComponent<IImageTrackingGUIReticule>();
            _reticule.RequestTrackingCanceled += OnWidgetTrackingCanceled;
        }

        /// <summary>
        /// Starts out true. SetCancelTrackingAllowedState changes it, and the handler ties it to
        /// the main menu animation.
        /// </summary>
        private bool _isCancelAllowed = true;
        private void OnWidgetTrackingCanceled(object sender, System.EventArgs args)
        {
            if (!_isCancelAllowed)
            {
                return;
            }

            // A cancel that arrives while the progress animation runs is dropped.
            if(_trackingProgressVisualizer != null && _trackingProgressVisualizer.IsVisualizationInProgress)
            {
                return;
            }

            _actions.TrackingCanceled();
        }

        public void ImageTargetFound(Transform qrCodeTransform)
        {
            // The visualizer is created lazily and reused by later finds until
            // DecommissionProcessVisualizerIfExists clears it. Unlike the reticule, it is
            // instantiated without a parent.
            if (_trackingProgressVisualizer == null)
            {
                GameObject trackingProgressVisualizerGameObject = UnityEngine.Object.Instantiate(_GUIProfile.TrackingProgressVisualizer);

                InitializeGUI(trackingProgressVisualizerGameObject);

                _trackingProgressVisualizer = trackingProgressVisualizerGameObject.GetComponent<TrackingProgressVisualizer>();
                // The current RayCast is copied once; setting RayCast later does not reach a
                // visualizer that already exists.
                _trackingProgressVisualizer.RayCast = RayCast;
                _trackingProgressVisualizer.VisualizationFinished += VisualizationFinished;
            }
            _trackingProgressVisualizer.ImageTargetFound(qrCodeTransform);
        }
        public void ImageTargetLost()
        {
            if (_trackingProgressVisualizer != null)
            {
                _trackingProgressVisualizer.ImageTargetLost();
            }
        }

        public void DisableVisualizerCollider()
        {
            if(_trackingProgressVisualizer != null)
            {
                _trackingProgressVisualizer.DisableCollider();
            }
        }

        public void DecommissionProcessVisualizerIfExists()
        {
            if (_trackingProgressVisualizer == null)
            {
                return;
            }

            // Unsubscribing before destruction stops a late finish event. Setting the field to
            // null makes the next ImageTargetFound build a fresh visualizer.
            _trackingProgressVisualizer.VisualizationFinished -= VisualizationFinished;
            DestroyGui(_trackingProgressVisualizer.gameObject, true);
            _trackingProgressVisualizer = null;
        }

        public void SetCancelTrackingAllowedState(bool isAllowed)
        {
            _isCancelAllowed = isAllowed;
        }

        private void VisualizationFinished(object sender, EventArgs e)
        {
            _actions.TrackingAnimationFinished();
        }
    } // Class
} // Namespace
