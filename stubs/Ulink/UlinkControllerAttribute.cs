// Stand-in for Ulink's Ulink.Runtime.UlinkController attribute (UI Toolkit controller binding library): marks elements and their UXML data whose controller is picked in UXML.
using System;

namespace Ulink.Runtime
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class UlinkControllerAttribute : Attribute
    {
    }
}
