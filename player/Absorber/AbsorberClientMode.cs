using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.MRTK2App.Utility;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The start scene's XR rig and client-mode switch: the MixedRealityToolkit object with its profile (input system on),
    /// which the XR injector starts and stops, the main camera, and ClientModeStateManager with the scene's injector (Odin-serialized),
    /// which switches between the UI client and the XR client.
    /// </summary>
    public static class AbsorberClientMode
    {
        public static void Populate(GameObject managers)
        {
            var profile = ScriptableObject.CreateInstance<MixedRealityToolkitConfigurationProfile>();
            profile.IsInputSystemEnabled = true;
            var input = ScriptableObject.CreateInstance<MixedRealityInputSystemProfile>();
            AbsorberScenes.Set(input, "handTrackingProfile", ScriptableObject.CreateInstance<MixedRealityHandTrackingProfile>());
            AbsorberScenes.Set(profile, "inputSystemProfile", input);
            var toolkit = new GameObject("MixedRealityToolkit");
            toolkit.SetActive(false);
            AbsorberScenes.Set(toolkit.AddComponent<MixedRealityToolkit>(), "activeProfile", profile);
            toolkit.SetActive(true);

            // The view's camera (the XR rig's head; the UI client steers it over the map).
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

            var clientMode = managers.AddComponent<ClientModeStateManager>();
            AbsorberScenes.Set(clientMode, "injector", new MrtkXRInjector());
        }
    }
}
