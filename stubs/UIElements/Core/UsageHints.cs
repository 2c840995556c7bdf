// Stand-in for Unity's UnityEngine.UIElements.UsageHints (UI Toolkit): hints about how an element changes.
using System;

namespace UnityEngine.UIElements
{
    [Flags]
    public enum UsageHints
    {
        None = 0,
        DynamicTransform = 1,
        GroupTransform = 2,
        MaskContainer = 4,
        DynamicColor = 8,
        DynamicPostProcessing = 16,
        LargePixelCoverage = 32
    }
}
