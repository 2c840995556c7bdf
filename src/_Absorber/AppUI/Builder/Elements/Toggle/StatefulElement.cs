/*
 * A base element that keeps an on/off state and turns pointer input into state changes. Each click
 * flips IsOn and raises StateChanged with the new value. Subclasses show the state by overriding
 * SetStateInternal, which runs on every IsOn assignment, and SetHover, which runs on pointer enter
 * and leave. Dispose removes the three pointer callbacks that the constructor registers.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Toggle
{
    [UxmlElement]
    public partial class StatefulElement : VisualElement, IDisposable
    {
        bool _isOn;
        bool _isHovered;

        [UxmlAttribute]
        public bool IsOn { 
            get { return _isOn; } 
            // Runs on every assignment, even when the value is unchanged, so overrides should
            // tolerate repeated calls.
            set { 
                _isOn = value;
                SetStateInternal(value);
            }
        }
        [UxmlAttribute]
        public bool IsHovered {
            get { return _isHovered; }
            private set {
                _isHovered = value;
                SetHover(value);
            }
        }

        public event Action<bool> StateChanged; 

        public StatefulElement()
        {
            this.SetName("abs-stateful-element");
            
            RegisterCallback<PointerEnterEvent>(OnHoverEnter);
            RegisterCallback<PointerLeaveEvent>(OnHoverExit);
            RegisterCallback<ClickEvent>(OnClick);
        }

        protected virtual void OnHoverEnter(PointerEnterEvent evt) { 
            SetHover(true);
        }
        protected virtual void OnHoverExit(PointerLeaveEvent evt) {
            SetHover(false);
        }
        
        protected virtual void SetStateInternal(bool isOn)
        {
            
        }

        /// <summary>
        /// Passing notify as false updates the visuals without raising StateChanged, for example
        /// when a caller sets the state from outside.
        /// </summary>
        protected virtual void SetState(bool state, bool notify = true) {
            IsOn = state;
            if (notify)
                StateChanged?.Invoke(IsOn);
        }
        
        protected virtual void OnClick(ClickEvent evt) {
            SetState(!IsOn);
        }

        protected virtual void SetHover(bool isHovered) {
            
        }

        protected void NotifyState()
        {
            StateChanged?.Invoke(IsOn);
        }

        /// <summary>
        /// Drops every subscriber at once; Dispose does not do this.
        /// </summary>
        protected void ClearEvent() {
            StateChanged = null;
        }

        public virtual void Dispose() {
            UnregisterCallback<PointerEnterEvent>(OnHoverEnter);
            UnregisterCallback<PointerLeaveEvent>(OnHoverExit);
            UnregisterCallback<ClickEvent>(OnClick);
        }
    }
}
