using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.ApplicationSettingsProvider;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace CalriNia.Services.SpectatorHelpers
{
    /// <summary>
    /// This class handles the initialization of the SpectatorView.
    /// It tries to get the port from the Calrinia ApplicationSettings and if it is found, it sets it in the SpectatorView. <br />
    /// If there is no port setting, it uses the value 10090 by default. <br />
    /// The class also periodically checks for an IP address update and if it is updated, it sends the event.
    ///
    /// </summary>
    public class SpectatorViewSettingsLoader : MonoBehaviour, ISpectatorViewSettingsProvider
    {
        /// <summary>
        /// This field is only for debugging purposes so it can e seen as a serialized field in the inspector
        /// </summary>
        [SerializeField] private int loadedSpectatorViewPort = -1;

        #region CalriNia Variables

        private ICalnoDexSettingsProvider _settingsProvider;
        private SettingsIOMediator settingsIOMediator;

        #endregion

        #region Spectator Variables

        /// <summary>
        /// Default Spectator View Port if no settings are found
        /// </summary>
        private const int DEFAULT_PORT = 10090;
        public UnityEvent<int> OnSpectatorViewLoaded;

        #endregion


        #region CalriNia
        
        protected ReadOnlyCollection<IPAddressIdentificationContainer> IpContainers = null;
        [Inject] private SpectatorView_Facade _spectatorViewFacade;
        
        private void Start()
        {
            // No need to unsubscribe, since settingsProvider is 'bound to' the current game
            _settingsProvider = CalnoDex.ApplicationSettingsProvider;
            _settingsProvider.SettingsReadyToUse += SettingsProvider_SettingsContainersInitialized;
            InitializeIpCheck();
        }
        
        private void OnDestroy()
        {
            // Detaches the handler so the provider no longer calls into this destroyed component.
            _settingsProvider.SettingsReadyToUse -= SettingsProvider_SettingsContainersInitialized;
        }

        private void SettingsProvider_SettingsContainersInitialized()
        {
            LoadPortSetting();
        }
        
        #endregion
        

        public void LoadPortSetting()
        {
            var port = GetCurrentConnectionPort();
            // Only a value of -1 skips the update. Any other value, including DEFAULT_PORT, is
            // stored and sent to the facade.
            if (port != -1)
            {
                loadedSpectatorViewPort = port;
                _spectatorViewFacade.SetSignalingPort(port);
            }
        }

        /// <summary>
        /// Gets the Spectator Port from the Settings, if not found, it returns the default port
        /// </summary>
        /// <returns></returns>
        public int GetCurrentConnectionPort()
        {
            try
            {
                // The setting is looked up in section "MultiUser" under key "SpectatorPort".
                if (_settingsProvider.TryGetValueFromSettings("MultiUser", "SpectatorPort", out int port))
                {
                    return port;
                }
                else
                {
                    Debug.Log("No Spectator Port Settings found, setting it to default 10090", this);
                    return DEFAULT_PORT;
                }
            }
            catch (Exception)
            {
                return DEFAULT_PORT;
            }
        }
        
        #region IP Address Methods

        protected void InitializeIpCheck()
        {
            IpContainers = IsarOverlayHelper.GetIPContainers();
            // The first check runs immediately and then every 10 seconds for as long as this
            // component is enabled.
            InvokeRepeating(nameof(UpdateIPContainersAsync), 0, 10);
        }
        
        /// <summary>
        /// This method is called periodically to check for IP address updates.
        /// As this operation might take several milliseconds (up to 50), it is done on another thread.
        /// <see cref="UniTask"/> was used to provide some simpler control flow.
        /// </summary>
        private async UniTask UpdateIPContainersAsync()
        {
            // Wait for the end of this frame to offload this function.
            await UniTask.Yield();
            // Switch to a background thread pool thread
            await UniTask.SwitchToTaskPool();

            // This runs on a thread-pool thread, so it touches no Unity objects and only reads the
            // helper's result.
            ReadOnlyCollection<IPAddressIdentificationContainer> newIPContainers = IsarOverlayHelper.GetIPContainers();
            if (newIPContainers.Equals(IpContainers)) 
                return;
            
            // Switch back to the main thread to set the MonoBehaviour properties.
            await UniTask.SwitchToMainThread(default);
            // IpContainers is assigned back on the main thread because UpdateListOfAddresses reads
            // it and then writes to the facade.
            IpContainers = newIPContainers;
            UpdateListOfAddresses();
        }
        
        /// <summary>
        /// This method is called periodically to check for IP address updates and calls the SpectatorViewFacade to update the list of available ip addresses.
        /// </summary>
        private void UpdateListOfAddresses()
        {
            List<string> updatedIpAddresses = new();
            foreach (var ip in IpContainers)
            {
                // The port is re-read for every entry, so a changed setting appears at the next
                // refresh. The format is "<address>:<port> - <interface name>", for example ending
                // in ":10090 - " plus the interface name when the default port is used.
                var ipAddress = $"{ip.IPAddress}:{GetCurrentConnectionPort()} - {ip.NetworkInterfaceName}";
                updatedIpAddresses.Add(ipAddress);
            }

            // A new list replaces the whole previous one rather than adding to it.
            _spectatorViewFacade.AvailableIpAddresses = updatedIpAddresses;
        }

        #endregion
    }
}
