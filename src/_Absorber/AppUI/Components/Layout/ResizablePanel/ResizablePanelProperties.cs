/*
 * Bit flags for height, width and position that combine with OR, so 3 means Height and Width.
 */
using System;

namespace _Absorber.AppUI.Components.Layout.ResizablePanel
{
    [Flags]
    public enum ResizablePanelProperties
    {
        Height = 1 << 0,
        Width = 1 << 1,
        Position = 1 << 2,
    }
}
