using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.MRTK2App.Utility;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The start scene's XR rig and client-mode switch: the MixedRealityToolkit object with its profile (input system on),
    /// which the XR injector starts and stops, and ClientModeStateManager with the scene's injector (Odin-serialized),
    /// which switches between the UI client and the XR client.
    /// </summary>
    public static class AbsorberClientMode
    {
        public static void Populate(GameObject managers)
        {
            var profile = ScriptableObject.CreateInstance<MixedRealityToolkitConfigurationProfile>();
            profile.IsInputSystemEnabled = true;
            AbsorberScenes.Set(profile, "inputSystemProfile", ScriptableObject.CreateInstance<MixedRealityInputSystemProfile>());
            var toolkit = new GameObject("MixedRealityToolkit");
            toolkit.SetActive(false);
            AbsorberScenes.Set(toolkit.AddComponent<MixedRealityToolkit>(), "activeProfile", profile);
            toolkit.SetActive(true);

            var clientMode = managers.AddComponent<ClientModeStateManager>();
            AbsorberScenes.Set(clientMode, "injector", new MrtkXRInjector());
        }
    }
}
