using System;
using System.Collections.Generic;
using CalriNia.Isar.ARFoundation;
using CalriNia.Services.SpatialAwarenessService.BarCodeService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// QR/bar-code tracking as the ARES build configures it: the bar-code service's tracker configuration for every device (the
    /// MRTK QR tracker on a device, the Isar QR tracker under a stream; Unity raycasts, a blank object per found code) and the AR
    /// session prefab's QR code tracker manager, which the Isar tracker listens to.
    /// </summary>
    public static class BarCodeTrackers
    {
        /// <summary>The tracker configuration containers of the service's list for the tracker class.</summary>
        public static List<BarCodeTrackerConfigurationContainer> Containers(Type tracker)
        {
            var configuration = ScriptableObject.CreateInstance<BarCodeTrackerConfiguration>();
            configuration.name = tracker.Name + " Configuration";
            SerializedData.Set(configuration, "_barCodeTrackerType", new SystemType(tracker));
            SerializedData.Set(configuration, "_rayCastType", new SystemType(typeof(CalriNia.VeldeLin.Definitions.Raycast.UnityRaycast)));
            configuration._barCodeObjectPrefab = Engine.CreatePrefab("BarCodeObject");
            var container = new BarCodeTrackerConfigurationContainer();
            SerializedData.Set(container, "_containerName", tracker.Name);
            SerializedData.Set(container, "_deviceParameters", new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters());
            SerializedData.Set(container, "_barCodeTrackerConfiguration", configuration);
            return new List<BarCodeTrackerConfigurationContainer> { container };
        }

        /// <summary>Gives the AR session prefab (Windows_IsarComponents_Installer's) its QR code tracker manager.</summary>
        public static void ArSession(IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
                if (installer is Windows_IsarComponents_Installer isar && isar.AresArSession != null)
                    SerializedData.Set(isar.AresArSession, "_qrCodeTrackerManager", isar.AresArSession.gameObject.AddComponent<ARESQrCodeTrackerManager>());
        }
    }
}
