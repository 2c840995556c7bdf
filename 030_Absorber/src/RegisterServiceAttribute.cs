using System;

    /// <summary>
    /// One per class, and subclasses don't inherit it. Name is null when omitted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class RegisterServiceAttribute : Attribute
    {
        public string Name { get; }
        public RegisterServiceAttribute(string name = null)
        {
            Name = name;
        }
    }
