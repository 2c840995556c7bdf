/*
 * Implements IXRServiceInjector with MRTK and Unity XR Management. InitializeXR loads an XR loader
 * if none is active, EnableXR starts the subsystems and then MRTK input, and DisableXR undoes
 * these in reverse order.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.XRTools;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using UnityEngine.XR.Management;
using ZLogger;

namespace _Absorber.MRTK2App.Utility
{
    [AbsLog]
    public partial class MrtkXRInjector : IXRServiceInjector
    {
        public bool IsInitialized => MixedRealityToolkit.IsInitialized;

        public async UniTask InitializeXR()
        {
            if (XRGeneralSettings.Instance.Manager.activeLoader == null)
            {
                await XRGeneralSettings.Instance.Manager.InitializeLoader();

                // A failed load is only logged; the method still completes normally.
                if (XRGeneralSettings.Instance.Manager.activeLoader == null)
                    Logger.ZLogError($"Initializing XR Failed. Check log for details.");
            }
        }

        public void EnableXR()
        {
            XRGeneralSettings.Instance.Manager.StartSubsystems();
            global::Microsoft.MixedReality.Toolkit.CoreServices.InputSystem.Enable();
        }

        public void DisableXR()
        {
            // Reverse of EnableXR: input is disabled before the subsystems stop.
            global::Microsoft.MixedReality.Toolkit.CoreServices.InputSystem.Disable();
            XRGeneralSettings.Instance.Manager.StopSubsystems();
        }
    }
}
