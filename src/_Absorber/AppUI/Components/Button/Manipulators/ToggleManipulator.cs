/*
 * Flips a pressed state when a press and release by the same pointer complete on the target, and
 * marks the state with the Pressed button style class. In unmanaged mode the manipulator flips its
 * own value and raises ToggleRequested with the new value. In managed mode it raises
 * ToggleRequested with the opposite of the current value and does not change value itself.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Button.Manipulators
{
    public class ToggleManipulator : SimplePointerManipulator, INotifyValueChanged<bool>
    {
        public event Action<bool> ToggleRequested;
        
        public bool value
        {
            get => _value;
            set
            {
                // Setting the same value does nothing and raises no event.
                if (_value == value)
                    return;

                SetValueWithoutNotify(value);
                ToggleRequested?.Invoke(_value);
            }
        }
        
        private bool _value;
        
        private readonly bool _managedValue;

        public ToggleManipulator(bool isManaged = false)
        {
            _managedValue = isManaged;
        }

        public void SetValueWithoutNotify(bool newValue)
        {
            // Uses target directly, so it needs the manipulator attached to an element.
            _value = newValue;

            if (_value)
                target.AddClass(Style_Button.Pressed);
            else
                target.RemoveClass(Style_Button.Pressed);
        }
        
        protected override VisualElement Hitbox => target;

        protected override void RegisterCallbacksOnHitbox(VisualElement hitbox)
        {
            hitbox.RegisterCallback<PointerDownEvent>(OnPointerDown);
            hitbox.RegisterCallback<PointerUpEvent>(OnPointerUp);
        }

        protected override void UnregisterCallbacksFromHitbox(VisualElement hitbox)
        {
            hitbox.UnregisterCallback<PointerDownEvent>(OnPointerDown);
            hitbox.UnregisterCallback<PointerUpEvent>(OnPointerUp);
            ToggleRequested = null;
            _value = false;
        }

        private void OnPointerDown(PointerDownEvent eventData)
        {
            TryStartInteraction(eventData);
        }

        private void OnPointerUp(PointerUpEvent eventData)
        {
            // Only a release that ends an interaction this manipulator started, with the same
            // pointer still captured, toggles; other releases are ignored.
            if (!TryEndInteraction(eventData))
                return;

            // There are scenarios where this value state doesn't match external state, such as when a toggle has an "Add" button.
            // In scenarios where the incoming value is visually represented by the managed toggle,
            // the ToggleRequested event allows external state to be managed accordingly.
            if (_managedValue)
                ToggleRequested?.Invoke(!value);
            else
                value = !value;
        }
    }
}
