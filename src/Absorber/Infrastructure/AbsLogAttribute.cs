/*
 * Declares a marker attribute that may be applied only to classes, optionally given a category
 * name.
 */
using System;
using ZLogger;
namespace Absorber.Infrastructure
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class AbsLogAttribute : Attribute
    {
        public AbsLogAttribute(string categoryName = "")
        {
            
        }
    }
}
