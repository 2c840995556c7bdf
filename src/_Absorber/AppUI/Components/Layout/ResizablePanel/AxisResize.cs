/*
 * Which end of an axis a resize moves: the start, the end, or neither.
 */
using _Absorber.AppUI.Builder.Manipulators;
using UnityEngine;

namespace _Absorber.AppUI.Components.Layout.ResizablePanel
{
    internal enum AxisResize
    {
        Start,
        End,
        None
    }
}
