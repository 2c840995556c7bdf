using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService
{
    /// <summary>
    /// Configuration of an image tracker: its implementation, the image targets and the raycast system.
    /// </summary>
    public interface IImageTrackerConfiguration
    {
        SystemType ImageTracker { get; }
        List<GameObject> ImageTargets { get; }
        SystemType RayCast { get; }
    }
}
