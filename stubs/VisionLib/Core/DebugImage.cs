// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.DebugImage (model tracking SDK): the component showing the tracker's debug image; there is no image without a tracker.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class DebugImage : MonoBehaviour
    {
        public bool IsShown { get; private set; }

        public void ShowDebugImage(bool show) => IsShown = show;
    }
}
