// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Windows.Input.WindowsGestureSettings: gesture recognizer flags.
using System;

namespace Microsoft.MixedReality.Toolkit.Windows.Input
{
    [Flags]
    public enum WindowsGestureSettings
    {
        None = 0,
        Tap = 1 << 0,
        DoubleTap = 1 << 1,
        Hold = 1 << 2,
        ManipulationTranslate = 1 << 3,
        NavigationX = 1 << 4,
        NavigationY = 1 << 5,
        NavigationZ = 1 << 6,
        NavigationRailsX = 1 << 7,
        NavigationRailsY = 1 << 8,
        NavigationRailsZ = 1 << 9,
    }
}
