/*
 * Exception for a required visual element that is absent. The Type overload uses only the type's
 * Name as its message.
 */
using System;

namespace _Absorber.AppUI.Utility
{
    public class MissingVisualElement : Exception
    {
        public MissingVisualElement(string message) : base(message) { }

        public MissingVisualElement(Type missingType) : base(missingType.Name) { }

        public MissingVisualElement(string message, Exception inner) : base(message, inner) { }
    }
}
