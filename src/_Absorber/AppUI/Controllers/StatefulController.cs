/*
 * Drives the first StatefulElement of type T found under a given element, forwarding its
 * StateChanged event to the abstract OnStateChanged handler. OnSerialize must run before Bind for
 * the subscription to take place; OnSerialize throws MissingVisualElement when no such element
 * exists.
 */
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Utility;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers
{
    public abstract class StatefulController<T> : IUlinkController where T : StatefulElement
    {
        protected T Element;
        public bool RuntimeOnly { get; }

        public virtual void OnSerialize(VisualElement element)
        {
            Element = element.Q<T>();
            if (Element == null)
            {
                throw new MissingVisualElement("Failed to find StatefulElement");
            }
        }

        public virtual void Bind()
        {
            // The null check lets Bind and Unbind run without effect if OnSerialize has not yet
            // found an element.
            if (Element != null)
                Element.StateChanged += OnStateChanged;
        }

        public virtual void Unbind()
        {
            if (Element != null)
                Element.StateChanged -= OnStateChanged;
        }

        protected abstract void OnStateChanged(bool isOn);
    }
}
