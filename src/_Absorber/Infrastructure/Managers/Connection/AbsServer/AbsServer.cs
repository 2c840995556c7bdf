/*
 * Hosts a local gRPC server that the launcher connects to, and exposes public delegate fields that
 * other code fills in as request hooks. Init builds the server on the given address and port
 * without TLS and registers three services: room, user and launcher communication. The room and
 * user services receive this instance. StartServer opens the port and, in the background, stops
 * the server again once play mode ends. StopServer shuts the server down and clears it, so Init
 * must run again before another start, and push notifications go out through the
 * launcher-communication service kept from Init.
 */
using Cysharp.Threading.Tasks;
using _Absorber.Core.Config;
using _Absorber.Core.Managers.ServerConnection;
using UnityEngine;
using Grpc.Core;
using UnityEngine.Serialization;
using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.Managers.Connection.AbsServer.ServiceImpl;
using Launcher.Protocol;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.Connection.Abstract;
using _Absorber.Core.Extensions.Logging;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace _Absorber.Infrastructure.Managers.Connection.AbsServer
{
    using MicrosoftLogger = Microsoft.Extensions.Logging.ILogger;

    [AbsLog]
    public class AbsServer : SerializedMonoBehaviour, IAbsServer
    {
        string _address = "127.0.0.1";
        int _port = PortsConventions.AbsLauncherServer;
        
        /// <summary>
        /// Null until Init and again after StopServer completes; StartServer and StopServer both
        /// return without doing anything while it is null.
        /// </summary>
        Grpc.Core.Server _grpcServer;
        /// <summary>
        /// Set before Start is attempted, so a failed Start can still pass StopServer's guard and
        /// get the server shut down and cleared.
        /// </summary>
        bool _isRunning;
        AbsLauncherCommServiceImpl _launcherCommService;

        static Lazy<MicrosoftLogger> _loggerLazy = new Lazy<MicrosoftLogger>(() => ZLog.GetLogger<AbsServer>());

        static MicrosoftLogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Unity can keep static fields between play sessions when domain reload is off. This runs
        /// at subsystem registration and swaps in a fresh Lazy only if the old one already built a
        /// logger, so the next session fetches its logger again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<MicrosoftLogger>(() => ZLog.GetLogger<AbsServer>());
            }
        }

        #region Request Delegates
        
        public delegate void LaunchApplicationRequest(LaunchRequest request);
        public LaunchApplicationRequest OnLaunchApplicationRequest;
        
        public delegate void ShutdownApplicationRequest(ShutdownRequest request);
        public ShutdownApplicationRequest OnShutdownApplicationRequest;
        
        public delegate void ChangeUserNameRequest(Launcher.Protocol.ChangeUserNameRequest request);
        public ChangeUserNameRequest OnChangeUserNameRequest;
        
        public delegate void ChangeRoomNameRequest(Launcher.Protocol.ChangeRoomNameRequest request);
        public ChangeRoomNameRequest OnChangeRoomNameRequest;
        
        /// <summary>
        /// The completion sources let whoever handles a request supply its result asynchronously
        /// instead of returning it from the delegate.
        /// </summary>
        public Action<UniTaskCompletionSource<bool>, uint> OnStartUserRecordingStateRequest;
        public Action<UniTaskCompletionSource<bool>, uint> OnStopSetUserRecordingStateRequest;
        public Action<UniTaskCompletionSource<RoomStatus>> OnRoomStatusRequest;
        public Action<UniTaskCompletionSource<TableStatus>> OnTableStatusRequest;
        public Action<(UserStatusRequest, UniTaskCompletionSource<UserStatus>)> OnUserStatusRequest;
        public Action<(GenericRequest, UniTaskCompletionSource<IEnumerable<UserStatus>>)> OnUserRoomStatusRequest;
        public Action<AbsRespStreamContainer<UserRoomStatusResponse>> OnUserRoomStatusStreamAdded;
        public Action<AbsRespStreamContainer<RoomStatusResponse>> OnRoomStatusStreamAdded;
        public Action<uint, bool> OnUserSpectatorRequest;
        public Action<uint, bool> OnUserMuteRequest;
        
        public Action<UserStatus> OnUserStatusReceived;

        #endregion
        
        /// <summary>
        /// StopServer returns at once when the server is not running, so this adds no work after a
        /// shutdown that already happened.
        /// </summary>
        void OnDestroy()
        {
            StopServer().Forget();
        }

        public void Init(string address = "127.0.0.1", int port = PortsConventions.AbsLauncherServer)
        {
            Logger.Information(this, "## AbsServer: Init GRPC");
            _address = address;
            _port = port;
            // ServerCredentials.Insecure makes the port accept plain, unencrypted connections.
            _grpcServer = new Grpc.Core.Server
            {
                Ports = { new ServerPort(_address, _port, ServerCredentials.Insecure) }
            };
            _grpcServer.Services.Add(
                UnityRoomService.BindService(new AbsRoomServiceImpl(this)));
            _grpcServer.Services.Add(
                UserService.BindService(new AbsUserServiceImpl(this)));

            // Kept in a field because SendPushNotification calls it directly; StopServer does not
            // clear it.
            _launcherCommService = new AbsLauncherCommServiceImpl();
            _grpcServer.Services.Add(
                LauncherCommService.BindService(_launcherCommService));
        }

        public async UniTaskVoid StartServer()
        {
            if (_isRunning || _grpcServer == null)
            {
                return;
            }

            _isRunning = true;
            try
            {
                _grpcServer.Start();
            }
            catch (Exception ex)
            {
                // The server is shut down and cleared after a failed start, so a retry needs Init
                // first.
                Logger.Error(this, $"{ex}");
                StopServer().Forget();
                return;
            }

            Logger.Information(this, $"## AbsServer: Start Server Called. Opening grpc port {_port} for Launcher communication");
            Logger.Information(this, "## AbsServer: Running on " + _address);
            // Waits one frame, then checks each frame until play mode ends; the server then stops
            // itself unless StopServer already ran and cleared the flag.
            await UniTask.NextFrame();
            await UniTask.WaitUntil(() => !Application.isPlaying);
            if (_isRunning)
            {
                StopServer().Forget();
            }
        }

        public async UniTaskVoid StopServer()
        {
            if (!_isRunning || _grpcServer == null)
            {
                return;
            }
            _isRunning = false;

            // ShutdownAsync stops accepting new calls and waits for calls in progress to finish.
            var shutdownTask = _grpcServer.ShutdownAsync().AsUniTask();
            Logger.Information(this, "## AbsServer: Starting shutdown of launcher communication");
            await shutdownTask;
            // If the graceful shutdown did not end as Succeeded, KillAsync cancels the remaining
            // calls and Wait blocks this thread until that completes.
            if (shutdownTask.Status != UniTaskStatus.Succeeded)
            {
                Logger.Error(this, "## AbsServer: Failed to shutdown launcher communication port on exit, force quitting!");
                _grpcServer.KillAsync().Wait();
            }

            _grpcServer = null;
            Logger.Information(this, "## AbsServer: Launcher communication shutdown complete");
        }

        /// <summary>
        /// Needs Init to have run, since _launcherCommService is only set there; it keeps
        /// forwarding even after StopServer.
        /// </summary>
        public void SendPushNotification(NetworkedMessageNotificationResponse message)
        {
            _launcherCommService.SendMessage(message);
        }
    }
}
