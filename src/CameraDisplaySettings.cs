/*
 * Sets the main camera's clear mode and background alpha to suit the remote device type whenever
 * the XR platform changes. Setup runs in two stages: once all services are registered it waits for
 * the settings provider to finish initializing, then it fetches the platform provider and
 * subscribes to XrPlatformChanged. The last handled device type is cached so that repeated change
 * events for the same device leave the camera alone.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;
using UnityEngine.Rendering;

public class CameraDisplaySettings : BaseCalriNiaGUIMediator
{
    private ICalriNiaPlatformProvider _platformProvider;
    
    private CalriNia.Isar.Native.IsarDeviceType _lastUsedDeviceType;

    #region Initialization

    protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
    {
        base.OnAllServicesRegistered(eventArgs);
        
        // First register for settings provider initialization
        RegisterToServiceInitializationCompleted<ICalnoDexSettingsProvider>(OnRequiredServicesInitialized);
    }

    /// <summary>
    /// This callback can fire before the settings provider reports itself initialized; in that case
    /// it returns and setup waits for a later call.
    /// </summary>
    private void OnRequiredServicesInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
    {
        // Return early, if the settings provider is not initialized, yet.
        if (!SettingsProvider.IsInitialized) return;
        
        InitializeSelf();
    }
    
    private void InitializeSelf()
    {
        _platformProvider =
            CalnoDex.GetService<ICalriNiaPlatformProvider>(
                default,
                true);
        
        _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
        
    }

    #endregion
    
    /// <summary>
    /// Nothing changes if there is no main camera or the device type matches the cached one.
    /// </summary>
    private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
    {
        var connectionInfo = xrPlatform.StreamConnectionInfo;

        var camera = Camera.main;
        if (camera == null || 
            _lastUsedDeviceType == xrPlatform.RemoteDeviceType)
        {
            return;
        }

        // The cache is updated before the switch, so a device type that matches no case is still
        // remembered and later events for it are ignored.
        _lastUsedDeviceType = connectionInfo.ConnectionInfo.remoteDeviceType;
        Color backgroudnColor = camera.backgroundColor;
        // iOS, Android and SpectatorServer get a solid colour with full alpha. HoloLens2 clears to
        // the skybox. Quest gets a solid colour with alpha 0, keeping the current RGB. Any other
        // type leaves the camera unchanged.
        switch (_lastUsedDeviceType)
        {
            case CalriNia.Isar.Native.IsarDeviceType.iOS:
            case CalriNia.Isar.Native.IsarDeviceType.Android:
            case CalriNia.Isar.Native.IsarDeviceType.SpectatorServer:
                camera.clearFlags = CameraClearFlags.Color;
                backgroudnColor = camera.backgroundColor;
                backgroudnColor.a = 1;
                camera.backgroundColor = backgroudnColor;
                break;
            case CalriNia.Isar.Native.IsarDeviceType.HoloLens2:
                camera.clearFlags = CameraClearFlags.Skybox;
                break;
            case CalriNia.Isar.Native.IsarDeviceType.Quest:
                camera.clearFlags = CameraClearFlags.Color;
               backgroudnColor.a = 0;
               camera.backgroundColor = backgroudnColor;
                break;
        }
       
    }
}
