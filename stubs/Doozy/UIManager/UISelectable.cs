// Stand-in for Doozy UI Manager's Doozy.Runtime.UIManager.Components.UISelectable: a clickable uGUI-style control with click events and an on/off state; no drawing.
using UnityEngine;
using UnityEngine.Events;

namespace Doozy.Runtime.UIManager.Components
{
    public class UISelectable : MonoBehaviour
    {
        [SerializeField]
        bool _interactable = true;

        [SerializeField]
        bool _isOn;

        public UnityEvent onClickEvent = new UnityEvent();
        public UnityEvent onRightClickEvent = new UnityEvent();
        public UnityEvent onMiddleClickEvent = new UnityEvent();

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        /// <summary>The on/off state (for toggles); setting it to a new value reports the change.</summary>
        public virtual bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                OnIsOnChanged(value);
            }
        }

        protected virtual void OnIsOnChanged(bool value)
        {
        }

        protected void SetIsOnWithoutNotify(bool value) => _isOn = value;

        public bool IsInteractable() => _interactable && isActiveAndEnabled;

        /// <summary>What a left click does: the click event when interactable.</summary>
        public virtual void Click()
        {
            if (!IsInteractable()) return;
            onClickEvent?.Invoke();
        }

        public void RightClick()
        {
            if (IsInteractable()) onRightClickEvent?.Invoke();
        }

        public void MiddleClick()
        {
            if (IsInteractable()) onMiddleClickEvent?.Invoke();
        }
    }
}
