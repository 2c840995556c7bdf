// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.MixedRealityToolkit: the scene's toolkit instance; creates the core systems from its
// active profile and runs their life cycle. No device, no rendering.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using Microsoft.MixedReality.Toolkit.Teleport;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    [DisallowMultipleComponent]
    public class MixedRealityToolkit : MonoBehaviour
    {
        private static MixedRealityToolkit activeInstance;
        private static MixedRealityToolkitConfigurationProfile pendingProfile;

        [SerializeField]
        private MixedRealityToolkitConfigurationProfile activeProfile = null;

        private readonly List<IMixedRealityService> services = new List<IMixedRealityService>();
        private bool servicesInitialized;

        /// <summary>The active toolkit; before any toolkit's Awake the one in the scene is found and becomes active.</summary>
        public static MixedRealityToolkit Instance
        {
            get
            {
                if (activeInstance == null)
                {
                    MixedRealityToolkit found = FindObjectOfType<MixedRealityToolkit>();
                    if (found != null)
                    {
                        activeInstance = found;
                    }
                }

                return activeInstance;
            }
        }

        public static bool IsInitialized => activeInstance != null && activeInstance.servicesInitialized;

        public bool HasActiveProfile => activeProfile != null;

        public MixedRealityToolkitConfigurationProfile ActiveProfile
        {
            get => activeProfile;
            set
            {
                if (activeProfile == value && servicesInitialized)
                {
                    return;
                }

                DestroyAllServices();
                activeProfile = value;
                if (activeProfile != null && activeInstance == this)
                {
                    InitializeServices();
                }
            }
        }

        /// <summary>The profile the next toolkit instance starts with, when none is active yet.</summary>
        public static void SetProfileBeforeInitialization(MixedRealityToolkitConfigurationProfile profile)
        {
            if (activeInstance != null && activeInstance.activeProfile == null)
            {
                activeInstance.ActiveProfile = profile;
                return;
            }

            pendingProfile = profile;
        }

        public bool RegisterService<T>(T serviceInstance) where T : IMixedRealityService
        {
            if (serviceInstance == null || services.Contains(serviceInstance))
            {
                return false;
            }

            services.Add(serviceInstance);
            return true;
        }

        public bool UnregisterService<T>(T serviceInstance) where T : IMixedRealityService
        {
            return serviceInstance != null && services.Remove(serviceInstance);
        }

        /// <summary>
        /// showLogs is ignored here, so nothing is logged when no service matches; MRTK logs an
        /// error in that case.
        /// </summary>
        public T GetService<T>(string name = null, bool showLogs = true) where T : IMixedRealityService
        {
            foreach (IMixedRealityService service in services)
            {
                if (service is T typed && (name == null || service.Name == name))
                {
                    return typed;
                }
            }

            return default;
        }

        public bool IsServiceRegistered<T>(string name = null) where T : IMixedRealityService => GetService<T>(name) != null;

        public IReadOnlyList<IMixedRealityService> GetServices() => services;

        private void Awake()
        {
            if (activeInstance != null && activeInstance != this)
            {
                Debug.LogWarning("There is already a MixedRealityToolkit instance in the scene; this one stays inactive.");
                return;
            }

            activeInstance = this;
            if (activeProfile == null && pendingProfile != null)
            {
                activeProfile = pendingProfile;
                pendingProfile = null;
            }

            if (activeProfile != null)
            {
                InitializeServices();
            }
        }

        private void OnEnable()
        {
            if (activeInstance == this)
            {
                foreach (IMixedRealityService service in services)
                {
                    service.Enable();
                }
            }
        }

        private void Update()
        {
            if (activeInstance != this)
            {
                return;
            }

            foreach (IMixedRealityService service in services.ToArray())
            {
                service.Update();
            }
        }

        private void LateUpdate()
        {
            if (activeInstance != this)
            {
                return;
            }

            foreach (IMixedRealityService service in services.ToArray())
            {
                service.LateUpdate();
            }
        }

        private void OnDisable()
        {
            if (activeInstance == this)
            {
                foreach (IMixedRealityService service in services)
                {
                    service.Disable();
                }
            }
        }

        private void OnDestroy()
        {
            if (activeInstance == this)
            {
                DestroyAllServices();
                activeInstance = null;
            }
        }

        private void InitializeServices()
        {
            if (servicesInitialized)
            {
                return;
            }

            if (activeProfile.IsInputSystemEnabled)
            {
                MixedRealityInputSystemProfile inputProfile = activeProfile.InputSystemProfile;
                var inputSystem = new MixedRealityInputSystem(inputProfile);
                // These three providers are always added, whatever the input system profile lists;
                // MRTK instead creates the data providers that profile configures.
                inputSystem.AddDataProvider(new HandJointService(inputSystem));
                inputSystem.AddDataProvider(new InputRecordingService(inputSystem));
                inputSystem.AddDataProvider(new InputPlaybackService(inputSystem));
                RegisterService<IMixedRealityInputSystem>(inputSystem);
            }

            if (activeProfile.IsSpatialAwarenessSystemEnabled)
            {
                RegisterService<IMixedRealitySpatialAwarenessSystem>(new MixedRealitySpatialAwarenessSystem(activeProfile.SpatialAwarenessSystemProfile));
            }

            if (activeProfile.IsTeleportSystemEnabled)
            {
                RegisterService<IMixedRealityTeleportSystem>(new MixedRealityTeleportSystem());
            }

            // IsCameraSystemEnabled and IsBoundarySystemEnabled are never read, so no camera or
            // boundary system is made even when enabled; MRTK registers those systems too.
            foreach (IMixedRealityService service in services)
            {
                service.Initialize();
            }

            if (isActiveAndEnabled)
            {
                foreach (IMixedRealityService service in services)
                {
                    service.Enable();
                }
            }

            servicesInitialized = true;
            CoreServices.ResetCacheReferences();
        }

        private void DestroyAllServices()
        {
            for (int i = services.Count - 1; i >= 0; i--)
            {
                IMixedRealityService service = services[i];
                try
                {
                    service.Disable();
                    service.Destroy();
                    service.Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            services.Clear();
            servicesInitialized = false;
            CoreServices.ResetCacheReferences();
        }
    }
}
