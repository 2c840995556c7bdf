/*
 * Shows a map position and zoom as a row of four labels, refreshed whenever MapLocation or MapZoom
 * is assigned. It also hosts an optional controller created by reflection from ControllerType. The
 * controller is handed this element through OnSerialize, bound at once if the element is already
 * in a panel, and afterwards bound and unbound as the element attaches to and detaches from a
 * panel. Replacing the type unbinds the previous controller first.
 */
using System;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Network.Primatives;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;
using VisualElement = UnityEngine.UIElements.VisualElement;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents;

[UxmlElement]
[UlinkController]
public partial class MapStateElement : VisualElement {
    private readonly StyledLabelPlain _latLabel;
    private readonly StyledLabelPlain _lngLabel;
    private readonly StyledLabelPlain _altLabel;
    private readonly StyledLabelPlain _zoomLabel;
    [UxmlAttribute]
    public NetworkLocation MapLocation {
        get => _mapLocation;
        set {
            _mapLocation  = value;
            UpdateLocation();
        }
    }
    
    [UxmlAttribute]
    public float MapZoom {
        get => _mapZoom;
        set {
            _mapZoom      = value;
            UpdateZoom();
        }
    }
    
    [UxmlAttribute]
    private ControllerType ControllerType {
        get => _controllerType;
        set {
            // The old controller is unbound and its panel callbacks removed before anything else,
            // so a type change does not leave the previous controller bound.
            if (_controller != null)
            {
                UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                _controller.Unbind();
            }

            if (value.Type == null)
            {
                _controller     = null;
                _controllerType = ControllerType.Empty;
                return;
            }

            try
            {
                _controllerType = value;
                // Yields null if the type does not implement IUlinkController, and the
                // null-conditional calls below then do nothing. Constructor failures land in the
                // catch.
                _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                _controller?.OnSerialize(this);

                // If the element is already attached, its AttachToPanelEvent has passed, so
                // binding must happen here.
                if (panel != null)
                {
                    _controller?.Bind();
                }

                RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
            }
            catch (Exception e)
            {
                // Any failure resets to the empty state and logs a warning instead of throwing.
                _controller     = null;
                _controllerType = ControllerType.Empty;
                Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {e}");
            }
        }
    }

    private          NetworkLocation _mapLocation;
    private          IUlinkController _controller;
    private          ControllerType _controllerType;
    /// <summary>
    /// Default value only: the zoom label stays empty until MapZoom is assigned.
    /// </summary>
    private          float _mapZoom = 20f;

    public MapStateElement() {
        _latLabel = new StyledLabelPlain();
        _lngLabel = new StyledLabelPlain();
        _altLabel = new StyledLabelPlain();
        _zoomLabel = new StyledLabelPlain();

        this.AddChildren(_latLabel, _lngLabel, _altLabel, _zoomLabel)
            .FlexDirectionRow();
    }

    private void UpdateLocation() {
        // Latitude and longitude show seven decimals. Altitude rounds to whole metres, so 123.6
        // shows as "Elev: 124m".
        _latLabel.text   = $"{_mapLocation.Latitude:F7}";
        _lngLabel.text   = $"{_mapLocation.Longitude:F7}";
        _altLabel.text    = $"Elev: {_mapLocation.Altitude:F0}m";
    }

    private void UpdateZoom() {
        _zoomLabel.text = $"Zoom: {_mapZoom:F1}";
    }

    private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
    {
        // Acts only when this element itself is the event target, not for events aimed at other
        // elements.
        if (panelEvent.target == this)
        {
            _controller?.Bind();
        }
    }

    private void OnControllerPanelDetach(DetachFromPanelEvent panelEvent)
    {
        if (panelEvent.target == this)
        {
            _controller?.Unbind();
        }
    }
}
