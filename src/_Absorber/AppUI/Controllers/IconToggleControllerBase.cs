/*
 * Base for UI controllers that react to an IconToggle's on/off changes. OnSerialize finds the
 * IconToggle under the given element, and Bind and Unbind attach and detach one value-change
 * handler. Subclasses only hear about changes where the new value differs from the previous one.
 */
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Utility;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers
{
    public abstract class IconToggleControllerBase : IUlinkController
    {
        public bool RuntimeOnly { get; }
        protected IconToggle Element;

        public virtual void OnSerialize(VisualElement element)
        {
            // Q returns null when no IconToggle exists under the element, so throwing here keeps
            // Bind from working with a null Element.
            Element = element.Q<IconToggle>() ?? throw new MissingVisualElement("Failed to find IconToggle");
        }

        public virtual void Bind()
        {
            Element.RegisterValueChangedCallback(OnStateChanged);
        }

        public virtual void Unbind()
        {
            Element.UnregisterValueChangedCallback(OnStateChanged);
        }

        private void OnStateChanged(ChangeEvent<bool> changeEvent)
        {
            if (changeEvent.previousValue != changeEvent.newValue)
            {
                OnStateChanged(changeEvent.newValue);
            }
        }

        protected abstract void OnStateChanged(bool isOn);
    }
}
