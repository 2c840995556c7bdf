using CalriNia.ARES.Systems.AppInitialization;
using UnityEngine;
using Zenject;

namespace CalriNia.Services.SpectatorHelpers
{
    /// <summary>
    /// This class subscribes to the ScriptableEvents OnSwitchFinished and OnSwitchStarted to Stop and Start the SignalingServer
    /// </summary>
    public class Spectator_PlatformSwitch_Subscriber : MonoBehaviour
    {
        private XrLoaderSwitchEvents _xrLoaderSwitchEvents;
        private SpectatorView_Facade _spectatorViewFacade;

        /// <summary>
        /// This method is called by the SceneContext to inject the ScriptableEvents and the SpectatorViewFacade
        /// </summary>
        /// <param name="xrLoaderSwitchEvents"></param>
        /// <param name="spectatorViewFacade"></param>
        [Inject]
        public void Inject(XrLoaderSwitchEvents xrLoaderSwitchEvents, SpectatorView_Facade spectatorViewFacade)
        {
            // Zenject calls this before Start, so both fields are already set when Start
            // subscribes.
            this._xrLoaderSwitchEvents = xrLoaderSwitchEvents;
            this._spectatorViewFacade = spectatorViewFacade;
        }

        private void Start()
        {
            _xrLoaderSwitchEvents.XrLoaderSwitchingFinished += OnSwitchFinished;
            _xrLoaderSwitchEvents.XrLoaderSwitchingStarted += OnSwitchStarted;
        }

        private void OnDestroy()
        {
            _xrLoaderSwitchEvents.XrLoaderSwitchingFinished -= OnSwitchFinished;
            _xrLoaderSwitchEvents.XrLoaderSwitchingStarted -= OnSwitchStarted;
        }

        private void OnSwitchStarted()
        {
            // The server is reset when the switch starts and restarted only once it has finished,
            // so it stays down for the whole switch.
            _spectatorViewFacade.ResetSignalingServer();
        }

        private void OnSwitchFinished()
        {
            _spectatorViewFacade.TryRestartSignalingServer();
        }
    }
}
