// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.RenderedObject (model tracking SDK): when a tracked model is shown; nothing is rendered here.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core
{
    public class RenderedObject : MonoBehaviour
    {
        public enum RenderMode
        {
            Always,
            WhenInitializing,
            WhenTracking,
            WhenInitializingOrTracking,
            OptimizedForHologram
        }

        public RenderMode renderMode = RenderMode.Always;

        /// <summary>Seconds over which pose updates are smoothed.</summary>
        public float smoothTime;
    }
}
