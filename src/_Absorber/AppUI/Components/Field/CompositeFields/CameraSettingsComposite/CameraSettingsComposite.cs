/*
 * Composite field that edits camera heading, tilt, horizontal field of view and aspect ratio
 * behind an on/off toggle, and reports the whole group as one data value. The value getter builds
 * a fresh snapshot from the child fields on each read. Each child's change callback rebuilds the
 * old snapshot by putting back that child's previous value, then raises one change event. The
 * toggle state decides whether the four child fields are shown.
 */
namespace _Absorber.AppUI.Components.Field.CompositeFields.CameraSettingsComposite
{
    using _Absorber.AppUI.Builder.Elements.Fields;
    using _Absorber.AppUI.Builder.Elements.Fields.Abstract;
    using _Absorber.AppUI.Builder.Elements.Toggle;
    using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
    using _Absorber.AppUI.Components.Field.Utils;
    using _Absorber.AppUI.Components.Field.Utils.Enums;
    using _Absorber.AppUI.Components.Field.PresetFields;
    using _Absorber.AppUI.Utility.Element;
    using _Absorber.AppUI.Utility.Style;

    using System.Collections.Generic;

    using UnityEngine.UIElements;

    public class CameraSettingsComposite : VisualElement, IAbsValueField<CameraSettingsCompositeData>
    {
        // State
        private readonly TextToggle                                              _projectionToggle;

        // Fields
        private readonly AdjustmentFieldElement                                 _headingField;
        private readonly AdjustmentFieldElement                                 _tiltField;
        private readonly AdjustmentFieldElement                                 _horizontalFovField;
        private readonly GenericDropdown<AspectRatio>                           _aspectRatioDropdown;

        public event System.Action<AbsValueFieldChange<CameraSettingsCompositeData>> OnValueChanged;
        public event System.Action<bool>                                        OnSettingsToggleUpdated;

        // Value property - combines all individual field values
        public CameraSettingsCompositeData value
        {
            // A new snapshot is built on every read, so editing the returned object does not
            // change the fields; it has to be assigned back to take effect.
            get => new()
            {
                Heading     = _headingField.value,
                Tilt        = _tiltField.value,
                HorizontalFov = _horizontalFovField.value,
                AspectRatio = _aspectRatioDropdown.value,
                IsOn        = _projectionToggle.value
            };
            // Assigning the property notifies listeners, unlike SetValueWithoutNotify.
            set => SetValue(value);
        }

        public List<AspectRatio> AspectRatios
        {
            get => _aspectRatioDropdown.choices;
            set => _aspectRatioDropdown.choices = value;
        }

        public void SetValueWithoutNotify(CameraSettingsCompositeData newValue) => SetValue(newValue, true);

        public CameraSettingsComposite()
        {
            this.AddClass(Style_CameraSettingsComposite.CameraSettingsCompositeRoot);

            // The child order here is the visual order: the toggle first, then the three degree
            // fields and the aspect ratio dropdown, each styled as a row.
            this.AddChildren(
                _projectionToggle = new TextToggle {value = false}.AddClass(Style_Field.Row),
                _headingField     = new AdjustmentFieldElement(new DegreeFieldFormatter(),
                                                               isRotate: true, isSubField: false).AsSingleLabel(Locale_Labels.Heading).AddClass(Style_Field.Row),
                _tiltField        = new AdjustmentFieldElement(new DegreeFieldFormatter(),
                                                               isRotate: true, isSubField: false).AsSingleLabel(Locale_Labels.Tilt).AddClass(Style_Field.Row),
                _horizontalFovField = new AdjustmentFieldElement(new DegreeFieldFormatter(),
                                                                 isRotate: true, isSubField: false).AsSingleLabel(Locale_Labels.HorizontalFov).AddClass(Style_Field.Row),
                _aspectRatioDropdown = LocalizedDropdownPresets.AspectRatioDropdown(Locale_Labels.AspectRatio).AddClass(Style_Field.Row)
            );

            _projectionToggle.LocalizedText = Locale_Labels.ShowCameraSettings;
            // The toggle starts false, so the four fields start hidden until a value with IsOn set
            // is assigned or SetVisible is called.
            SetVisible(value.IsOn);

            // Callbacks are registered only after the initial setup, so building the element
            // raises no events.
            _projectionToggle.RegisterValueChangedCallback(ToggleUpdated);

            _headingField.RegisterValueChangedCallback(HeadingUpdated);
            _tiltField.RegisterValueChangedCallback(TiltUpdated);
            _horizontalFovField.RegisterValueChangedCallback(FieldOfViewUpdated);
            _aspectRatioDropdown.RegisterValueChangedCallback(AspectRatioUpdated);
        }

        private void AspectRatioUpdated(ChangeEvent<AspectRatio> evt)
        {
            // Reading value here already holds the new aspect ratio, so the old snapshot is the
            // current one with only this field reverted. For example, switching from ratio A to B
            // gives an OldValue with A and a NewValue with B, and all other fields match.
            var oldValue = value;
            oldValue.AspectRatio = evt.previousValue;
            OnValueChanged?.Invoke(new AbsValueFieldChange<CameraSettingsCompositeData> { OldValue = oldValue, NewValue = value });
        }
        
        private void FieldOfViewUpdated(ChangeEvent<float> evt)
        {
            var oldValue = value;
            oldValue.HorizontalFov = evt.previousValue;
            OnValueChanged?.Invoke(new AbsValueFieldChange<CameraSettingsCompositeData> { OldValue = oldValue, NewValue = value });
        }

        private void TiltUpdated(ChangeEvent<float> evt)
        {
            var oldValue = value;
            oldValue.Tilt = evt.previousValue;
            OnValueChanged?.Invoke(new AbsValueFieldChange<CameraSettingsCompositeData> { OldValue = oldValue, NewValue = value });
        }

        private void HeadingUpdated(ChangeEvent<float> evt)
        {
            var oldValue = value;
            oldValue.Heading = evt.previousValue;
            OnValueChanged?.Invoke(new AbsValueFieldChange<CameraSettingsCompositeData> { OldValue = oldValue, NewValue = value });
        }

        private void ToggleUpdated(ChangeEvent<bool> evt)
        {
            // Listeners get the new toggle state first, then the full old and new snapshot. This
            // handler does not call SetVisible; the fields' visibility changes only through
            // SetVisible or SetValue.
            OnSettingsToggleUpdated?.Invoke(evt.newValue);
            var oldValue = value;
            oldValue.IsOn = evt.previousValue;
            OnValueChanged?.Invoke(new AbsValueFieldChange<CameraSettingsCompositeData> { OldValue = oldValue, NewValue = value });
        }

        public void SetVisible(bool isVisible)
        {
            // Only the four settings fields are hidden, so the toggle itself stays visible and can
            // be switched back on.
            var style = isVisible ? DisplayStyle.Flex : DisplayStyle.None;
            _headingField.Display(style);
            _tiltField.Display(style);
            _horizontalFovField.Display(style);
            _aspectRatioDropdown.Display(style);
        }

        private void SetValue(CameraSettingsCompositeData newValue, bool withoutNotify = false)
        {
            // The snapshot is taken before any child changes, so the notification carries the true
            // previous state.
            var oldValue = value;

            // Each child is written without notify, so the per-field callbacks stay silent and at
            // most one combined event is raised.
            _headingField.SetValueWithoutNotify(newValue.Heading);
            _tiltField.SetValueWithoutNotify(newValue.Tilt);
            _horizontalFovField.SetValueWithoutNotify(newValue.HorizontalFov);
            _aspectRatioDropdown.SetValueWithoutNotify(newValue.AspectRatio);
            _projectionToggle.SetValueWithoutNotify(newValue.IsOn);
            // Visibility follows the incoming IsOn value here because the toggle's own change
            // callback is suppressed.
            SetVisible(newValue.IsOn);
            
            if (!withoutNotify)
            {
                // The event is raised even when the new value matches the old snapshot, since no
                // equality check is made.
                OnValueChanged?.Invoke(new AbsValueFieldChange<CameraSettingsCompositeData> { OldValue = oldValue, NewValue = newValue });
            }

        }
    }
}
