/*
 * Builds a numeric adjustment control: a label on each side of a row holding a left arrow button,
 * a float input and a right arrow button. Each arrow button is driven by an accelerating
 * press-and-hold manipulator. When a press starts, the current input value is remembered, and each
 * increment report replaces the input value with that remembered value plus or minus a
 * whole-number step. The value property and SetValueWithoutNotify both go through the inner float
 * field, which is the single store of the value. Dispose detaches both manipulators and their
 * handlers, and UxmlSerializedData lets the element be created and configured from UXML.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Fields.Abstract;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Button.Manipulators;
using _Absorber.AppUI.Components.Feedbacks.Label;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Scripting.APIUpdating;
using UnityEngine.UIElements;
using Sirenix.OdinInspector;
using JetBrains.Annotations;
using _Absorber.AppUI.Utility.Element;

namespace _Absorber.AppUI.Builder.Elements.Fields
{
    [UxmlElement]
    [UsedImplicitly]
    public class AdjustmentFieldElement : VisualElement, 
        IDisposable, 
        INotifyValueChanged<float>
    {
        /// <summary>
        /// Binding id passed to NotifyPropertyChanged whenever the value setter runs, so data
        /// bindings on the value property are told to refresh.
        /// </summary>
        private static readonly BindingId ValueProperty = nameof(value);

        // Button speed acceleration (ms) - time for fast scrolling
        private const int ButtonAccelerationDebounce = 400;
        // Initial button speed (Multiplier of continuous speed)
        private const float ButtonInitialSpeed = 2f;
        // Button acceleration (Addition each second)
        private const float ButtonAcceleration = 0.8f;
        // Maximum speed of the button (Multiplier of continuous speed)
        private const float ButtonMaxSpeed = 10f;

        /// <summary>
        /// Holds the optional single-label style entry on this element; SingleLabel reads and
        /// writes it, and a null entry means the two-label layout.
        /// </summary>
        private readonly StyleEntryProperty _singleLabelProperty;

        /// <summary>
        /// Input value captured when a press on either arrow starts; each increment during that
        /// press is applied relative to it rather than to the current value, so successive reports
        /// do not compound.
        /// </summary>
        private float _incrementStartValue;

        private readonly LocalizedLabel _leftLabel;
        private readonly LocalizedLabel _rightLabel;
        private readonly Button _leftButton;
        /// <summary>
        /// Kept alongside the buttons so Dispose can remove exactly these instances and unsubscribe
        /// from their events.
        /// </summary>
        private readonly AcceleratingIncrementManipulator _leftButtonManipulator;
        private readonly Button _rightButton;
        private readonly AcceleratingIncrementManipulator _rightButtonManipulator;
        /// <summary>
        /// Inner float field that stores the value shown and edited; both arrow buttons and the
        /// public value API read and write it.
        /// </summary>
        private readonly FormattedFloatField _input;

        [UxmlAttribute] public LocalizedString LocalizedLeftLabel { get => _leftLabel.LocalizedText; set => _leftLabel.LocalizedText = value; }
        [UxmlAttribute] public LocalizedString LocalizedRightLabel { get => _rightLabel.LocalizedText; set => _rightLabel.LocalizedText = value; }
        /// <summary>
        /// True attaches Style_AdjustmentField.SingleLabel to the element and false clears it; the
        /// getter reports whether an entry is currently set.
        /// </summary>
        [UxmlAttribute] public bool SingleLabel { get => _singleLabelProperty.StyleEntry != null; set => _singleLabelProperty.StyleEntry = value ? Style_AdjustmentField.SingleLabel : null; }
        /// <summary>
        /// Setting requests a repaint and notifies bindings, then writes the inner field without
        /// sending a change event; reading returns the inner field's value.
        /// </summary>
        [UxmlAttribute] public new float value { get => _input.value; set { MarkDirtyRepaint(); NotifyPropertyChanged(ValueProperty); _input.SetValueWithoutNotify(value); } }

        /// <summary>
        /// Parameterless form used by UXML: no formatter, translate-style arrows and sub-field
        /// label styling.
        /// </summary>
        public AdjustmentFieldElement() : this(null, false, true){}
        
        /// <summary>
        /// A non-null formatter gives the input custom formatting plus its name and style class;
        /// isRotate picks rotate or translate arrow styling; isSubField picks the plain label style
        /// over the H4 heading style.
        /// </summary>
        public AdjustmentFieldElement(ITypeFieldFormatter<float> formatter, bool isRotate, bool isSubField)
        {
            _singleLabelProperty = new StyleEntryProperty(this);
            this.SetName("AdjustmentField");
            this.AddClass(Style_AdjustmentField.AdjustmentFieldLimb, Style_Field.FieldRoot);
            
            // Children are added in visual order: left label, then the control row (left button,
            // input, right button), then right label. The manipulator fields are assigned inline
            // while the buttons are built.
            this.AddChildren(
                _leftLabel = SetupLabel("LeftLabel", false, isSubField),
                new VisualElement().AddClass(Style_Field.Control, Style_Control.ControlRoot).AddChildren(
                    _leftButton = SetupButton(isRotate, true, _leftButtonManipulator = SetupManipulator(OnIncrementStarted, OnLeftButtonIncremented)),
                    _input = SetupInput(formatter),
                    _rightButton = SetupButton(isRotate, false, _rightButtonManipulator = SetupManipulator(OnIncrementStarted, OnRightButtonIncremented))
                    ),
                _rightLabel = SetupLabel("RightLabel", true, isSubField));
        }

        /// <summary>
        /// Fluent helper that switches to the single-label style and gives both labels the same
        /// localized string, returning this for chaining.
        /// </summary>
        public AdjustmentFieldElement AsSingleLabel(LocalizedString singleLabel)
        {
            SingleLabel = true;
            LocalizedLeftLabel = singleLabel;
            LocalizedRightLabel = singleLabel;
            return this;
        }
        
        private static LocalizedLabel SetupLabel(string name, bool isRight, bool isSubField)
        {
            // Sub-fields get the plain label style; top-level fields get the H4 heading style.
            LocalizedLabel label = isSubField ? 
                new StyledLabelPlain() : 
                new StyledLabelH4();
            label.SetName(name).AddClass(Style_Field.Label);
            // The right label also gets the Reverse class on top of the shared label class.
            if (isRight)
                label.AddClass(Style_Field.Reverse);

            return label;
        }

        private static AcceleratingIncrementManipulator SetupManipulator(Action incrementStarted, Action<float> incrementAction)
        {
            AcceleratingIncrementManipulator buttonManipulator = new AcceleratingIncrementManipulator
            {
                AccelerationDebounce = ButtonAccelerationDebounce,
                InitialSpeed = ButtonInitialSpeed,
                Acceleration = ButtonAcceleration,
                MaxSpeed = ButtonMaxSpeed
            };
            // Both events go to handlers on this element, and they stay attached until Dispose
            // removes them.
            buttonManipulator.IncrementStarted += incrementStarted;
            buttonManipulator.IncrementChanged += incrementAction;
            return buttonManipulator;
        }

        private static Button SetupButton(bool isRotate, bool isLeft, AcceleratingIncrementManipulator manipulator)
        {
            IconButton button = new IconButton()
                .SetName(isLeft ? "LeftButton" : "RightButton")
                .AddClass(Style_AdjustmentField.Arrow, isLeft ? Style_AdjustmentField.Left : Style_AdjustmentField.Right, 
                    isRotate ? Style_AdjustmentField.Rotate : Style_AdjustmentField.Translate);
            // Clearing the button's default clickable means presses are handled only by the
            // accelerating manipulator added next.
            button.clickable = null;
            button.WithManipulator(manipulator);
            return button;
        }

        private static FormattedFloatField SetupInput(ITypeFieldFormatter<float> formatter)
        {
            // Both branches make a delayed field, so the value commits when editing ends rather
            // than on each keystroke, with a decimal keypad and left-to-right text. Only the
            // formatter branch also sets the name and the FloatField style class.
            return formatter != null ? new FormattedFloatField(formatter)
            {
                isDelayed = true,
                keyboardType = TouchScreenKeyboardType.DecimalPad,
                languageDirection = LanguageDirection.LTR
            }.SetName("FloatField").AddClass(Style_AbsAdjustmentField.FloatField) : new FormattedFloatField
            {
                isDelayed = true,
                keyboardType = TouchScreenKeyboardType.DecimalPad,
                languageDirection = LanguageDirection.LTR
            };
        }

        private void OnIncrementStarted()
        {
            // Called at the start of each press and shared by both buttons.
            _incrementStartValue = _input.value;
        }

        private void OnRightButtonIncremented(float increment)
        {
            // Rounds the increment down before adding: with a start of 5 and an increment of 2.7
            // the value becomes 7, and any increment below 1 leaves it at 5. Assigning value
            // rather than calling SetValueWithoutNotify lets the field raise its change event.
            _input.value = _incrementStartValue + (float)Math.Floor(increment);
        }

        private void OnLeftButtonIncremented(float increment)
        {
            // Rounds the increment up before subtracting: with a start of 5 and an increment of
            // 2.7 the value becomes 2, and an increment of 0.2 already gives 4.
            _input.value = _incrementStartValue - (float)Math.Ceiling(increment);
        }

        /// <summary>
        /// Removes each manipulator from its button and unsubscribes the handlers added in
        /// SetupManipulator; afterwards the arrows no longer change the value.
        /// </summary>
        public void Dispose()
        {
            _leftButton.RemoveManipulator(_leftButtonManipulator);
            _leftButtonManipulator.IncrementStarted -= OnIncrementStarted;
            _leftButtonManipulator.IncrementChanged -= OnLeftButtonIncremented;
            
            _rightButton.RemoveManipulator(_rightButtonManipulator);
            _rightButtonManipulator.IncrementStarted -= OnIncrementStarted;
            _rightButtonManipulator.IncrementChanged -= OnRightButtonIncremented;
        }

        /// <summary>
        /// Writes the inner field without a change event; unlike the value setter, it neither
        /// repaints nor notifies bindings.
        /// </summary>
        public void SetValueWithoutNotify(float newValue)
        {
            _input.SetValueWithoutNotify(newValue);
        }

        [UsedImplicitly, Serializable]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            /// <summary>
            /// Flags recording whether each attribute was set in UXML; Deserialize checks them
            /// before applying the matching value.
            /// </summary>
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags LocalizedLeftLabel_UxmlAttributeFlags;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags LocalizedRightLabel_UxmlAttributeFlags;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags SingleLabel_UxmlAttributeFlags;
            [SerializeField, UxmlIgnore, HideInInspector] private UxmlAttributeFlags value_UxmlAttributeFlags;

            [RegisterUxmlCache]
            [Conditional("UNITY_EDITOR")]
            public static void Register()
            {
                // Maps each property name to its UXML attribute name; the Conditional attribute
                // limits this registration to editor builds.
                UxmlDescriptionCache.RegisterType(typeof(UxmlSerializedData), new UxmlAttributeNames[]
                {
                    new UxmlAttributeNames("LocalizedLeftLabel", "localized-left-label"),
                    new UxmlAttributeNames("LocalizedRightLabel", "localized-right-label"),
                    new UxmlAttributeNames("SingleLabel", "single-label"),
                    new UxmlAttributeNames("value", "value")
                });
            }

            [SerializeField, UsedImplicitly] private LocalizedString LocalizedLeftLabel;
            [SerializeField, UsedImplicitly] private LocalizedString LocalizedRightLabel;
            [SerializeField, UsedImplicitly] private bool SingleLabel;
            [SerializeField, UsedImplicitly] private float value;

            /// <summary>
            /// Uses the parameterless constructor, so fields created from UXML get its defaults.
            /// </summary>
            public override object CreateInstance() => new AdjustmentFieldElement();

            [SuppressMessage("ReSharper", "BaseObjectEqualsIsObjectEquals")]
            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);
                var e = (AdjustmentFieldElement) obj;

                // Localized strings are applied only when their flag allows and the serialized
                // value is non-null, so an unset string leaves the label's current text in place.
                if (ShouldWriteAttributeValue(LocalizedLeftLabel_UxmlAttributeFlags))
                    if (LocalizedLeftLabel != null)
                        e.LocalizedLeftLabel = UxmlSerializedDataUtility.CopySerialized<LocalizedString>(LocalizedLeftLabel);

                if (ShouldWriteAttributeValue(LocalizedRightLabel_UxmlAttributeFlags))
                    if (LocalizedRightLabel != null)
                        e.LocalizedRightLabel = UxmlSerializedDataUtility.CopySerialized<LocalizedString>(LocalizedRightLabel);

                if (ShouldWriteAttributeValue(SingleLabel_UxmlAttributeFlags))
                    e.SingleLabel = SingleLabel;
            
                // Goes through the value setter, so the inner field is updated without a change
                // event.
                if (ShouldWriteAttributeValue(value_UxmlAttributeFlags))
                    e.value = value;
            }
        }
    }

}
