// Stand-in for Doozy UI Manager's Doozy.Runtime.UIManager.Components.UIToggle: a selectable whose click flips isOn and reports the new value.
using UnityEngine.Events;

namespace Doozy.Runtime.UIManager.Components
{
    public class UIToggle : UISelectable
    {
        public UnityEvent<bool> OnValueChangedCallback = new UnityEvent<bool>();

        protected override void OnIsOnChanged(bool value) => OnValueChangedCallback?.Invoke(value);

        public void SetIsOn(bool value, bool animateChange = true, bool triggerValueChanged = true)
        {
            if (triggerValueChanged) isOn = value;
            else SetIsOnWithoutNotify(value);
        }

        public override void Click()
        {
            if (!IsInteractable()) return;
            isOn = !isOn;
            base.Click();
        }
    }
}
