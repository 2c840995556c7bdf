/*
 * Tracks which XR device model is active by listening to the platform provider service and
 * republishing each change through the static XRDeviceChanged event. Initialize subscribes once
 * and reports the starting device as a change from Unknown. Dispose unsubscribes and reports a
 * change to Unknown. When a model carries several flags, only the flags not present in the
 * previous model are kept.
 */
using System;
using System.Linq;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.LogUtils;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CalriNia.Assembly.Core
{
  [Serializable]
  public class PlatformProviderListener : IDisposable
  {
    // Events
    public static event Action<DeviceModel, DeviceModel> XRDeviceChanged;

    // Public Properties
    public bool IsInitialized => ActiveDevice != DeviceModel.Unknown;

    [ShowInInspector]
    [field: SerializeField]
    public bool HasEventsSubscribed { get; private set; }

    // Backing fields
    [ShowInInspector]
    [field: SerializeField]
    public DeviceModel ActiveDevice { get; private set; }

    private DeviceModel _previousDevice;

    private ICalriNiaPlatformProvider _platformProvider;


    public void Initialize()
    {
      // Guard against subscribing twice.
      if (HasEventsSubscribed)
        return;

      _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
      _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;

      var deviceModel = _platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
      OnXRDeviceChanged(DeviceModel.Unknown, deviceModel);

      HasEventsSubscribed = true;
    }

    private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
    {
      var previousValue = ActiveDevice;
      var newValue = xrPlatform.ActiveXRDevice.XRDeviceModel;

      // Provider events that keep the same model are dropped.
      if (newValue != previousValue)
        OnXRDeviceChanged(previousValue, newValue);
    }

    private void OnXRDeviceChanged(DeviceModel previousDeviceModel, DeviceModel newDeviceModel)
    {
      // Stored before the checks, so it is updated even when the change is discarded below.
      _previousDevice = previousDeviceModel;

      if (newDeviceModel.HasSingleFlag())
      {
        ActiveDevice = newDeviceModel;
      }
      else
      {
        var previousFlagList = _previousDevice.GetFlaggedValues();
        var newFlagList = newDeviceModel.GetFlaggedValues();

        // Example: previous A and new A|B leave B, so B becomes active; a new value equal to the
        // previous one leaves nothing, and the method returns without logging or raising the
        // event.
        newFlagList.RemoveAll(item => previousFlagList.Contains(item));

        if (newFlagList.Count == 0)
          return;

        // Remaining flags are ORed together, so two new flags survive as a combined value and
        // trigger the warning.
        var newActiveDevice = newFlagList.Aggregate(DeviceModel.Unknown,
          (current, value) => current | (DeviceModel)value);

        ActiveDevice = newActiveDevice;

        if (!newActiveDevice.HasSingleFlag())
        {
          Debug.LogWarning("Multiple Flags are set in the current DeviceModel which is not supported in Assembly:\n"
                           + $"{newFlagList.ConvertToReadableString()}");
        }
      }

      Debug.Log($"Assembly Device switched from <b>'{_previousDevice}'</b> to <b>'{ActiveDevice}'</b>..");
      XRDeviceChanged?.Invoke(_previousDevice, ActiveDevice);
    }

    public void Dispose()
    {
      _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;

      // Announces the device going back to Unknown before the subscription flag is cleared.
      OnXRDeviceChanged(ActiveDevice, DeviceModel.Unknown);

      HasEventsSubscribed = false;
    }
  }
}
