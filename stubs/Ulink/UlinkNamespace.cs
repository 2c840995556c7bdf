// Stand-in for Ulink's root namespace (UI Toolkit controller binding library): the attribute that marks elements whose controller is picked in UXML.
using System;

namespace Ulink
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class UlinkControllerAttribute : Attribute
    {
    }
}
