/*
 * Edits a Vector3 as a labelled field made of three float adjustment rows, one per component: top
 * for x, middle for y and bottom for z. Editing a row builds a new vector from the current one
 * with that component replaced and assigns it through value, so the field raises its own change
 * for the whole vector. After every store the three rows are refreshed without notifying, which
 * keeps them from echoing changes back. The localized properties read and write the label and the
 * rows' left and right labels directly, holding no copy of their own.
 */
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Fields.Abstract;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    [UxmlElement]
    public partial class Vector3AdjustmentElement : BaseField<Vector3>, ILocalizedStringVisualElement
    {
        private readonly LocalizedLabel _label;
        private readonly AdjustmentFieldElement _topFieldElement;
        private readonly AdjustmentFieldElement _middleFieldElement;
        private readonly AdjustmentFieldElement _bottomFieldElement;

        /// <summary>
        /// Stores through BaseField first so the vector change is handled there, then silently
        /// mirrors each component into its row; the silent calls stop the rows' change callbacks
        /// from reassigning value in a loop.
        /// </summary>
        public override Vector3 value
        {
            get => base.value;
            set
            {
                base.value = value;
                _topFieldElement.SetValueWithoutNotify(value.x);
                _middleFieldElement.SetValueWithoutNotify(value.y);
                _bottomFieldElement.SetValueWithoutNotify(value.z);
            }
        }

        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _label.LocalizedText;
            set => _label.LocalizedText = value;
        }

        [UxmlAttribute]
        public LocalizedString TopFieldLeftText
        {
            get => _topFieldElement.LocalizedLeftLabel;
            set => _topFieldElement.LocalizedLeftLabel = value;
        }

        [UxmlAttribute]
        public LocalizedString MiddleFieldLeftText
        {
            get => _middleFieldElement.LocalizedLeftLabel;
            set => _middleFieldElement.LocalizedLeftLabel = value;
        }

        [UxmlAttribute]
        public LocalizedString BottomFieldLeftText
        {
            get => _bottomFieldElement.LocalizedLeftLabel;
            set => _bottomFieldElement.LocalizedLeftLabel = value;
        }

        [UxmlAttribute]
        public LocalizedString TopFieldRightText
        {
            get => _topFieldElement.LocalizedRightLabel;
            set => _topFieldElement.LocalizedRightLabel = value;
        }
        [UxmlAttribute]
        public LocalizedString MiddleFieldRightText
        {
            get => _middleFieldElement.LocalizedRightLabel;
            set => _middleFieldElement.LocalizedRightLabel = value;
        }
        [UxmlAttribute]
        public LocalizedString BottomFieldRightText
        {
            get => _bottomFieldElement.LocalizedRightLabel;
            set => _bottomFieldElement.LocalizedRightLabel = value;
        }

        /// <summary>
        /// Parameterless form used from UXML: no formatter and non-rotation rows.
        /// </summary>
        public Vector3AdjustmentElement() : this(null, new VisualElement(), false) { }
        
        public Vector3AdjustmentElement(ITypeFieldFormatter<float> formatter, bool isRotate) : this(formatter, new VisualElement(), isRotate) { }

        /// <summary>
        /// BaseField takes a visual input element; this one is only a placeholder, and the empty
        /// string gives the base label no text.
        /// </summary>
        private Vector3AdjustmentElement(ITypeFieldFormatter<float> formatter, VisualElement element, bool isRotate) : base("", element)
        {
            this.AddClass(Style_Field.FieldRoot, Style_AdjustmentField.AdjustmentFieldRoot).AddChildren(
                _label = SetupLabel(),
                new VisualElement().AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_AdjustmentField.Fields).AddChildren(
                    _topFieldElement = SetupField(formatter, isRotate, TopFieldChanged),
                    _middleFieldElement = SetupField(formatter, isRotate, MiddleFieldChanged),
                    _bottomFieldElement = SetupField(formatter, isRotate, BottomFieldChanged)
                )
            );
            // Drops the placeholder input from this element's children, so only the custom label
            // and the row container render.
            Remove(element);
        }
        
        private static LocalizedLabel SetupLabel() => new Components.Feedbacks.Label.StyledLabelH4{text = "Label"}.AddClass(Style_AbsVector3AdjustmentField.FieldLabel);
        
        /// <summary>
        /// Each row gets the same formatter and rotation flag; its change callback decides which
        /// component it writes.
        /// </summary>
        private static AdjustmentFieldElement SetupField(ITypeFieldFormatter<float> formatter, bool isRotate, EventCallback<ChangeEvent<float>> onChange) => new AdjustmentFieldElement(formatter, isRotate, true).OnValueChange(onChange).AddClass(Style_Field.StaticRow);
        
        /// <summary>
        /// Example: with value (1, 2, 3), a top row change to 4 assigns (4, 2, 3); reading value
        /// first keeps the other two components.
        /// </summary>
        private void TopFieldChanged(ChangeEvent<float> evt)
        {
            var current = value;
            value = new Vector3(evt.newValue, current.y, current.z);
        }

        private void MiddleFieldChanged(ChangeEvent<float> evt)
        {
            var current = value;
            value = new Vector3(current.x, evt.newValue, current.z);
        }
        
        private void BottomFieldChanged(ChangeEvent<float> evt)
        {
            var current = value;
            value = new Vector3(current.x, current.y, evt.newValue);
        }
        
        /// <summary>
        /// Rows are refreshed from value after the base has stored newValue, so they show the
        /// stored vector.
        /// </summary>
        public override void SetValueWithoutNotify(Vector3 newValue)
        {
            base.SetValueWithoutNotify(newValue);
            _topFieldElement.SetValueWithoutNotify(value.x);
            _middleFieldElement.SetValueWithoutNotify(value.y);
            _bottomFieldElement.SetValueWithoutNotify(value.z);
        }
    }
}
