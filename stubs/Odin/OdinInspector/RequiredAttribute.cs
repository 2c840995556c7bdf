// Stand-in for Odin Inspector's Sirenix.OdinInspector.RequiredAttribute: inspector check that a reference is set; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class RequiredAttribute : Attribute
    {
        public RequiredAttribute()
        {
        }

        public RequiredAttribute(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; set; }
    }
}
