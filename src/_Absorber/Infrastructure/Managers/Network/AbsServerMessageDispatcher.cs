/*
 * Bridges a launcher-side server to Netcode for GameObjects. Only on the host, spawning adds an
 * AbsServer component, subscribes to its request events, initialises it with the configured server
 * IP and this port, and starts it; despawning undoes each step. Each incoming request is either
 * handled on the host for apps listed in _serverSpecificApps, or mapped from its UserId to a
 * Netcode client id and sent as a ClientRpc to that single client, which raises a local UI event.
 * Push notifications travel the other way: any peer calls a ServerRpc that hands the message to
 * the host's AbsServer.
 */
using System;
using System.Linq;
using _Absorber.Core;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Connection.AbsServer;
using Cysharp.Threading.Tasks;
using Launcher.Protocol;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network
{
    [AbsLog]
    public class AbsServerMessageDispatcher : AbsorberNetworkSingleton<AbsServerMessageDispatcher>
    {
        /// <summary>
        /// Defaults to the launcher-server port convention; being serialized, a value set in the
        /// inspector replaces it.
        /// </summary>
        [SerializeField] private int port = PortsConventions.AbsLauncherServer;

        /// <summary>
        /// Assigned only on the host in OnNetworkSpawn; stays null on clients, which is why every
        /// use sits behind an IsServer check or a server-side RPC.
        /// </summary>
        [NonSerialized] private AbsServer _server;

        public override async void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Clients never create the AbsServer; they wait one frame and leave.
            if (!IsServer)
            {
                await UniTask.DelayFrame(1);
                return;
            }

            _server = gameObject.AddComponent<AbsServer>();
            _server.OnLaunchApplicationRequest += OnLaunchAppRequest;
            _server.OnShutdownApplicationRequest += OnShutdownAppRequest;
            _server.OnChangeUserNameRequest += OnChangeUserNameRequest;
            _server.OnUserSpectatorRequest += OnUserSpectatorRequest;
            _server.OnChangeRoomNameRequest += OnChangeRoomNameRequest;
            _server.Init(MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.ServerIP, port);
            // StartServer runs five frames after Init, and its task is not awaited, so spawn
            // completes before the server has started.
            await UniTask.DelayFrame(5);
            _server.StartServer().Forget();
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // Clients never assigned _server, so they must return here to avoid dereferencing
            // null.
            if (!IsServer)
                return;

            // Handlers are removed before StopServer so requests arriving during shutdown no
            // longer reach this despawning object.
            _server.OnLaunchApplicationRequest -= OnLaunchAppRequest;
            _server.OnShutdownApplicationRequest -= OnShutdownAppRequest;
            _server.OnChangeUserNameRequest -= OnChangeUserNameRequest;
            _server.OnUserSpectatorRequest -= OnUserSpectatorRequest;
            _server.OnChangeRoomNameRequest -= OnChangeRoomNameRequest;
            _server.StopServer().Forget();
            // Removes the component added on spawn; a later spawn adds a fresh one.
            Destroy(_server);
        }
        private void OnShutdownAppRequest(ShutdownRequest request)
        {
            var appType = request.ViewerType;
            // Server-only apps are handled on the host and never forwarded, so no client lookup is
            // needed.
            if (_serverSpecificApps.Contains(appType))
            {
                OnShutdownAppRequest_ServerOnly(appType);
                return;
            }
            // Maps the launcher UserId to a Netcode client id; if no client matches, the request
            // is dropped with a warning.
            if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ClientIdToNetId(request.UserId, out var clientId))
            {
                Logger.Warning(this, "## AbsServer: Failed to find valid client for request!");
                return;
            }

            // Restricts the ClientRpc to the single resolved client instead of all connected
            // clients.
            var sendTo = new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new[]
                    {
                        clientId
                    }
                }
            };
            // The SceneViewer is sent as an int and switched on by its numeric value in the RPC.
            OnShutdownAppRequest_ClientRpc((int)request.ViewerType, sendTo);
        }

        [ClientRpc]
        private void OnShutdownAppRequest_ClientRpc(int app, ClientRpcParams param = default)
        {
            // Runs only on the targeted client, so this is that client's own id.
            var clientId = NetworkManager.Singleton.LocalClientId;
            Logger.Debug(this, $"## AbsServer: Client {clientId} Received ShutdownRequest for Application: {app}");
            // Values other than 0 and 1 are ignored; a new SceneViewer value forwarded here needs
            // its own case.
            switch (app)
            {
                case 0: //OverSight
                {
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.ShutdownOverSight, false);
                    break;
                }
                case 1:
                {
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.ShutdownNavigationClient, false);
                    break;
                }
                default:
                {
                    return;
                }
            }
        }
        private void OnShutdownAppRequest_ServerOnly(SceneViewer appName)
        {
            Logger.Debug(this, $"## AbsServer: Server Received ShutdownRequest for Application ID: {appName}");
            // Only Ccr is handled; any other value passed here does nothing.
            switch (appName)
            {
                case SceneViewer.Ccr:
                {
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.ShutdownCCRCamera, false);
                    // Raises the event locally on the host and also passes it to
                    // AbsorberUINetworkEventRPC.ToggleEvent with the same flag.
                    AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.ToggleEvent(EventUIType.ShutdownCCRCamera, false);
                    break;
                }
            }
        }
        
        private void OnLaunchAppRequest(LaunchRequest request)
        {
            Logger.Debug(this, $"## AbsServer: Server Received LaunchAppRequest for Application ID: {request.ViewerType}");
            var appType = request.ViewerType;
            // Same routing as shutdown: apps in _serverSpecificApps never reach a client.
            if (_serverSpecificApps.Contains(appType))
            {
                OnLaunchAppRequest_ServerOnly(appType);
                return;
            }

            if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ClientIdToNetId(request.UserId, out var clientId))
            {
                Logger.Warning(this, "## AbsServer: Failed to find valid client for request!");
                return;
            }

            var sendTo = new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new[]
                    {
                        clientId
                    }
                }
            };
            Logger.Debug(this, $"## AbsServer: Forwarding request to launch {appType} to {sendTo.Send.TargetClientIds[0]}");
            OnLaunchAppRequest_ClientRpc((int)request.ViewerType, sendTo);
        }
        [ClientRpc]
        private void OnLaunchAppRequest_ClientRpc(int app, ClientRpcParams param = default)
        {
            var clientId = NetworkManager.Singleton.LocalClientId;
            Logger.Debug(this, $"## AbsServer: Client {clientId} Received LaunchRequest for Application ID: {app}");
            // Uses the same event types as the shutdown RPC, but passes true where the shutdown
            // path passes false.
            switch (app)
            {
                case 0: //OverSight
                {
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.ShutdownOverSight, true);
                    break;
                }
                case 1:
                {
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.ShutdownNavigationClient, true);
                    break;
                }
                default:
                {
                    return;
                }
            }
        }
        private void OnLaunchAppRequest_ServerOnly(SceneViewer app)
        {
            Logger.Debug(this, $"## AbsServer: Launching server only app {app}");
            switch (app)
            {
                case SceneViewer.Ccr:
                {
                    // Same pair of calls as the server-only shutdown, with the flag set to true
                    // instead of false.
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.ShutdownCCRCamera, true);
                    AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.ToggleEvent(EventUIType.ShutdownCCRCamera, true);
                    break;
                }
            }
        }
        private void OnChangeUserNameRequest(ChangeUserNameRequest request)
        {
            // Unknown users get a warning and no RPC is sent.
            if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ClientIdToNetId(request.UserId, out var clientId))
            {
                Logger.Warning(this, "## AbsServer: Failed to find valid client for request!");
                return;
            }

            var sendTo = new ClientRpcParams
            {
                Send = new ClientRpcSendParams
                {
                    TargetClientIds = new[]
                    {
                        clientId
                    }
                }
            };
            ChangeNameRequest_ClientRPC(request.UserName, sendTo);
        }

        private void OnChangeRoomNameRequest(ChangeRoomNameRequest request)
        {
            // Null requests and null, empty or whitespace-only room names are ignored, so the
            // current room name is kept.
            if (request == null) return;
            
            var roomName = request.RoomName;
            if (string.IsNullOrWhiteSpace(roomName))
                return;
            
            // Handled entirely on the host; no client is contacted.
            ApplicationSettingsManager.Instance.ChangeRoomName(roomName);
        }
        
        [ClientRpc, UsedImplicitly]
        private void ChangeNameRequest_ClientRPC(string newName, ClientRpcParams clientInfo)
        {
            Logger.Trace(this, $"Received ChangeNameRequest. Setting name to {newName}");
            // The UI event is raised before the name is stored in PlayerSettings, so UI handlers
            // run before the settings value changes.
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent(EventUIType.OnChangeUserNameRequest, new AbsorberUIEventData
            {
                Type = EventUIType.OnChangeUserNameRequest,
                IsNetworkEvent = false,
                Data = newName
            });
            MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.PlayerSettings.PlayerName = newName;
        }
        [ServerRpc(RequireOwnership = false)]
        private void SendPushNotification_ServerRpc(NetworkedMessageNotificationResponse message)
        {
            // Executes on the server, the only place _server is assigned; RequireOwnership = false
            // lets any client trigger it.
            _server.SendPushNotification(message);
        }
        [UsedImplicitly]
        private void OnUserSpectatorRequest(uint userId, bool status)
        {
            if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ClientIdToNetId(userId, out var clientId))
            {
                Logger.Warning(this, "## AbsServer: Failed to find valid client for request!");
                return;
            }
            
            // After a successful lookup the request only logs a warning; nothing changes.
            Logger.ZLogWarning($"Received invalid RPC OnUserSpectatorRequest! This is deprecated!");
        }

        public void SendPushNotification(NetworkedMessageNotificationResponse message)
        {
            // Called on a client or on the host itself, this still runs the RPC body on the
            // server.
            SendPushNotification_ServerRpc(message);
        }

        /// <summary>
        /// Apps handled on the host instead of a client. Adding a value here also needs a matching
        /// case in both _ServerOnly methods, or the request is swallowed silently.
        /// </summary>
        private static readonly SceneViewer[] _serverSpecificApps = {
            SceneViewer.Ccr
        };

        #region Logging Handler
        
        // ReSharper disable once InconsistentNaming
        static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Creates the logger on first use rather than at type load.
        /// </summary>
        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(static () => ZLog.GetLogger<AbsServerMessageDispatcher>());
        
        /// <summary>
        /// SubsystemRegistration runs before scene load on each play session, so a logger created
        /// in an earlier session is swapped for a new lazy one instead of being reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // (Re)Create logger if it was already initialized.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(static () => ZLog.GetLogger<AbsServerMessageDispatcher>());
            }
        }

        #endregion
    }
}
