using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using CalriNia.Services.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// Marker (QR) image tracking as the ARES build configures it: the image tracking service's tracker configuration for every
    /// device (035's MixedRealityImageTracker on a device, its ISARImageTracker under a stream, which follows the AR session's QR
    /// code tracker manager; Unity raycasts) with its one image target, a QR code registry placing a coordinate system on each
    /// code the device's watcher finds.
    /// </summary>
    public static class ImageTrackers
    {
        /// <summary>The tracker configuration containers of the service's list for the tracker class.</summary>
        public static List<ImageTrackerConfigurationContainer> Containers(Type tracker)
        {
            var configuration = ScriptableObject.CreateInstance<ImageTrackerConfiguration>();
            configuration.name = tracker.Name + " Configuration";
            SerializedData.Set(configuration, "_imageTrackerType", new SystemType(tracker));
            SerializedData.Set(configuration, "_rayCastType", new SystemType(typeof(CalriNia.VeldeLin.Definitions.Raycast.UnityRaycast)));
            var target = Engine.CreatePrefab("QRCodeImageTarget");
            var coordinateSystem = Engine.CreatePrefab("QRCodeCoordinateSystem");
            coordinateSystem.AddComponent<QRCodeCoordinateSystem>();
            SerializedData.Set(target.AddComponent<MixedRealityTrackedQRCodeRegistry>(), "_qrCodeCoordinateSystemPrefab", coordinateSystem);
            SerializedData.Set(configuration, "_imageTargets", new List<GameObject> { target });
            var container = new ImageTrackerConfigurationContainer();
            SerializedData.Set(container, "_containerName", tracker.Name);
            SerializedData.Set(container, "_deviceParameters", new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters());
            SerializedData.Set(container, "_imageTrackerConfiguration", configuration);
            return new List<ImageTrackerConfigurationContainer> { container };
        }
    }
}
