using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService
{
    /// <summary>
    /// Configuration of a bar-code tracker: its implementation, the raycast system and the object spawned per code.
    /// </summary>
    public interface IBarCodeTrackerConfiguration
    {
        SystemType QRTracker { get; }
        SystemType RayCast { get; }
        GameObject BarCodeObjectPrefab { get; }
    }
}
