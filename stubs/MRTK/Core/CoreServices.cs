// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.CoreServices: static access to the running toolkit's core systems.
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.Teleport;

namespace Microsoft.MixedReality.Toolkit
{
    public static class CoreServices
    {
        public static IMixedRealityInputSystem InputSystem => Get<IMixedRealityInputSystem>();

        public static IMixedRealityFocusProvider FocusProvider => InputSystem?.FocusProvider;

        public static IMixedRealitySpatialAwarenessSystem SpatialAwarenessSystem => Get<IMixedRealitySpatialAwarenessSystem>();

        public static IMixedRealityTeleportSystem TeleportSystem => Get<IMixedRealityTeleportSystem>();

        public static T GetInputSystemDataProvider<T>() where T : IMixedRealityDataProvider => GetDataProvider<T>(InputSystem);

        public static T GetSpatialAwarenessSystemDataProvider<T>() where T : IMixedRealityDataProvider => GetDataProvider<T>(SpatialAwarenessSystem);

        public static T GetDataProvider<T>(IMixedRealityService service) where T : IMixedRealityDataProvider
        {
            return service is IMixedRealityDataProviderAccess access ? access.GetDataProvider<T>() : default;
        }

        /// <summary>Services are looked up on the live toolkit each time, so there is nothing cached to drop.</summary>
        public static void ResetCacheReferences()
        {
        }

        /// <summary>
        /// Looks the service up on MixedRealityToolkit.Instance on every call and gives default
        /// when there is no instance; MRTK's CoreServices keeps the services it finds in a cache
        /// instead.
        /// </summary>
        private static T Get<T>() where T : IMixedRealityService
        {
            MixedRealityToolkit toolkit = MixedRealityToolkit.Instance;
            return toolkit != null ? toolkit.GetService<T>() : default;
        }
    }
}
