/*
 * Switches the application between XR client and UI client modes by toggling XR through the
 * injected service, telling SceneTransitionManager, changing the main camera's clear flags, and
 * tracking the result in CurrentApplication, whose setter raises ClientModeChanged on each real
 * change. A switch comes either from the UI ClientModeChanged event, subscribed only while
 * enabled, or from InitializeUIClient, which first waits for the map, content and services to
 * finish loading. ApplicationMode is treated as a set of flags throughout.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using _Absorber.Core.Services.XRTools;
#pragma warning disable CS0618 // Type or member is obsolete

namespace _Absorber.Infrastructure.Managers.ViewerState
{
    public class ClientModeStateManager : AbsorberManager<ClientModeStateManager>
    {
        public event Action<ApplicationMode> ClientModeChanged;

        #region Private Fields

        private ApplicationMode _currentApplication = ApplicationMode.XRClient;
        /// <summary>
        /// Index into the project's quality levels used for the UI client.
        /// </summary>
        private const int UIClientSettingIndex = 3;
        [OdinSerialize] private IXRServiceInjector injector;

        private bool loadingUIClient;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Assigning the current value raises no event. Each compound assignment in StartUIClient
        /// and StopUIClient sets the property separately, so one switch can raise two events: from
        /// XRClient alone, clearing XRClient first raises an event for a value with neither flag,
        /// then adding UIClient raises another.
        /// </summary>
        public ApplicationMode CurrentApplication
        {
            private set
            {
                if (_currentApplication == value) return;

                _currentApplication = value;
                ClientModeChanged?.Invoke(_currentApplication);
            }
            get => _currentApplication;
        }

        #endregion Public Properties

        #region Unity Methods

        private void OnEnable()
        {
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.ClientModeChanged,
                OnClientModeChanged);
        }

        private void OnDisable()
        {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.ClientModeChanged,
                OnClientModeChanged);
        }

        #endregion Unity Methods

        #region Public Methods

        /// <summary>
        /// The loading flag is set and never cleared here, so only the first call goes on to load;
        /// later calls return at once.
        /// </summary>
        public async UniTaskVoid InitializeUIClient()
        {
            if (loadingUIClient) return;
            
            var appSettingsManager = ApplicationSettingsManager.Instance;
            appSettingsManager.ApplicationMode |= ApplicationMode.UIClient;
            appSettingsManager.ApplicationMode &= ~ApplicationMode.XRClient;
            
            loadingUIClient = true;

            // Passing true also applies the costly quality changes immediately.
            QualitySettings.SetQualityLevel(UIClientSettingIndex, true);

            Debug.LogWarning("UIClient is waiting for map to load...", this);

            // Wait till everything is loaded 
            var resourcesLoadComplete = UniTask.WaitUntil(
                () => ActiveMap.IsValidAndLoaded && ContentManager.IsInitialized,
                PlayerLoopTiming.Update);

            // Waiting for services stops if this object is destroyed.
            var allServicesLoaded = ServicesLoader.AwaitServicesLoaded(destroyCancellationToken);

            await UniTask.WhenAll(resourcesLoadComplete, allServicesLoaded);

            Debug.LogWarning("Starting UIClient view", this);

            StartUIClient();
        }

        #endregion Public Methods

        #region Private Methods

        private void OnClientModeChanged(AbsorberUIEventData data)
        {
            if(data == null) { return; }
            
            // Data must be a boxed ApplicationMode; anything else turns into null before parsing,
            // so TryParse fails and only a warning is logged.
            if (!Enum.TryParse((data.Data as ApplicationMode?)?.ToString(), out ApplicationMode mode))
            {
                Debug.LogWarning(
                    $"Sent wrong type of data for event {EventUIType.ClientModeChanged}: {data.Data}",
                    this);
                return;
            }

            // UIClient is checked first, so a value carrying both flags starts the UI client.
            if (mode.HasFlag(ApplicationMode.UIClient))
            {
                StartUIClient();
            }
            else if (mode.HasFlag(ApplicationMode.XRClient))
            {
                StopUIClient();
            }
            else
            {
                Debug.Log($"No logic for: {mode}", this);
                return;
            }

            // Replaces the flags set by StartUIClient or StopUIClient with the full received
            // value.
            CurrentApplication = mode;
            return;
        }


        private void StartUIClient()
        {
            // kill mrtk
            DisableMRTK();

            Core.Popup.PopupExtensions.CloseAllPopups();
            SceneTransitionManager.Instance.EnableUIClientMode();

            CurrentApplication &= ~ApplicationMode.XRClient;
            CurrentApplication |= ApplicationMode.UIClient;

            // Camera.main is null when no enabled camera is tagged MainCamera, so the clear flags
            // are only set when one exists.
            if (UnityEngine.Camera.main != null)
            {
                UnityEngine.Camera.main.clearFlags = CameraClearFlags.Skybox;
            }
        }

        private void StopUIClient()
        {
            // turn mrtk back on
            EnableMRTK();

            CurrentApplication |= ApplicationMode.XRClient;
            CurrentApplication &= ~ApplicationMode.UIClient;

            SceneTransitionManager.Instance.DisableUIClientMode();
            if (UnityEngine.Camera.main != null)
            {
                UnityEngine.Camera.main.clearFlags = CameraClearFlags.Color;
            }
        }

        private void EnableMRTK()
        {
            Debug.LogWarning($"Enabling MRTK.",this);
            injector.EnableXR();
        }

        private void DisableMRTK()
        {
            Debug.LogWarning($"Disabling MRTK.", this);
            injector.DisableXR();
        }

        #endregion Private Methods
    }
}
