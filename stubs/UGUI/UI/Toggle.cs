// Stand-in for Unity's UnityEngine.UI.Toggle (uGUI): a selectable on/off switch; raises onValueChanged when isOn changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition
        {
            None,
            Fade
        }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleTransition toggleTransition = ToggleTransition.Fade;

        public Graphic graphic;

        public ToggleEvent onValueChanged = new ToggleEvent();

        protected Toggle() { }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            PlayEffect();
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect()
        {
            if (graphic == null)
                return;
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, toggleTransition == ToggleTransition.None ? 0f : 0.1f, true);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // On enable this stub runs the same timed fade as a click (0.1 seconds unless the
            // transition is None), while Unity's Toggle sets the graphic's alpha at once; it also
            // has no toggle group handling.
            PlayEffect();
        }
    }
}
