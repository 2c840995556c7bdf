/*
 * Scroller restyled with the app's button, field and slider classes that can also host a
 * controller object created from a serialized type. The controller is bound while the scroller is
 * in a panel and unbound when it leaves. Setting the controller type tears down any previous
 * controller and its panel callbacks before building the new one.
 */
namespace _Absorber.AppUI.Components.Field.CompositeFields.AdjustmentScroller
{
    using System;
    using Ulink.Runtime;

    using UnityEngine;
    using UnityEngine.UIElements;

    using _Absorber.AppUI.Utility.Element;
    
    [UxmlElement]
    [UlinkController]
    public partial class AdjustmentScroller : Scroller
    {
        // Runtime
        private IUlinkController _controller;

        // Serialized
        private ControllerType   _controllerType;

        public AdjustmentScroller()
        {
            this.AddClass(Style_AdjustmentScroller.AdjustmentScrollerRoot);
            highButton.AddClass(Style_Button.ButtonRoot, Style_AdjustmentScroller.HighButton);
            lowButton.AddClass(Style_Button.ButtonRoot,  Style_AdjustmentScroller.LowButton);
            slider.AddClass(Style_Field.FieldRoot);
            
            // Finds the slider's input part by its USS class, then the tracker and dragger inside
            // it, and tags them with the app's slider classes.
            var control = this.Q(null, Slider.inputUssClassName).AddClass(Style_Field.Control, Style_Slider.SliderControlRoot);
            control.Q(null, Slider.trackerUssClassName).AddClass(Style_Slider.Track);
            control.Q(null, Slider.draggerUssClassName).AddClass(Style_Slider.Dragger);
        }

        public void SetWithoutNotify(float newValue)
        {
            // Writes the inner slider directly, so no change event is raised.
            slider.SetValueWithoutNotify(newValue);
        }

        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // Unregisters the panel callbacks and unbinds the old controller, so a type change
                // never leaves two controllers reacting to the same element.
                if (_controller != null)
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                    _controller.Unbind();
                }

                // A null type means no controller, and the serialized field resets to the empty
                // type.
                if (value.Type == null)
                {
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // The instance is built with its parameterless constructor. If the type does
                    // not implement the controller interface, the cast yields null and the
                    // null-conditional calls below skip it.
                    _controller     = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                    _controller?.OnSerialize(this);

                    // When the scroller is already in a panel, the attach event has already
                    // passed, so the controller is bound right away.
                    if (panel != null)
                    {
                        _controller?.Bind();
                    }

                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception e)
                {
                    // Any failure while creating or serializing the controller leaves no
                    // controller and logs a warning, so the setter does not throw.
                    _controller     = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {e}");
                }
            }
        }

        private void OnControllerPanelAttach(AttachToPanelEvent panelEvent)
        {
            // Reacts only when this element itself is the event target.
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
}
