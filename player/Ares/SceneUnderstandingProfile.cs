/*
 * Builds a spatial awareness system profile in memory and attaches it to a given MRTK
 * configuration profile. The system's only observer is the
 * CalriniaStreamSceneUnderstandingObserver. Its observer profile is created fresh, so it holds its
 * field defaults. That profile goes into the system's observer configurations, and the system
 * profile is then set on the MRTK profile with the system switched on.
 */
using Calrinia.Stream.Runtime.MRTK.SceneUnderstanding;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The MRTK profile's spatial awareness system with its one observer, 020's stream scene-understanding observer (its profile's
    /// default values), as the ARES MRTK configuration holds them.
    /// </summary>
    public static class SceneUnderstandingProfile
    {
        /// <summary>
        /// Name given to the single observer configuration built in Configure.
        /// </summary>
        public const string ObserverName = "Calrinia Stream Scene Understanding Observer";

        public static void Configure(MixedRealityToolkitConfigurationProfile mrtkProfile)
        {
            var observerProfile = ScriptableObject.CreateInstance<CalriniaStreamSceneUnderstandingObserverProfile>();
            observerProfile.name = "CalriniaStreamSceneUnderstandingObserverProfile";
            var system = ScriptableObject.CreateInstance<MixedRealitySpatialAwarenessSystemProfile>();
            system.name = "ARES Spatial Awareness System Profile";
            SerializedData.Set(system, "observerConfigurations", new[]
            {
                new MixedRealitySpatialObserverConfiguration(new SystemType(typeof(CalriniaStreamSceneUnderstandingObserver)), ObserverName, 10, observerProfile),
            });
            // Both the enable flag and the system profile go onto the MRTK profile. The observer
            // profile reaches MRTK only through the system profile built above.
            mrtkProfile.IsSpatialAwarenessSystemEnabled = true;
            SerializedData.Set(mrtkProfile, "spatialAwarenessSystemProfile", system);
        }
    }
}
