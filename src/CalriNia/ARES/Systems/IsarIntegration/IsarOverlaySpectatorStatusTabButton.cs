/*
 * Relays spectator connection changes from the injected SpectatorView_Facade to two
 * inspector-wired UnityEvents. Connected fires for the Connected state, and Disconnected fires for
 * every other state.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlaySpectatorStatusTabButton : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent Connected;
        public UnityEngine.Events.UnityEvent Disconnected;

        private SpectatorView_Facade _spectatorViewFacade;

        /// <summary>
        /// Zenject calls this method during injection, and that is where the subscription is made.
        /// </summary>
        [Inject]
        private void Inject(SpectatorView_Facade spectatorViewFacade)
        {
            _spectatorViewFacade = spectatorViewFacade;
            _spectatorViewFacade.OnSpectatorConnectionChanged += SpectatorViewFacade_OnSpectatorConnectionChanged;
        }

        private void SpectatorViewFacade_OnSpectatorConnectionChanged(SpectatorView.SpectatorConnectionState state)
        {
            if (state ==  SpectatorView.SpectatorConnectionState.Connected)
            {
                Connected?.Invoke();
            }
            else
            {
                Disconnected?.Invoke();
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing stops the facade from calling into a destroyed object. This throws
            // NullReferenceException if injection never happened.
            _spectatorViewFacade.OnSpectatorConnectionChanged -= SpectatorViewFacade_OnSpectatorConnectionChanged;
        }
    }
}
