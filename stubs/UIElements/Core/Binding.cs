// Stand-in for Unity's UnityEngine.UIElements.Binding (UI Toolkit): a binding set on an element property with SetBinding; subclasses push values into the element.
using System;
using System.Reflection;

namespace UnityEngine.UIElements
{
    public abstract class Binding
    {
        public BindingUpdateTrigger updateTrigger { get; set; }

        protected internal virtual void OnActivated(VisualElement element, BindingId bindingId) { }

        protected internal virtual void OnDeactivated(VisualElement element, BindingId bindingId) { }

        public void MarkDirty() { }

        /// <summary>Writes a value into the element property named by the binding id (public instance property, by reflection).</summary>
        protected static bool SetElementProperty(VisualElement element, BindingId bindingId, object value)
        {
            string name = bindingId.ToString();
            if (element == null || string.IsNullOrEmpty(name))
                return false;
            for (Type t = element.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p == null || !p.CanWrite)
                    continue;
                object converted = value;
                if (value != null && !p.PropertyType.IsInstanceOfType(value))
                {
                    if (p.PropertyType == typeof(string))
                        converted = value.ToString();
                    else
                        converted = Convert.ChangeType(value, p.PropertyType);
                }
                p.SetValue(element, converted);
                return true;
            }
            return false;
        }
    }
}
