// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.MixedRealitySpatialAwarenessSystemProfile: the observers the spatial awareness system makes.
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    [CreateAssetMenu(menuName = "Mixed Reality/Toolkit/Profiles/Mixed Reality Spatial Awareness System Profile", fileName = "MixedRealitySpatialAwarenessSystemProfile", order = 100)]
    public class MixedRealitySpatialAwarenessSystemProfile : BaseMixedRealityProfile
    {
        [SerializeField]
        private MixedRealitySpatialObserverConfiguration[] observerConfigurations = new MixedRealitySpatialObserverConfiguration[0];

        public MixedRealitySpatialObserverConfiguration[] ObserverConfigurations
        {
            get => observerConfigurations;
            internal set => observerConfigurations = value;
        }
    }

    /// <summary>An observer the system makes: its class (constructed with the system, name, priority and profile) and those values.</summary>
    [System.Serializable]
    public struct MixedRealitySpatialObserverConfiguration
    {
        /// <summary>
        /// This stub's configuration has no supported-platform field, while MRTK's observer
        /// configuration carries one.
        /// </summary>
        public MixedRealitySpatialObserverConfiguration(SystemType componentType, string componentName, uint priority, BaseMixedRealityProfile observerProfile)
        {
            ComponentType = componentType;
            ComponentName = componentName;
            Priority = priority;
            ObserverProfile = observerProfile;
        }

        public SystemType ComponentType;
        public string ComponentName;
        public uint Priority;
        public BaseMixedRealityProfile ObserverProfile;
    }
}
