/*
 * Places a checkbox and an icon side by side in a row and exposes the checkbox's boolean as this
 * element's own value, so it fits wherever an INotifyValueChanged<bool> is expected. The
 * constructor builds both children once, and IconSprite, UseCheckbox and value only forward to
 * them. UseCheckbox hides the checkbox without removing it, so value can still be read and written
 * while it is hidden. The nested UxmlSerializedData lets UXML create the element and copy the
 * icon-sprite and use-checkbox attributes onto it.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    [UxmlElement]
    [UsedImplicitly]
    public class CheckBoxIconGroupElement : VisualElement, INotifyValueChanged<bool>
    {
        private const string IconElementName = "group-icon";
        private const string CheckboxElementName = "group-checkbox";
        private readonly CheckboxElement _checkbox;
        private readonly IconElement _icon;

        /// <summary>
        /// Starts true to match the checkbox being shown. The constructor never calls the
        /// UseCheckbox setter, so the checkbox keeps its default display until that setter runs.
        /// </summary>
        private bool _useCheckbox = true;

        public CheckBoxIconGroupElement()
        {
            _checkbox = new CheckboxElement()
                .AddClass
                (
                    Style_Icon.IconRoot,
                    Style_RowItem.Prefix
                )
                .SetName(CheckboxElementName);

            _icon = new IconElement()
                .AddClass
                (
                    Style_RowItem.Prefix
                )
                .SetName(IconElementName);

            // The checkbox is added before the icon, so it sits to the left in the centred row.
            this.AddChildren(_checkbox, _icon)
                .FlexDirectionRow()
                .AlignItems(Align.Center)
            ;
        }

        [UxmlAttribute]
        [UsedImplicitly]
        public Sprite IconSprite
        {
            get => _icon.IconSprite;
            set => _icon.IconSprite = value;
        }

        [UxmlAttribute]
        public bool UseCheckbox
        {
            get => _useCheckbox;
            set
            {
                _useCheckbox = value;
                // DisplayStyle.None takes the checkbox out of layout, so the icon moves into its
                // place. The checkbox keeps its value.
                _checkbox.Display(value ? DisplayStyle.Flex : DisplayStyle.None);
            }
        }

        public bool value
        {
            // No value is stored here. Reads and writes go straight to the inner checkbox, so the
            // two never disagree.
            get => _checkbox.value;
            set => _checkbox.value = value;
        }

        /// <summary>
        /// Returns this so the call can be chained after construction.
        /// </summary>
        public CheckBoxIconGroupElement SetImageClass(StyleEntry iconClass)
        {
            _icon.SetImageClass(iconClass);
            return this;
        }

        public void SetValueWithoutNotify(bool newValue)
        {
            _checkbox.SetValueWithoutNotify(newValue);
        }

        [Serializable]
        [UsedImplicitly]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            private UxmlAttributeFlags IconSprite_UxmlAttributeFlags;

            [SerializeField]
            [UxmlIgnore]
            [HideInInspector]
            private UxmlAttributeFlags UseCheckbox_UxmlAttributeFlags;

            [UsedImplicitly]
            [SerializeField]
            private Sprite IconSprite;
            [SerializeField] private bool UseCheckbox;

            /// <summary>
            /// Because of the UNITY_EDITOR condition, calls to this method are dropped outside
            /// editor builds. It maps each serialized field to its UXML attribute name.
            /// </summary>
            [RegisterUxmlCache]
            [System.Diagnostics.Conditional("UNITY_EDITOR")]
            public static new void Register()
            {
                UxmlDescriptionCache.RegisterType(typeof(CheckBoxIconGroupElement.UxmlSerializedData),
                    new UxmlAttributeNames("IconSprite", "icon-sprite"),
                    new UxmlAttributeNames("UseCheckbox", "use-checkbox"));
            }

            public override object CreateInstance()
            {
                return new CheckBoxIconGroupElement();
            }

            /// <summary>
            /// Base fields are applied first. After that, only attributes whose flags mark them as
            /// written are copied, so an unset use-checkbox leaves the default true instead of
            /// applying the serialized false.
            /// </summary>
            public override void Deserialize(object obj)
            {
                base.Deserialize(obj);
                var checkBoxIconGroupElement = (CheckBoxIconGroupElement)obj;
                
                if (ShouldWriteAttributeValue(IconSprite_UxmlAttributeFlags))
                {
                    checkBoxIconGroupElement.IconSprite = this.IconSprite;
                }

                if (ShouldWriteAttributeValue(UseCheckbox_UxmlAttributeFlags))
                {
                    checkBoxIconGroupElement.UseCheckbox = this.UseCheckbox;
                }
            }
        }
    }
}
