// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.SpatialAwareness.MixedRealitySpatialAwarenessSystem: holds observers (made from its profile's
// observer configurations when it initializes) and their parent object.
using System.Collections.Generic;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.SpatialAwareness
{
    public class MixedRealitySpatialAwarenessSystem : BaseCoreSystem, IMixedRealitySpatialAwarenessSystem, IMixedRealityDataProviderAccess
    {
        private readonly List<IMixedRealityDataProvider> observers = new List<IMixedRealityDataProvider>();
        private GameObject parent;
        private uint nextSourceId = 1;

        public MixedRealitySpatialAwarenessSystem(BaseMixedRealityProfile profile) : base(profile)
        {
            Name = "Mixed Reality Spatial Awareness System";
        }

        public GameObject SpatialAwarenessObjectParent => parent != null ? parent : parent = new GameObject("Spatial Awareness System");

        public GameObject CreateSpatialAwarenessObservationParent(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(SpatialAwarenessObjectParent.transform, false);
            return go;
        }

        public uint GenerateNewSourceId() => nextSourceId++;

        public void AddObserver(IMixedRealityDataProvider observer)
        {
            if (observer != null && !observers.Contains(observer))
            {
                observers.Add(observer);
            }
        }

        public void ResumeObservers()
        {
            foreach (var observer in GetDataProviders<IMixedRealitySpatialAwarenessObserver>()) observer.Resume();
        }

        public void SuspendObservers()
        {
            foreach (var observer in GetDataProviders<IMixedRealitySpatialAwarenessObserver>()) observer.Suspend();
        }

        public void ClearObservations()
        {
            foreach (var observer in GetDataProviders<IMixedRealitySpatialAwarenessObserver>()) observer.ClearObservations();
        }

        public override void Initialize()
        {
            // This stub constructs an observer for every configuration, whatever the platform,
            // while MRTK's spatial awareness system registers only observers whose supported
            // platforms match the running one.
            if (ConfigurationProfile is MixedRealitySpatialAwarenessSystemProfile profile)
                foreach (var configuration in profile.ObserverConfigurations)
                    AddObserver((IMixedRealityDataProvider)System.Activator.CreateInstance(configuration.ComponentType.Type,
                        this, configuration.ComponentName, configuration.Priority, configuration.ObserverProfile));
            foreach (IMixedRealityDataProvider observer in observers) observer.Initialize();
            base.Initialize();
        }

        public override void Enable()
        {
            foreach (IMixedRealityDataProvider observer in observers) observer.Enable();
            base.Enable();
        }

        public override void Disable()
        {
            foreach (IMixedRealityDataProvider observer in observers) observer.Disable();
            base.Disable();
        }

        public override void Update()
        {
            foreach (IMixedRealityDataProvider observer in observers.ToArray()) observer.Update();
        }

        public IReadOnlyList<IMixedRealityDataProvider> GetDataProviders() => observers;

        public IReadOnlyList<T> GetDataProviders<T>() where T : IMixedRealityDataProvider
        {
            var result = new List<T>();
            foreach (IMixedRealityDataProvider observer in observers)
            {
                if (observer is T typed) result.Add(typed);
            }

            return result;
        }

        public IMixedRealityDataProvider GetDataProvider(string name) => observers.Find(o => o.Name == name);

        public T GetDataProvider<T>(string name = null) where T : IMixedRealityDataProvider
        {
            foreach (IMixedRealityDataProvider observer in observers)
            {
                if (observer is T typed && (name == null || observer.Name == name)) return typed;
            }

            return default;
        }

        public override void Destroy()
        {
            if (parent != null)
            {
                Object.Destroy(parent);
                parent = null;
            }

            base.Destroy();
        }
    }
}
