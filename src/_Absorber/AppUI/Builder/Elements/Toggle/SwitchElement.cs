/*
 * Two-option switch: a row of two labeled buttons over a half-width indicator that slides to the
 * clicked side, animated by USS transitions on its left offset and corner radii. The left button
 * calls SetStateInternal(false) and the right one SetStateInternal(true); here that only moves the
 * indicator, while IsOn comes from StatefulElement. An optional controller, chosen through a UXML
 * attribute, is created by reflection and bound or unbound as the element joins or leaves a panel.
 * TextToggle is a styled Toggle whose label is bound to a localized string.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using Ulink.Runtime;
using Button = UnityEngine.UIElements.Button;

namespace _Absorber.AppUI.Builder.Elements.Toggle
{
    /// <summary>
    /// Wrap: <see cref="UnityEngine.UIElements.Toggle"/>
    ///  | <see cref="LabeledSwitch"/>
    ///  | <see cref="TextToggle"/>
    /// </summary>
    [AbsLog]
    [UxmlElement, UlinkController]
    public partial class SwitchElement : StatefulElement
    {
        /// <summary>
        /// The sliding block; its position and corner shape are the switch's only visual state.
        /// </summary>
        private readonly VisualElement _indicator;

        private const int Duration = 350;
        private const int CornerDelayAmount = 200;

        /// <summary>
        /// The duration and delay arrays match these names by index: left slides the block, the
        /// four radii reshape its corners.
        /// </summary>
        private static readonly string[] TransitionPropertyStrings = { "left", "border-top-left-radius", "border-top-right-radius", "border-bottom-left-radius", "border-bottom-right-radius" };
        /// <summary>
        /// A single easing entry serves all five properties, since transition lists shorter than
        /// the property list repeat.
        /// </summary>
        private static readonly EasingMode[] TransitionEasingModes = { UnityEngine.UIElements.EasingMode.EaseOut };
        /// <summary>
        /// Worked timing: left runs 350 with no delay, and each corner waits 150 then runs 200, so
        /// the corners finish at 350, together with the slide.
        /// </summary>
        private static readonly float[] TransitionDurations = { Duration, CornerDelayAmount, CornerDelayAmount, CornerDelayAmount, CornerDelayAmount };
        /// <summary>
        /// CornerDelayMs is a const, a compile-time value, so using it above its declaration does
        /// not depend on field initializer order.
        /// </summary>
        private readonly static float[] TransitionDelays = { 0, CornerDelayMs, CornerDelayMs, CornerDelayMs, CornerDelayMs };
        private const int CornerDelayMs = 150;

        private IUlinkController _controller;
        private ControllerType _controllerType;

        public SwitchElement() : this("2D", "3D")
        { }

        public SwitchElement(string leftButton, string rightButton)
        {
            this.FlexDirectionRow();

            var switchElement = new VisualElement()
             .FlexDirectionRow()
             .SetName("container")
             .JustifyContentSpaceAround()
             .FlexGrow(1);

            var leftMenuOptionButton = GenerateButton(leftButton);
            var rightMenuOptionButton = GenerateButton(rightButton);

            // Fills the switch and hides overflow, so the indicator is clipped to the mask's
            // outline.
            var indicatorMask = new VisualElement()
                .AbsolutePosition()
                .FullHeight()
                .FullWidth()
                .BorderRadius(0, 8, 0, 8)
                .OverflowHidden()
                .SetName("indicator-mask");
            // Absolute and half-width, so a left offset of 0% covers the left button and 50%
            // covers the right one.
            _indicator = new VisualElement()
                .AbsolutePosition()
                .AddClass(Style_Button.ButtonRoot, Style_Button.Confirm)
                .WidthPercent(50)
                .FullHeight()
                .TransitionDuration(TransitionDurations)
                .SetTransitionDelay(TransitionDelays)
                .EasingFunction(TransitionEasingModes)
                .SetTransitionProperty(TransitionPropertyStrings);

            leftMenuOptionButton.Padding(0, 0, 0, 1);
            rightMenuOptionButton.Padding(0, 1, 0, 0);

            indicatorMask.Add(_indicator);
            // The mask goes first, so the buttons, as later siblings, draw above the indicator and
            // receive the clicks.
            switchElement.AddChildren(indicatorMask, leftMenuOptionButton, rightMenuOptionButton);
            leftMenuOptionButton.clicked += () => SetStateInternal(false);
            rightMenuOptionButton.clicked += () => SetStateInternal(true);
            // A click on the option already chosen stays here, so only the other option changes the state.
            leftMenuOptionButton.RegisterCallback<ClickEvent>(evt => { if (!IsOn) evt.StopPropagation(); });
            rightMenuOptionButton.RegisterCallback<ClickEvent>(evt => { if (IsOn) evt.StopPropagation(); });

            // Places the indicator for the starting state before any click.
            SetIndicator(IsOn);
            Add(switchElement);
        }

        protected override void SetStateInternal(bool isOn)
        {
            // Purely visual; nothing is stored here.
            SetIndicator(isOn);
        }

        private void SetIndicator(bool isOn)
        {
            // For example, true gives left 50% with the right corners rounded (0, 8, 0, 8); false
            // gives left 0% with the left corners rounded.
            _indicator.PositionPercentLeft(isOn ? 50 : 0);
            if (isOn)
            {
                _indicator.BorderRadius(0, 8, 0, 8);
            }
            else
            {
                _indicator.BorderRadius(8, 0, 8, 0);
            }
        }

        private Button GenerateButton(string text)
        {
            var button = new IconButton();
            button.SetText(text)
             .AddClass(Style_Label.LabelRoot);
            // Keeps the button text left-to-right whatever direction the surroundings use.
            button.languageDirection = LanguageDirection.LTR;

            return button;
        }

        /// <summary>
        /// Settable from UXML; the setter tears down any current controller before building the new
        /// one.
        /// </summary>
        [UxmlAttribute]
        private ControllerType ControllerType
        {
            get => _controllerType;
            set
            {
                // The old controller is unbound and its panel callbacks removed before it is
                // replaced, so it stops reacting to attach and detach.
                if (_controller is { })
                {
                    UnregisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    UnregisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                    _controller.Unbind();
                }

                // No type clears the controller, resets the type to Empty and registers no
                // callbacks.
                if (value.Type is null)
                {
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    return;
                }

                try
                {
                    _controllerType = value;
                    // CreateInstance needs a public parameterless constructor; a type that is not
                    // an IUlinkController yields null through as, and the null-conditional calls
                    // then do nothing.
                    _controller = Activator.CreateInstance(_controllerType.Type) as IUlinkController;
                    _controller?.OnSerialize(this);

                    if (panel is not null)
                    {
                        // The panel is created and assigned before parsing the UXML file, so we can safely bind the
                        // controller
                        _controller?.Bind();
                    }

                    // Note: We're also binding and unbinding the controller whenever the container element is attached and
                    // detached to the panel. This ensures that the controller can unsubscribe and subscribe to any events
                    // that it were previously subscribed to. This is important for patterns such as a domain reload of 
                    // the Unity Editor, where previously subscribed events are no longer valid
                    RegisterCallback<AttachToPanelEvent>(OnControllerPanelAttach);
                    RegisterCallback<DetachFromPanelEvent>(OnControllerPanelDetach);
                }
                catch (Exception exception)
                {
                    // A failing creation or bind leaves no controller and an Empty type, logging a
                    // warning instead of throwing out of the setter.
                    _controller = null;
                    _controllerType = ControllerType.Empty;
                    Debug.LogWarning($"[Ulink] Failed to initialize Ulink Controller: {exception}");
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

    [UxmlElement]
    public partial class TextToggle : UnityEngine.UIElements.Toggle
    {
        /// <summary>
        /// The Toggle's input child, found by its USS class and styled as the control box.
        /// </summary>
        public VisualElement ControlElement;

        public TextToggle()
        {
            this.AddClass(Style_Field.FieldRoot);
            ControlElement = this.Q<VisualElement>(className: inputUssClassName)
             .AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_ToggleControl.ToggleControlRoot);
            // m_CheckMark is the Toggle's own check mark element, restyled here as the switch's
            // dragger.
            m_CheckMark.AddClass(Style_ToggleControl.Dragger);
        }

        [UnityEngine.UIElements.UxmlAttribute]
        [UsedImplicitly]
        public LocalizedString LocalizedText
        {
            get => _localizedString;
            set
            {
                _localizedString = value;
                // Binding the label property to the LocalizedString keeps the text in step with
                // the selected locale; the field label style is applied after.
                SetBinding("label", _localizedString);
                labelElement.ApplyFieldLabelStyle();
            }
        }

        /// <summary>
        /// Starts non-null, so the getter returns an empty LocalizedString before any assignment.
        /// </summary>
        private LocalizedString _localizedString = new();
    }
}
