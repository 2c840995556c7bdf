using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Tests.AbsorberApp
{
    // The scene's MixedRealityToolkit object with its configuration profile (input system on, with
    // a hand-tracking profile), as the XR app's scene holds it.
    internal static class XrToolkit
    {
        /// <summary>The toolkit, inactive until the caller starts it, and its hand-tracking profile.</summary>
        public static (GameObject toolkit, MixedRealityHandTrackingProfile hands) Inactive()
        {
            var hands = ScriptableObject.CreateInstance<MixedRealityHandTrackingProfile>();
            var input = ScriptableObject.CreateInstance<MixedRealityInputSystemProfile>();
            TestScene.Field(input, "handTrackingProfile", hands);
            var profile = ScriptableObject.CreateInstance<MixedRealityToolkitConfigurationProfile>();
            profile.IsInputSystemEnabled = true;
            TestScene.Field(profile, "inputSystemProfile", input);

            var go = TestScene.Inactive("MixedRealityToolkit");
            TestScene.Field(go.AddComponent<MixedRealityToolkit>(), "activeProfile", profile);
            return (go, hands);
        }
    }
}
