/*
 * A UI Toolkit element that shows camera height and zoom in two localized labels. Height switches
 * between a meters template and a kilometers template at a threshold. Each template keeps its own
 * argument list, and the one chosen is assigned to the label before refreshing. The element can
 * create a controller from the controller-type attribute and bind it while it is on a panel.
 * UxmlSerializedData carries camera-height, camera-zoom and controller-type and applies them in
 * that order.
 */
using System;
using Ulink.Runtime;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Feedbacks.Label.Viewport
{
    [UxmlElement]
    [UlinkController]
    public class ViewportFeedback : VisualElement
    {
        #region Private Fields

        private readonly StyledLabelPlain _cameraHeightLabel;
        /// <summary>
        /// Both height templates are created once and reused. The label is switched between them,
        /// so each keeps its own last argument.
        /// </summary>
        private readonly LocalizedString _cameraHeightMeters = Locale_MapData.CameraHeight.WithArguments(string.Empty);
        private readonly LocalizedString _cameraHeightKilometers = Locale_MapData.CameraHeightKilometers.WithArguments(string.Empty);
        private readonly StyledLabelPlain _zoomLabel;

        /// <summary>
        /// Heights below 9999 are shown in meters, and 9999 and above in kilometers.
        /// </summary>
        private const float MetersThreshold = 9999f;
        private const float KilometersToMeters = 1000f;
        private float _cameraHeight;
        private float _cameraZoom;

        #region Ulink Controller Fields

        private IUlinkController _controller;
        private ControllerType _controllerType;

        #endregion

        #endregion

        #region Constructors

        public ViewportFeedback()
        {
            this.AddChildren(_cameraHeightLabel = new StyledLabelPlain { LocalizedText = _cameraHeightMeters },
                             _zoomLabel = new StyledLabelPlain { LocalizedText = Locale_MapData.Zoom.WithArguments(string.Empty) });

            // Setting through the properties fills the empty arguments, so the labels start as 0
            // in meters and 0.0 zoom instead of blank.
            CameraHeight = 0.00f;
            CameraZoom = 0.00f;
        }

        #endregion

        #region Properties

        #region Public Properties

        [UxmlAttribute]
        public float CameraHeight
        {
            get => _cameraHeight;
            set
            {
                _cameraHeight = value;
                // For example, 8500 shows as 8500 in meters. 12345 becomes 12.345 and shows as
                // 12.3 in kilometers. 9999 itself becomes 9.999 and shows as 10.0 in kilometers,
                // while 9998.6 rounds to 9999 in meters.
                if (value < MetersThreshold)
                {
                    _cameraHeightMeters.Arguments[0] = value.ToString("F0");
                    _cameraHeightLabel.LocalizedText = _cameraHeightMeters;
                }
                else
                {
                    _cameraHeightKilometers.Arguments[0] = (value / KilometersToMeters).ToString("F1");
                    _cameraHeightLabel.LocalizedText = _cameraHeightKilometers;
                }

                // Refreshes after the assignment so the template just selected is resolved with
                // its new argument.
                _cameraHeightLabel.LocalizedText.RefreshString();
            }
        }

        [UxmlAttribute]
        public float CameraZoom
        {
            get => _cameraZoom;
            set
            {
                _cameraZoom = value;
                // Zoom shows one decimal, so 12.34 renders as 12.3.
                _zoomLabel.LocalizedText.Arguments[0] = value.ToString("F1");
                _zoomLabel.LocalizedText.RefreshString();
            }
        }

        #endregion

        #region Controller Properties

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // The current controller is unbound and detached from panel events before
                // replacement, so only the newest controller reacts to attach and detach.
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);

                    _controller.Unbind();
                }

                // A null Type leaves the element with no controller and ControllerType.Empty.
                if (value.Type == null)
                {
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // The cast yields null for a type that is not an IUlinkController, and the
                    // following calls are then skipped. A missing parameterless constructor throws
                    // into the catch.
                    _controller = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                    _controller?.OnSerialize(this);
                    // Binds now only when already on a panel; otherwise binding waits for
                    // AttachToPanelEvent.
                    if (panel != null)
                        _controller?.Bind();

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception ex)
                {
                    // Any exception during creation, OnSerialize or Bind leaves no controller and
                    // an empty type, and logs a warning.
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {ex}");
                }
            }
        }

        #endregion

        #endregion

        #region Private Methods

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // Binds only when the event's target is this element itself.
            if (panelEvent.target == this)
            _controller?.Bind();
        }

        private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
        {
            // Unbinds only when this element itself leaves the panel.
            if (panelEvent.target == this)
                _controller?.Unbind();
        }

        #endregion

        #region UxmlSerializedData

        [Serializable]
        [UlinkController]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            #region Private Fields

            /// <summary>
            /// These flags mark which attributes were written in UXML; Deserialize copies only
            /// flagged values, so unset ones keep the constructor's defaults.
            /// </summary>
            [SerializeField] [UxmlIgnore] [HideInInspector]
            UxmlAttributeFlags CameraHeight_UxmlAttributeFlags;

            [SerializeField] [UxmlIgnore] [HideInInspector]
            UxmlAttributeFlags CameraZoom_UxmlAttributeFlags;

            [SerializeField] [UxmlIgnore] [HideInInspector]
            UxmlAttributeFlags ControllerType_UxmlAttributeFlags;

            #endregion

            #region Native UI Fields

            [SerializeField]
            private float CameraHeight;

            [SerializeField]
            private float CameraZoom;

            [SerializeField]
            private ControllerType ControllerType;

            #endregion

            #region Native UI Methods

            [RegisterUxmlCache]
            [System.Diagnostics.Conditional("UNITY_EDITOR")]
            public static new void Register()
            {
                // Maps each serialized field to its UXML attribute name; this registration runs
                // only in editor builds.
                UxmlDescriptionCache.RegisterType(typeof(UxmlSerializedData), new UxmlAttributeNames[] {
                                                                                                   new ("CameraHeight", "camera-height"),
                                                                                                   new ("CameraZoom", "camera-zoom"),
                                                                                                   new ("ControllerType", "controller-type"),
                                                                                                   }
                );
            }

            public override object CreateInstance() => new ViewportFeedback();

            /// <summary>
            /// Applies height and zoom before the controller, so a controller's OnSerialize sees
            /// labels that already hold the UXML values.
            /// </summary>
            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);

                var e = (ViewportFeedback)obj;

                if (ShouldWriteAttributeValue(CameraHeight_UxmlAttributeFlags))
                    e.CameraHeight = CameraHeight;

                if (ShouldWriteAttributeValue(CameraZoom_UxmlAttributeFlags))
                    e.CameraZoom = CameraZoom;

                if (ShouldWriteAttributeValue(ControllerType_UxmlAttributeFlags))
                    e.ControllerType = ControllerType;
            }

            #endregion
        }

        #endregion
    }
}
