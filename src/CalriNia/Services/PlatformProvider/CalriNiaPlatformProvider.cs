/*
 * Works out which device the app runs on and exposes it as an XR platform object plus a unique
 * system identifier. Startup detection reads Unity's SystemInfo and Application values unless the
 * IsIsar flag is set, in which case callers supply a setup through TryInitializeExternal. Both
 * paths go through DeterminePlatformInformation, which builds the platform, raises
 * XrPlatformChanged, marks the service initialized and logs system details. MixedRealityPlatform
 * stays null until that method has run.
 */
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.XR;

using Application = UnityEngine.Application;
using XRDevice = CalriNia.VeldeLin.Core.Platform.XRDevice;

namespace CalriNia.Services.PlatformProvider
{
    /// <summary>
    /// <see cref="ICalriNiaPlatformProvider"/> gathers and provides all platform relevant information, such as device model and operating system information.
    /// </summary>
    internal class CalriNiaPlatformProvider : BaseVeldeLinService, ICalriNiaPlatformProvider
    {
        /// <summary>
        /// Written only by DeterminePlatformInformation, or DetermineXRPlatform on its behalf;
        /// PrintXRDeviceAndSystemInfo reads its ActiveXRDevice, so it must be set before logging.
        /// </summary>
        private CalriNiaXRPlatform _xrPlatform;
        public ICalriNiaXRPlatform MixedRealityPlatform => _xrPlatform;

        public CalriNiaPlatformProvider(CalriNiaPlatformProviderConfiguration configurationProfile, Type appServiceInterfaceType)
            : base(configurationProfile, appServiceInterfaceType)
        {
        }

        /// <summary>
        /// Keeps the last setup passed to TryInitializeExternal, even when applying it fails and
        /// device properties are used instead.
        /// </summary>
        private CalriNia.VeldeLin.Definitions.PlatformProvider.CalriNiaPlatformInitializationSetup CustomPlatformInitializationSetup { get; set; }

        /// <summary>
        /// Raised after each determination with the newly built platform, before the service
        /// reports its initialization as complete.
        /// </summary>
        public event EventHandler<ICalriNiaXRPlatform> XrPlatformChanged;

        /// <summary>
        /// Set from the device identifier near the start of every determination pass.
        /// </summary>
        public ICalriNiaUniqueSystemID UniqueSystemID { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            // With IsIsar set, no platform is built here; TryInitializeExternal has to supply the
            // setup.
            if (CalriNia.VeldeLin.Core.Application.CalnoDex.IsIsar) { return; }

            DeterminePlatformInformation(null);
        }

        /// <summary>
        /// Try to initialize platform infos from external.
        /// </summary>
        public bool TryInitializeExternal(CalriNia.VeldeLin.Definitions.PlatformProvider.CalriNiaPlatformInitializationSetup setup)
        {
            CustomPlatformInitializationSetup = setup;

            bool success = false;
            try
            {
                // The work runs after a yield, so an exception in it does not reach the catch
                // below; Forget reports it to the UniTask scheduler.
                DeterminePlatformInformation(setup).Forget();
                // True only means the work was scheduled, not that the setup was applied.
                success = true;
            }
            catch (Exception e)
            {
                string errorMessage = "\nCould not overwrite platform information. Please set all required parameters in the profile\nLoading system device properties instead";
                UnityEngine.Debug.LogError(e.Message + errorMessage);
                // Falls back to the same device-property path that Initialize uses.
                DeterminePlatformInformation(null);
            }
            
            return success;
        }

        private async UniTask DeterminePlatformInformation(CalriNia.VeldeLin.Definitions.PlatformProvider.CalriNiaPlatformInitializationSetup setup)
        {
            await UniTask.Yield();
            // The yield defers the work past the caller, and the switch keeps the Unity queries,
            // the event and the completion call on the main thread.
            await UniTask.SwitchToMainThread();

            UniqueSystemID = GetUniqueSystemID();

            // Without a setup the device comes from SystemInfo; otherwise the XRDevice is built
            // from the setup's own values.
            if (!setup)
            {
                DetermineXRPlatform();
            }
            else
            {
                _xrPlatform = new CalriNiaXRPlatform(new XRDevice(setup));
            }

            if (setup != null)
            {
                _xrPlatform.StreamConnectionInfo = setup.StreamConnectionInfo;
            }

            XrPlatformChanged?.Invoke(this, _xrPlatform);

            // Runs after subscribers have seen the new platform.
            OnInitializationCompletedSuccessfully();

            PrintXRDeviceAndSystemInfo();
        }

        private void DetermineXRPlatform()
        {
            XRDevice xRDevice = GetXRDevice();

            _xrPlatform = new CalriNiaXRPlatform(xRDevice);
        }

        private XRDevice GetXRDevice()
        {
            string xrDeviceName = GetXRDeviceName();
            CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel xrDeviceModel = GetDeviceModel();

            return new XRDevice(xrDeviceName, xrDeviceModel);
        }

        private string GetXRDeviceName()
        {
            return SystemInfo.deviceName;
        }

        private CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel GetDeviceModel()
        {
            RuntimePlatform platform = Application.platform;
            // Android and the three UWP player targets get their own lookups; every other
            // platform, including the editor, falls through to the standalone check.
            CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel xrDeviceModel =
                platform == RuntimePlatform.Android ? GetAndroidDeviceModel()
                : (platform == RuntimePlatform.WSAPlayerX86 || platform == RuntimePlatform.WSAPlayerX64 || platform == RuntimePlatform.WSAPlayerARM) ? GetUWPDeviceModel()
                : GetStandaloneDeviceModel();

            if (xrDeviceModel == CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.Unknown)
            {
                Debug.LogError("No XR Device Model found");
            }

            return xrDeviceModel;
        }

        private CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel GetUWPDeviceModel()
        {
            switch (SystemInfo.deviceModel)
            {
                // Exact string matches only; any other UWP model, such as a desktop headset, maps
                // to WMRHeadset.
                case "HoloLens 2 (Microsoft Corporation)":
                    return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.HoloLens_2;
                case "HoloLens (Microsoft Corporation)":
                    return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.HoloLens1;
                default:
                    return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.WMRHeadset;
            }
        }

        private CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel GetStandaloneDeviceModel()
        {
            // Checked first so the editor reports UnityEditor whatever model string the host
            // machine has.
            if (Application.isEditor)
            {
                return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.UnityEditor;
            }

            // Case-sensitive substring test: a model string like "Oculus Quest 2" yields
            // OculusQuest, and anything else outside the editor yields WindowsPC.
            if(SystemInfo.deviceModel.Contains("Quest"))
            {
                return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.OculusQuest;
            }

            return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.WindowsPC;
        }

        private CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel GetAndroidDeviceModel()
        {
            // Any Android model string containing "Oculus" counts as a Quest; all other Android
            // devices become AndroidHandheld.
            if(SystemInfo.deviceModel.Contains("Oculus"))
            {
                return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.OculusQuest;
            }

            return CalriNia.VeldeLin.Definitions.PlatformProvider.DeviceModel.AndroidHandheld;
        }

        private ICalriNiaUniqueSystemID GetUniqueSystemID()
        {
            // Only Unity's device identifier is supplied; the other two values are passed as null.
            return new UniqueSystemID(SystemInfo.deviceUniqueIdentifier, null, null);
        }

        private void PrintXRDeviceAndSystemInfo()
        {
            // Builds one multi-line report and writes it as a single log entry.
            RunOnMainThread(() =>
            {
                // SystemInfo
                StringBuilder stringBuilder = new StringBuilder();

                stringBuilder.AppendLine("OS: " + SystemInfo.operatingSystem);
                stringBuilder.AppendLine("OS Family: " + SystemInfo.operatingSystemFamily.ToString());
                stringBuilder.AppendLine("Device Type: " + SystemInfo.deviceType.ToString());
                stringBuilder.AppendLine("Device Model: " + SystemInfo.deviceModel);
                stringBuilder.AppendLine("Device Name: " + SystemInfo.deviceName);
                stringBuilder.AppendLine("Battery Level: " + SystemInfo.batteryLevel);
                stringBuilder.AppendLine("Active OS: " + Application.platform);

                stringBuilder.AppendLine("XRDevice Name: " + XRSettings.loadedDeviceName);
                // Shows the model chosen by this provider, next to the XR device name that Unity
                // has loaded.
                stringBuilder.AppendLine("XRDevice Model: " + _xrPlatform.ActiveXRDevice.XRDeviceModel.ToString());

                Debug.Log(stringBuilder);

            });
        }
    }
}
