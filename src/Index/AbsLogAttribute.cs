/*
 * Class-level marker attribute taking an optional category name, defaulting to an empty string.
 */
namespace Index
{
    using Microsoft.Extensions.Logging;
    using System;
    
    [AttributeUsage(AttributeTargets.Class)]
    internal class AbsLogAttribute : Attribute
    {
        public AbsLogAttribute(string categoryName = "")
        {
        }
    }
}
