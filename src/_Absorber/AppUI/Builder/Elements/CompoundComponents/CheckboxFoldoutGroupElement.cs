/*
 * Combines a Foldout, a CheckboxElement and an IconElement in a centred row, and exposes the two
 * booleans as one FoldoutCheckboxState value. When either child changes, its callback rebuilds the
 * state from both children's current values and assigns it through the value setter. That setter
 * stores the state and pushes it back into the children silently. It then sends a group-level
 * ChangeEvent when the element is attached to a panel, and raises a binding property change. The
 * icon sprite, the icon class and the foldout visibility are plain forwarding setters that never
 * touch the value.
 */
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    [UxmlElement]
    [UsedImplicitly]
    public partial class CheckboxFoldoutGroupElement : VisualElement, INotifyValueChanged<CheckboxFoldoutGroupElement.FoldoutCheckboxState>
    {
        private const string FoldoutElementName = "group-foldout";
        private const string CheckboxElementName = "group-checkbox";
        private const string IconElementName = "group-icon";
        
        private readonly Foldout _foldout;
        private readonly CheckboxElement _checkbox;
        private readonly IconElement _icon;
        
        private bool _showFoldout = true;

        private FoldoutCheckboxState _currentValue;

        public CheckboxFoldoutGroupElement()
        {
            _foldout = new Foldout().SetName(FoldoutElementName);
            _checkbox = new CheckboxElement().SetName(CheckboxElementName);
            _icon = new IconElement().SetName(IconElementName);
            
            _foldout.RegisterValueChangedCallback(OnValueChanged);
            _checkbox.RegisterValueChangedCallback(OnValueChanged);
            
            // Seeds the cached state from the children's initial values, so value is consistent
            // before any change arrives.
            _currentValue = new FoldoutCheckboxState(_foldout.value, _checkbox.value);
            
            this.AddChildren(_foldout, _checkbox, _icon)
                .FlexDirectionRow()
                .AlignItems(Align.Center);
        }

        public CheckboxFoldoutGroupElement SetImageClass(StyleEntry iconClass)
        {
            _icon.SetImageClass(iconClass);
            return this;
        }
        
        public FoldoutCheckboxState value
        {
            get => _currentValue;
            set
            {
                // Captured before SetValueWithoutNotify overwrites it, so the event carries both
                // the previous and the new state.
                var oldValue = _currentValue;
                SetValueWithoutNotify(value);

                // A detached element dispatches no ChangeEvent, but the binding notification below
                // still fires.
                if (panel != null)
                {
                    using var evt = ChangeEvent<FoldoutCheckboxState>.GetPooled(oldValue, _currentValue);
                    evt.target = this;
                    SendEvent(evt);
                }

                NotifyPropertyChanged(ValueProperty);
            }
        }

        public void SetValueWithoutNotify(FoldoutCheckboxState newValue)
        {
            _currentValue = newValue;
            // The children are updated silently so they do not fire OnValueChanged and re-enter
            // the value setter.
            _foldout.SetValueWithoutNotify(newValue.FoldoutOpen);
            _checkbox.SetValueWithoutNotify(newValue.Checked);
        }

        [UxmlAttribute]
        public bool ShowFoldout
        {
            get => _showFoldout;
            set
            {
                _showFoldout = value;
                // Only hides the foldout; its open flag stays part of the value.
                _foldout.Display(value ? DisplayStyle.Flex : DisplayStyle.None);
            }
        }

        [UxmlAttribute, UsedImplicitly]
        public Sprite IconSprite
        {
            get => _icon.IconSprite;
            set => _icon.IconSprite = value;
        }
        
        /// <summary>
        /// Shared by both children. For example, ticking the box while the foldout is open yields
        /// (true, true) and one ChangeEvent for the whole group.
        /// </summary>
        private void OnValueChanged(ChangeEvent<bool> evt)
        {
            value = new FoldoutCheckboxState(_foldout.value, _checkbox.value);
        }

        /// <summary>
        /// Binding id named after the value property and passed to NotifyPropertyChanged.
        /// </summary>
        private static readonly BindingId ValueProperty = new(nameof(value));

        public readonly record struct FoldoutCheckboxState(bool FoldoutOpen, bool Checked);
    }
}
