/*
 * Monitors one NetworkManager and its UnityTransport. It logs connection events and transport
 * failures, and on clients that are not the server it runs a per-frame loop that warns once per
 * silent stretch when no data message has arrived for longer than a threshold. Awake derives that
 * threshold from the transport's disconnect timeout and subscribes the handlers that OnDestroy
 * removes. The shared _timer is advanced by the loop each frame and zeroed by transport Data
 * events. Awake also raises Netcode logging to Developer when the app's minimum log level is Debug
 * or lower.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.ConnectionApproval
{
    [AbsLog]
    public class ConnectionWatcher : MonoBehaviour
    {
        [SerializeField] private UnityTransport transport;
        [SerializeField] private NetworkManager manager;

        /// <summary>
        /// Despite its name, this holds seconds and is compared against summed Time.deltaTime;
        /// Awake overwrites the default of 5.
        /// </summary>
        private float _timeoutMs = 5f;
        private float _timer;


        public void Awake()
        {
            manager.OnConnectionEvent += OnConnectionEvent;
            manager.OnTransportFailure += OnTransportFailure;
            // Started once; it ends through the component's destroy token, so OnDestroy does not
            // have to stop it.
            RttWatcher(destroyCancellationToken).Forget();

            transport.OnTransportEvent += TransportOnOnTransportEvent;
            // The subtraction is done in milliseconds and then converted to seconds: a 30000 ms
            // disconnect timeout gives 29, and anything under 1000 ms gives a negative threshold
            // that any elapsed time exceeds. The value is read once, so later changes to the
            // timeout are ignored.
            _timeoutMs = ((transport.DisconnectTimeoutMS - 1000) / 1000f);

            if (ApplicationSettingsManager.Instance.Settings.minLogLevel <= MinLogLevel.Debug)
                manager.LogLevel = Unity.Netcode.LogLevel.Developer;
        }

        public void OnDestroy()
        {
            manager.OnConnectionEvent -= OnConnectionEvent;
            manager.OnTransportFailure -= OnTransportFailure;
            transport.OnTransportEvent -= TransportOnOnTransportEvent;
        }

        private async UniTaskVoid RttWatcher(CancellationToken token)
        {
            var hasLogged = false;
            while (!token.IsCancellationRequested)
            {
                // SuppressCancellationThrow turns cancellation into a normal return, so the token
                // check below ends the loop instead of an exception being thrown.
                await UniTask.WaitUntil(IsConnected, cancellationToken: token).SuppressCancellationThrow();
                
                if (token.IsCancellationRequested)
                {
                    break;
                }

                // A server or host leaves the watcher entirely; only pure clients monitor silence.
                if (manager.IsServer)
                {
                    break;
                }

                // After a disconnect, control returns to the outer loop to wait for the next
                // connection.
                while (IsConnected())
                {
                    await UniTask.NextFrame(token).SuppressCancellationThrow();
                    
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                
                    _timer += Time.deltaTime;

                    var exceedsThreshold = _timer > _timeoutMs;
                    // hasLogged records whether the last state was over the threshold, so a
                    // warning is logged once per silent stretch and nothing happens while the
                    // state holds.
                    if (exceedsThreshold == hasLogged)
                    {
                        continue;
                    }

                    // The timer fell back under the threshold after data arrived, so the warning
                    // is re-armed for the next silent stretch.
                    if (!exceedsThreshold)
                    {
                        hasLogged = false;
                        continue;
                    }

                    if (hasLogged == false)
                    {
                        Logger.Error(this, $"Connection to server may be disrupted, {_timer}ms passed with no messages!");
                        hasLogged = true;
                    }
                }

            }
        }

        /// <summary>
        /// A host counts as connected through IsServer.
        /// </summary>
        private bool IsConnected() => manager.IsConnectedClient || manager.IsServer;
        private void OnTransportFailure()
        {
            Logger.Critical(this, $"[ConnectionWatcher] Transport Failure!");
        }

        private void OnConnectionEvent(NetworkManager man, ConnectionEventData data)
        {
            // Any event type outside these four throws.
            switch (data.EventType)
            {
                case ConnectionEvent.ClientConnected:
                    Logger.Debug(this, $"[ConnectionWatcher] Connected to server with id {data.ClientId}");
                    break;
                case ConnectionEvent.PeerConnected:
                    Logger.Debug(this,
                        $"[ConnectionWatcher] Peer {data.ClientId} connected to the server");
                    break;
                case ConnectionEvent.ClientDisconnected:
                    // An empty reason is treated as none, so the log line gets no suffix.
                    var reason = man.DisconnectReason;
                    string disconnectReason = null;
                    if (!string.IsNullOrEmpty(reason))
                    {
                        disconnectReason = reason;
                    }

                    var reasonString = disconnectReason == null ? "" : $" for reason: {disconnectReason}";

                    Logger.Debug(this,
                        $"[ConnectionWatcher] Local Client disconnected from server" + reasonString);
                    break;
                case ConnectionEvent.PeerDisconnected:
                    Logger.Debug(this,
                        $"[ConnectionWatcher] Peer {data.ClientId} disconnected from the server");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void TransportOnOnTransportEvent(NetworkEvent eventType, ulong clientId, ArraySegment<byte> payload, float receiveTime)
        {
            //Reset the timer if we receive a message, we are still connected
            if (eventType is NetworkEvent.Data)
            {
                // Connect and disconnect events leave the timer counting.
                _timer = 0;
            }
        }

        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // A logger created in an earlier run is discarded so the next access builds a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new (ZLog.GetLogger<ConnectionWatcher>);
            }
        }
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<ConnectionWatcher>);
    }
}
