using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.MRTK2App.RemoteConnection;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The start scene's Holographic Remoting connect panel (015): in a windowed player it connects to the headset the
    /// settings name, and reports the display device ready to the bootstrapper.
    /// </summary>
    internal static class AbsorberRemoting
    {
        public static void AddToStart(AbsorberBootstrapper bootstrapper)
        {
            var remoting = new GameObject("HolographicRemoteConnect").AddComponent<HolographicRemoteConnect>();
            remoting.onDeviceReady.AddListener(_ => bootstrapper.SetDeviceStatusReady());
        }
    }
}
