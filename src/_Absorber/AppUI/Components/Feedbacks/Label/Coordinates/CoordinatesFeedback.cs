/*
 * A UI Toolkit element that shows latitude, longitude and altitude as three localized labels, each
 * built from a one-argument template. Setting MapLocation, from code or from the map-location UXML
 * attribute, rewrites the three arguments and refreshes the strings. The element can also host a
 * controller chosen by the controller-type attribute. That controller is created by reflection,
 * given this element, and bound or unbound as the element joins or leaves a panel.
 * UxmlSerializedData carries both attributes and applies them in Deserialize.
 */
using System;
using Ulink.Runtime;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using _Absorber.Core.Network.Primatives;

namespace _Absorber.AppUI.Components.Feedbacks.Label.Coordinates
{
    [UxmlElement]
    [UlinkController]
    public class CoordinatesFeedback : VisualElement
    {
        #region Private Fields

        private readonly StyledLabelPlain _latLabel;
        private readonly StyledLabelPlain _lngLabel;
        private readonly StyledLabelPlain _altLabel;
        private NetworkLocation _mapLocation;

        #region Ulink Controller Fields

        private IUlinkController _controller;
        private ControllerType _controllerType;

        #endregion

        #endregion

        #region Constructors

        public CoordinatesFeedback()
        {
            this.AddClass(Style_CoordinatesFeedback.CoordinatesFeedbackRoot);
            // Each template gets one empty argument so UpdateLocation can write into Arguments[0].
            // The UpdateLocation call that follows fills them from the default location.
            this.AddChildren(_latLabel = new StyledLabelPlain { LocalizedText = Locale_MapData.Latitude.WithArguments(string.Empty) },
                             _lngLabel = new StyledLabelPlain { LocalizedText = Locale_MapData.Longtitude.WithArguments(string.Empty) },
                             _altLabel = new StyledLabelPlain { LocalizedText = Locale_MapData.Altitude.WithArguments(string.Empty) });

            UpdateLocation();
        }

        #endregion

        #region Properties

        [UxmlAttribute]
        public NetworkLocation MapLocation
        {
            get => _mapLocation;
            set
            {
                _mapLocation = value;
                UpdateLocation();
            }
        }

        #endregion

        #region Private Methods

        private void UpdateLocation()
        {
            // Latitude and longitude get seven decimals, so 48.1371 shows as 48.1371000. Altitude
            // is rounded to a whole number, so 523.6 shows as 524.
            _latLabel.LocalizedText.Arguments[0] = _mapLocation.Latitude.ToString("F7");
            _latLabel.LocalizedText.RefreshString();

            _lngLabel.LocalizedText.Arguments[0] = _mapLocation.Longitude.ToString("F7");
            _lngLabel.LocalizedText.RefreshString();

            _altLabel.LocalizedText.Arguments[0] = _mapLocation.Altitude.ToString("F0");
            _altLabel.LocalizedText.RefreshString();
        }

        #endregion

        #region Controller Properties

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // The current controller is unbound and its panel callbacks are removed before any
                // replacement, so the old controller stops receiving attach and detach events.
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);

                    _controller.Unbind();
                }

                // A null Type resets the element to ControllerType.Empty with no controller.
                if (value.Type == null)
                {
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // A type that is not an IUlinkController yields null through the cast; the
                    // null-conditional calls then do nothing. A type with no parameterless
                    // constructor throws, and the catch handles it.
                    _controller = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                    _controller?.OnSerialize(this);
                    // Binds at once only if the element is already on a panel; otherwise the
                    // AttachToPanelEvent callback binds it later.
                    if (panel != null)
                        _controller?.Bind();

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception ex)
                {
                    // A failure in creation, OnSerialize or Bind leaves the element with no
                    // controller and an empty type, and logs a warning instead of throwing.
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {ex}");
                }
            }
        }

        #endregion

        #region Controller Methods

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // Reacts only to events whose target is this element.
            if (panelEvent.target == this)
                _controller?.Bind();
        }

        private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
        {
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
            /// Records whether each attribute was written in UXML. Deserialize checks these flags,
            /// so attributes left unset keep the element's own defaults.
            /// </summary>
            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            UxmlAttributeFlags MapLocation_UxmlAttributeFlags;

            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            UxmlAttributeFlags ControllerType_UxmlAttributeFlags;

            #endregion

            #region Native UI Fields

            [SerializeField] 
            private NetworkLocation MapLocation;

            [SerializeField]
            private ControllerType ControllerType;

            #endregion
            
            #region Native UI Methods

            [RegisterUxmlCache]
            [System.Diagnostics.Conditional("UNITY_EDITOR")]
            public static new void Register()
            {
                // Maps each serialized field to its UXML attribute name; the Conditional attribute
                // keeps this registration to editor builds.
                UxmlDescriptionCache.RegisterType(typeof(UxmlSerializedData), new UxmlAttributeNames[] {
                    new UxmlAttributeNames("MapLocation", "map-location"),
                    new UxmlAttributeNames("ControllerType", "controller-type"),
                    }
                );
            }

            public override object CreateInstance() => new CoordinatesFeedback();

            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);

                var e = (CoordinatesFeedback)obj;

                // MapLocation is applied before ControllerType, so a controller's OnSerialize sees
                // the location already set.
                if (ShouldWriteAttributeValue(MapLocation_UxmlAttributeFlags))
                    e.MapLocation = MapLocation;

                if (ShouldWriteAttributeValue(ControllerType_UxmlAttributeFlags))
                    e.ControllerType = ControllerType;
            }

            #endregion
        }

        #endregion
    }
}
