/*
 * Drives the image tracking GUI. On initialization it instantiates the reticule panel from the
 * profile under AppUiTransform and hands it to the base controller. The progress visualizer is
 * created on the first found target, and the reference point visualizer on the first placement
 * request. Reticule cancel requests, finished visualizations and scanning state changes go to the
 * matching delegates of the actions object. Calls that act on a visualizer are ignored until it
 * exists, and destroying a visualizer nulls its field so the next request builds it again.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Raycast;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// The controller class implementing the interface ICalriNiaGUIController
    /// and using composition to encapsulate an additional layer of functionality.
    /// </summary>
    public class ImageTrackingController : BaseUiController, ICalriNiaImageTrackingGUIController
    {
        private const string IMAGE_TRACKING_RETICULE = "ImageTrackingGUIReticule";

        private ImageTrackingGUIProfile _GUIProfile;
        private ImageTrackingGUIActions _actions;

        /// <summary>
        /// A reference of the Panel wich is instanciated after first opeing of the Gui Classes.
        /// </summary>
        private GameObject _GUIPanel;

        /// <summary>
        /// Holds a Unity object, so the bool checks below are false both when it is unassigned and
        /// after the object was destroyed.
        /// </summary>
        private ImageTrackingVisualizer _referencePointVisualization;

        /// <summary>
        /// Component of _GUIPanel that raises cancel requests; DecomissionReticule clears it.
        /// </summary>
        private IImageTrackingGUIReticule _reticule;
        private ITrackingProgressVisualizer _trackingProgressVisualizer;

        /// <summary>
        /// Specifies wether the tracking process can be canceled 
        /// or not.
        /// </summary>
        private bool _isCancelAllowed;

        public ImageTrackingGUIProfile GUIProfile
        {
            get => _GUIProfile;
            set => _GUIProfile = value;
        }

        public ImageTrackingGUIActions Actions
        {
            get => _actions;

            set => _actions = value;
        }

        public ICalriNiaRayCast RayCast { get; set; }

        /// <summary>
        /// Setting Actions afterwards updates _actions only, not the object that was passed to the
        /// base constructor.
        /// </summary>
        public ImageTrackingController(ImageTrackingGUIProfile gUIProfile, ImageTrackingGUIActions actions) : base(actions)
        {
            _GUIProfile = gUIProfile;
            _actions = actions;
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // The panel must be created first, because base.InitializeGUI receives _GUIPanel,
            // which stays null until CreateTrackingReticule assigns it.
            CreateTrackingReticule();
            return base.InitializeGUI(_GUIPanel);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Unsubscribes and destroys the progress visualizer, then returns whatever the base
            // returns for the reticule, or null when there is no reticule.
            DecommissionProcessVisualizerIfExists();
            return DecomissionReticule();
        }

        public void ImageTargetFound(Transform imageTargetTransform)
        {
            // Created lazily on the first found target. RayCast is copied at that moment, so
            // assigning RayCast later does not reach an existing visualizer.
            if (_trackingProgressVisualizer == null)
            {
                GameObject visualizer = GameObject.Instantiate(_GUIProfile.TrackingProgressVisualizer, AppUiTransform);

                _trackingProgressVisualizer = visualizer.GetComponent<ITrackingProgressVisualizer>();
                _trackingProgressVisualizer.RayCast = this.RayCast;
                _trackingProgressVisualizer.VisualizationFinished += VisualizationFinished;

                // Subscribes the delegate that ScanningStateChanged holds right now; if it is
                // null, nothing is added.
                _trackingProgressVisualizer.ScanningStateChanged += _actions.ScanningStateChanged;
            }

            _trackingProgressVisualizer.ImageTargetFound(imageTargetTransform);
        }

        public void ImageTargetLost()
        {
            if (_trackingProgressVisualizer != null)
            {
                _trackingProgressVisualizer.ImageTargetLost();
            }
        }

        public Transform SetReferencePointVisualizer(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            // Instantiated once and registered through the base InitializeGUI overload; later
            // calls only move and rescale the existing instance through Initialize.
            if (!_referencePointVisualization)
            {
                _referencePointVisualization = GameObject.Instantiate(_GUIProfile.ReferencePointVisualizer, AppUiTransform);

                InitializeGUI(_referencePointVisualization.gameObject);
            }

            _referencePointVisualization.Initialize(_actions, position, rotation, scale);
            return _referencePointVisualization.transform;
        }

        public void SetImageTargetTransform(Vector3 position, Vector3 eulerRotation, Vector3 scale)
        {
            if (_trackingProgressVisualizer != null)
            {
                _trackingProgressVisualizer.SetImageTargetTransform(position, eulerRotation, scale);
            }
        }

        public void DisableVisualizerCollider()
        {
            if (_trackingProgressVisualizer != null)
            {
                _trackingProgressVisualizer.DisableCollider();
            }
        }

        public void ShowAxes(bool show)
        {
            if (_referencePointVisualization)
            {
                _referencePointVisualization.ShowAxes(show);
            }
        }

        public void ShowImage(bool show)
        {
            if (_referencePointVisualization)
            {
                _referencePointVisualization.ShowReference(show);
            }
        }

        public void DeleteReferencePointVisualizer()
        {
            if (_referencePointVisualization)
            {
                // Nulling the field lets the next SetReferencePointVisualizer create a fresh
                // instance.
                DestroyGui(_referencePointVisualization.gameObject, true);
                _referencePointVisualization = null;
            }
        }

        public void DecommissionProcessVisualizerIfExists()
        {
            if (_trackingProgressVisualizer != null)
            {
                // Removes the same delegates that ImageTargetFound added, before the object is
                // destroyed.
                _trackingProgressVisualizer.VisualizationFinished -= VisualizationFinished;
                _trackingProgressVisualizer.ScanningStateChanged -= _actions.ScanningStateChanged;
                // The visualizer component must derive from CalriNiaGUIElement, or the cast throws.
                GameObject.Destroy(((CalriNiaGUIElement)_trackingProgressVisualizer).gameObject);
                _trackingProgressVisualizer = null;
            }
        }

        public void SetActive(bool isActive)
        {
            // _GUIPanel is assigned only when InitializeGUI runs, so calling this earlier throws a
            // NullReferenceException.
            _GUIPanel.SetActive(isActive);
        }

        public void SetCancelTrackingAllowedState(bool isAllowed)
        {
            _isCancelAllowed = isAllowed;
        }

        private void OnWidgetTrackingCanceled(object sender, System.EventArgs args)
        {
            // A cancel request that arrives while the progress visualizer is still animating is
            // dropped. Otherwise it goes to TrackingCanceled, which must be assigned because it is
            // invoked without a null check.
            if (_trackingProgressVisualizer != null && _trackingProgressVisualizer.IsVisualizationInProgress)
            {
                return;
            }
            
            _actions.TrackingCanceled();
        }

        private void CreateTrackingReticule()
        {
            _GUIPanel = GameObject.Instantiate(_GUIProfile.ImageTrackingGUIRetucule, AppUiTransform);
            _GUIPanel.name = IMAGE_TRACKING_RETICULE;

            _reticule = _GUIPanel.GetComponent<IImageTrackingGUIReticule>();
            _reticule.RequestTrackingCanceled += OnWidgetTrackingCanceled;
        }

        private ICalriNiaGUIElement DecomissionReticule()
        {
            if (_reticule != null)
            {
                // The reticule component must derive from CalriNiaGUIElement for this cast; the
                // field is cleared before the base destroys the object.
                GameObject reticule = ((CalriNiaGUIElement)_reticule).gameObject;
                _reticule = null;

                return base.DestroyGui(reticule, true);
            }

            return null;
        }
        
        private void VisualizationFinished(object sender, System.EventArgs e)
        {
            // Invoked without a null check, so TrackingAnimationFinished must be set before any
            // visualization finishes.
            _actions.TrackingAnimationFinished();
        }
    }
}
