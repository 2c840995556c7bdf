/*
 * Holds one networked play flag that any client can change by asking the server, and relays every
 * change to local listeners. SetPlayMode sends the request to the server RPC, which writes the
 * network variable. Netcode then replicates the value and fires OnValueChanged on each peer, and
 * OnInternalPlayModeChanged turns that into PlayModeChanged. The subscription only lasts between
 * spawn and despawn, so the event only fires while the object is spawned.
 */
#define ZLOGGER_UNITY_ADAPTER
#define UNITY_ASSERTIONS

#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168

using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Scripting;

namespace _Absorber.Infrastructure.Managers.Network.Menus.Simulation
{
    #line hidden
    [AbsLog("")]
    public class SimulationNetworkManager : AbsorberNetworkSingleton<SimulationNetworkManager>
    {
        [NonSerialized] private NetworkVariable<bool> _isPlaying = new NetworkVariable<bool>();
        public event Action<bool> PlayModeChanged;
        public bool IsPlaying => _isPlaying.Value;

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<SimulationNetworkManager>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // With domain reload off, statics survive between play sessions, so a logger built in
            // the previous session is dropped here and rebuilt lazily on first use.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<SimulationNetworkManager>());
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            _isPlaying.OnValueChanged += OnInternalPlayModeChanged;
            // Pushes the current value once at spawn, so listeners on a late-joining client learn
            // the state even if it never changes again.
            OnInternalPlayModeChanged(false, _isPlaying.Value);
        }

        public override void OnNetworkDespawn()
        {
            _isPlaying.OnValueChanged -= OnInternalPlayModeChanged;
            base.OnNetworkDespawn();
        }

        /// Asks the server to set the shared play mode
        public void SetPlayMode(bool isPlaying) => SetPlayMode_ServerRpc(isPlaying);

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void SetPlayMode_ServerRpc(bool isPlaying)
        {
            _isPlaying.Value = isPlaying;
        }

        private void OnInternalPlayModeChanged(bool previousValue, bool newValue) => PlayModeChanged?.Invoke(newValue);
    }
}
