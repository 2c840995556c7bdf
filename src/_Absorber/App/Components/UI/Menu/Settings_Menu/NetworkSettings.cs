/*
 * Fills the IP, port and player-name input fields from the application settings singleton each
 * time the component is enabled, and on Awake registers a handler that calls SaveSettings when the
 * UI menu-closed event fires.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{
    public class NetworkSettings : MonoBehaviour
    {
        [Header("IPSettings Inputs")]
        [SerializeField] private TMP_InputField _ipAdress;
        [SerializeField] private TMP_InputField _localPort;
        [SerializeField] private TMP_InputField _remotePort;

        [Header("PlayerSettings Inputs")]
        [SerializeField] private TMP_InputField _playerName;

        private void Awake()
        {
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.UI_OnMenuClosed, (a) => { SaveSettings(); });
        }

        private void OnDestroy()
        {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.UI_OnMenuClosed, (_) => { SaveSettings(); });
        }

        private void OnEnable()
        {
            // When the settings object is null, each ?. chain yields null and ?? substitutes an
            // empty string, so every field is overwritten with "" rather than keeping earlier
            // text.
            var RootSettings = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings;
            _ipAdress.text = RootSettings?.ServerSettings.ServerIP ?? "";
            // ToString renders the port value as text for the field, so a port of 5000 shows as
            // "5000".
            _localPort.text = RootSettings?.ServerSettings.IMessageListenPort.ToString() ?? "";
            _remotePort.text = RootSettings?.ServerSettings.IMessageRequestPort.ToString() ?? "";
            // A null settings object leaves the player name empty as well.
            _playerName.text = RootSettings?.PlayerSettings.PlayerName ?? "";
        }

        void SaveSettings()
        { 
        }
    }
}
