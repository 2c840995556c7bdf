/*
 * Implements the launcher-facing gRPC room service. Each unary handler first moves to the Unity
 * main thread, then either raises an event on the owning AbsServer or calls the network singletons
 * directly, and wraps the outcome in a result message. Status queries hand a completion source to
 * a server event and wait at most one second for a subscriber to fill it. The two streaming calls
 * register a per-launcher response container in a dictionary, announce it through a server event
 * and keep the call open while it processes its queue; the matching Close calls dispose and remove
 * that entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Connection.Abstract;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using Cysharp.Threading.Tasks;
using Grpc.Core;
using Launcher.Protocol;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Connection.AbsServer.ServiceImpl
{
    /// <summary>
    /// Service base generated from the UnityRoomService protocol; one instance is bound to a single
    /// AbsServer and keeps its open status streams keyed by launcher id.
    /// </summary>
    [AbsLog]
    public class AbsRoomServiceImpl : UnityRoomService.UnityRoomServiceBase
    {
        /// <summary>
        /// Owning server whose events and StopServer carry most requests into the rest of the
        /// application.
        /// </summary>
        readonly AbsServer _server;
        /// <summary>
        /// Open room-status streams keyed by launcher id; at most one per id, since Dictionary.Add
        /// rejects a second entry with the same key.
        /// </summary>
        readonly Dictionary<LauncherId, AbsRespStreamContainer<RoomStatusResponse>> _roomStatusHandlers =
            new Dictionary<LauncherId, AbsRespStreamContainer<RoomStatusResponse>>();
        /// <summary>
        /// Open user-room-status streams keyed by launcher id, kept separately from room-status
        /// streams so one launcher can hold one of each.
        /// </summary>
        readonly Dictionary<LauncherId, AbsRespStreamContainer<UserRoomStatusResponse>> _userRoomStatusHandlers =
            new Dictionary<LauncherId, AbsRespStreamContainer<UserRoomStatusResponse>>();

        public AbsRoomServiceImpl(AbsServer server)
        {
            _server = server;
        }
    
        /// <summary>
        /// Finalizer that disposes every stream container still registered, then empties both maps.
        /// </summary>
        ~AbsRoomServiceImpl()
        {
            foreach (var handler in _roomStatusHandlers.Values)
                handler.Dispose();
            foreach (var handler in _userRoomStatusHandlers.Values)
                handler.Dispose();

            _roomStatusHandlers.Clear();
            _userRoomStatusHandlers.Clear();
        }

        public override async Task<GenericResponse> LaunchViewer(LaunchRequest request, ServerCallContext context)
        {
            // gRPC runs handlers off the Unity main thread; this switch lets the event subscribers
            // and singletons use Unity APIs.
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: Launch Request! (App: {request.ViewerType}, Client: {request.UserId})");
            // Ok only confirms the request was passed on; with no subscriber the request is
            // dropped and Ok is still returned.
            _server.OnLaunchApplicationRequest?.Invoke(request);
            
            return new GenericResponse { Description = "LaunchRequest received", Result = Result.Ok };
        }

        public override async Task<GenericResponse> ShutdownViewer(ShutdownRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: Shutdown Request! (App: {request.ViewerType}, Client: {request.UserId})");
            // Shutdown is handled the same way as launch: it is raised as an event and answered Ok
            // right away, whatever the subscribers do.
            _server.OnShutdownApplicationRequest?.Invoke(request);
            
            return new GenericResponse { Description = "ShutdownRequest received", Result = Result.Ok };
        }
        
        public override async Task<GenericResponse> LoadScene(LoadSceneRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: Load Scene Request! (SaveName: {request.SaveName})");
            // The second argument to LoadSceneState is always false here; the manager's result
            // carries success, errorType and errMsg, which are copied into the reply.
            var response = await AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.LoadSceneState(request.SaveName, false);
            if (response.success)
                return new GenericResponse { Description = $"Scene {request.SaveName} loaded", Result = Result.Ok };
            return new GenericResponse { Description = $"Failed to load scene {request.SaveName} ({response.errorType}): {response.errMsg}", Result = Result.Error };
        }

        public override async Task<GenericResponse> SaveScene(SaveSceneRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: Save Scene Request! (SaveName: {request.SaveName})");
            // Same pattern as LoadScene: success becomes Ok, otherwise errorType and errMsg are
            // folded into an Error description.
            var response = await AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveSceneState(request.SaveName);
            if (response.success)
                return new GenericResponse { Description = $"Scene {request.SaveName} saved", Result = Result.Ok };
            return new GenericResponse { Description = $"Failed to save scene {request.SaveName} ({response.errorType}): {response.errMsg}", Result = Result.Error };
        }
        
        public override async Task<GenericResponse> DisconnectUser(DisconnectUserRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: DisconnectUser Request Received");

            // A UserId of zero does not name a client; it asks for the whole server to quit.
            if (request.UserId == 0)
            {
                // The shutdown is started without awaiting, so this reply is returned before
                // ShutdownServer's first one-second delay ends.
                ShutdownServer().Forget();
                return new GenericResponse { Description = "Server quitting", Result = Result.Ok };
            }
            
            Logger.ZLogInformation($"## AbsServer: Disconnect Device Request! (Name: {request.UserId})");
            // Maps the device id to a collection of network client ids; one device can own more
            // than one connection, and each one is disconnected.
            if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.DeviceIdToNetId(request.UserId, out var ids))
                return new GenericResponse { Description = $"Could not find Client {request.UserId}", Result = Result.Error };
            
            foreach(var id in ids)
                if (id != 0) AbsorberNetworkManager.DisconnectClient(id, "Requested from Launcher.");
            return new GenericResponse { Description = $"Client {request.UserId} disconnected", Result = Result.Ok };
        }


        public override async Task<RoomStatusResponse> GetRoomStatus(GenericRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogTrace($"## AbsServer: GetRoomStatus Request Received");
            
            // The completion source is the reply channel: a subscriber to OnRoomStatusRequest must
            // complete it with the current RoomStatus.
            var completionSource = new UniTaskCompletionSource<RoomStatus>();
            _server.OnRoomStatusRequest?.Invoke(completionSource);
            
            var cts = new CancellationTokenSource();
            // One-second deadline. If no subscriber exists or none completes the source in time,
            // the token cancels the await. For example, a result set at 200 ms gives Ok, while one
            // set at 1500 ms arrives after the Error reply has been sent.
            cts.CancelAfterSlim(1000);
            // SuppressCancellationThrow turns the timeout into a (true, default) tuple instead of
            // an OperationCanceledException, so the timeout path falls through to the error reply.
            var (canceled, data) = await completionSource.Task.AttachExternalCancellation(cts.Token).SuppressCancellationThrow();

            // Both checks are needed: canceled covers the timeout, and the status check makes sure
            // the source itself finished successfully before data is used.
            if (!canceled && completionSource.Task.Status == UniTaskStatus.Succeeded)
                return new RoomStatusResponse
                {
                    Result = new GenericResponse { Description = "Got it!", Result = Result.Ok },
                    Data = data
                };

            Logger.ZLogInformation($"## AbsServer: Room Status request failed! Sending error status");
            return new RoomStatusResponse
            {
                Result = new GenericResponse { Description = "Error getting Room Status", Result = Result.Error },
                Data = null
            };
        }
        
        public override async Task<TableStatusResponse> GetTableStatus(GenericRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogTrace($"## AbsServer: GetTableStatus Request Received");
            
            var completionSource = new UniTaskCompletionSource<TableStatus>();
            // Same request-and-wait pattern as GetRoomStatus, with a TableStatus completed by the
            // OnTableStatusRequest subscriber.
            _server.OnTableStatusRequest?.Invoke(completionSource);
            
            var cts = new CancellationTokenSource();
            cts.CancelAfterSlim(1000);
            var (canceled, data) = await completionSource.Task.AttachExternalCancellation(cts.Token).SuppressCancellationThrow();

            if (!canceled && completionSource.Task.Status == UniTaskStatus.Succeeded)
            {
                Logger.ZLogTrace($"## AbsServer: Room Status request complete! Sending Response");
                return new TableStatusResponse
                {
                    Result = new GenericResponse { Description = "Got it!", Result = Result.Ok },
                    Data = data
                };
            }

            Logger.ZLogInformation($"## AbsServer: Room Status request failed! Sending error status");
            return new TableStatusResponse
            {
                Result = new GenericResponse { Description = "Error getting Room Status", Result = Result.Error }, 
                Data = null
            };
        }

        public override async Task<UserStatusResponse> GetUserStatus(UserStatusRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            
            var completionSource = new UniTaskCompletionSource<UserStatus>();
            // The request is passed with the completion source so the subscriber knows which user
            // to report on.
            _server.OnUserStatusRequest?.Invoke((request, completionSource));
            
            var cts = new CancellationTokenSource();
                // Same one-second limit as the other status queries; a slow or absent subscriber
                // yields an Error reply with null Data.
                cts.CancelAfterSlim(1000);
            var (canceled, data) = 
                await completionSource.Task.AttachExternalCancellation(cts.Token).SuppressCancellationThrow();

            if (!canceled && completionSource.Task.Status == UniTaskStatus.Succeeded)
                return new UserStatusResponse
                {
                    Result = new GenericResponse { Description = "Got it!", Result = Result.Ok },
                    Data = data
                };

            return new UserStatusResponse
            {
                Result = new GenericResponse { Description = "Error getting DeviceStatus", Result = Result.Error },
                Data = null
            };
        }
        
        public override async Task<UserRoomStatusResponse> GetUserRoomStatus(GenericRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            
            var completionSource = new UniTaskCompletionSource<IEnumerable<UserStatus>>();
            // The subscriber fills the source with a sequence of UserStatus entries for every user
            // in the room; the request is passed along with it.
            _server.OnUserRoomStatusRequest?.Invoke((request, completionSource));
            
            var cts = new CancellationTokenSource();
                cts.CancelAfterSlim(1000);
            var (canceled, data) = 
                await completionSource.Task.AttachExternalCancellation(cts.Token).SuppressCancellationThrow();

            if (!canceled && completionSource.Task.Status == UniTaskStatus.Succeeded)
            {
                var status = new UserRoomStatusResponse();
                // Users is a repeated field, so the sequence is copied in with AddRange instead of
                // being assigned; an empty sequence gives an Ok reply with no users.
                status.Users.AddRange(data);
                status.Result = new GenericResponse { Description = "Got it!", Result = Result.Ok };
                return status;
            }

            // The error reply leaves Users empty and sets no data.
            return new UserRoomStatusResponse
            {
                Result = new GenericResponse { Description = "Error getting DeviceStatus", Result = Result.Error },
            };
        }
        
        public override async Task<GenericResponse> SetUserSpectatorStatus(UserSpectatorRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: SetUserSpectatorStatus Request Received");
            // Only the user id and flag are passed on; like the launch events, Ok means the
            // request was received, not that it was applied.
            _server.OnUserSpectatorRequest?.Invoke(request.UserId, request.IsSpectator);
            return new GenericResponse { Description = $"Client ({request.UserId}) Spectator status ({request.IsSpectator}) received", Result = Result.Ok };
        }
        
        public override async Task<GenericResponse> ChangeRoomName(ChangeRoomNameRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: Changing Room Name: {request.RoomName}");
            // The whole request is passed to the subscriber, which reads the new name from it.
            _server.OnChangeRoomNameRequest?.Invoke(request);
            return new GenericResponse { Description = $"Change name received", Result = Result.Ok };
        }
        
        /// <summary>
        /// This streaming handler does not switch to the main thread; it runs on the gRPC call's
        /// own thread for its whole life.
        /// </summary>
        public override async Task GetRoomStatusStream(RoomStatusStreamRequest request, IServerStreamWriter<RoomStatusResponse> responseStream, ServerCallContext context)
        {
            Logger.ZLogInformation($"## AbsServer: GetRoomStatusStream Received from {request.LauncherGuid}");
            try
            {
                var launcherGuid = request.LauncherGuid;
                // An initial Ok message is written before registering, so the launcher gets a
                // first reply on the stream right away.
                await responseStream.WriteAsync(new RoomStatusResponse
                {
                    Result = new GenericResponse { Description = "Got it!", Result = Result.Ok }
                });
                // The container wraps the response stream and is given a callback that removes
                // this launcher's entry from _roomStatusHandlers.
                var handler = new AbsRespStreamContainer<RoomStatusResponse>(responseStream, 
                    () => _roomStatusHandlers.Remove(launcherGuid));
                // Registering a second stream for a launcher id that is still registered throws,
                // which is caught below and ends this call.
                _roomStatusHandlers.Add(launcherGuid, handler);
                // Subscribers receive the container so they can queue room-status updates for this
                // launcher.
                _server.OnRoomStatusStreamAdded?.Invoke(handler);
                // The call stays open for as long as ProcessQueue runs; returning from this method
                // ends the gRPC stream.
                await handler.ProcessQueue();
            }
            catch (Exception e)
            {
                // Any failure, including a failed write or a duplicate id, is only logged; the
                // stream then ends without an error status.
                Logger.ZLogError($"## AbsServer: {e}");
            }
        }
        
        /// <summary>
        /// No await is used here, so the reply is built synchronously and wrapped with
        /// Task.FromResult.
        /// </summary>
        public override Task<GenericResponse> CloseRoomStatusStream(RoomStatusStreamRequest request, ServerCallContext context)
        {
            Logger.ZLogInformation($"## AbsServer: CloseRoomStatusStream Received from {request.LauncherGuid}");
            try
            {
                // The indexer throws KeyNotFoundException for an unknown launcher id, which
                // becomes an Error reply with the exception text.
                _roomStatusHandlers[request.LauncherGuid].Dispose();
                // Removing after Dispose is harmless if the entry is already gone, since
                // Dictionary.Remove then just returns false.
                _roomStatusHandlers.Remove(request.LauncherGuid);
                return Task.FromResult(new GenericResponse { Description = "Got it!", Result = Result.Ok });
            }
            catch (Exception e)
            {
                return Task.FromResult(new GenericResponse { Description = e.ToString(), Result = Result.Error });
            }
        }
        
        /// <summary>
        /// Mirrors GetRoomStatusStream for user-room-status messages, with its own dictionary and
        /// its own server event.
        /// </summary>
        public override async Task GetUserRoomStatusStream(RoomStatusStreamRequest request, IServerStreamWriter<UserRoomStatusResponse> responseStream, ServerCallContext context)
        {
            Logger.ZLogInformation($"## AbsServer: GetUserRoomStatusStream Received from {request.LauncherGuid}");
            try
            {
                var launcherGuid = request.LauncherGuid;
                    await responseStream.WriteAsync(new UserRoomStatusResponse
                    {
                        Result = new GenericResponse { Description = "Got it!", Result = Result.Ok }
                    });
                var handler = new AbsRespStreamContainer<UserRoomStatusResponse>(responseStream, 
                    () => _userRoomStatusHandlers.Remove(launcherGuid));
                // Same one-stream-per-launcher rule as the room-status map, kept separately.
                _userRoomStatusHandlers.Add(launcherGuid, handler);
                _server.OnUserRoomStatusStreamAdded?.Invoke(handler);
                await handler.ProcessQueue();
            }
            catch (Exception e)
            {
                Logger.ZLogError($"## AbsServer: {e}");
            }
        }
        
        public override Task<GenericResponse> CloseUserRoomStatusStream(RoomStatusStreamRequest request, ServerCallContext context)
        {
            Logger.ZLogInformation($"## AbsServer: CloseUserRoomStatusStream Received from {request.LauncherGuid}");
            try
            {
                // An unknown launcher id throws here and is reported as an Error reply, as in
                // CloseRoomStatusStream.
                _userRoomStatusHandlers[request.LauncherGuid].Dispose();
                _userRoomStatusHandlers.Remove(request.LauncherGuid);
                return Task.FromResult(new GenericResponse { Description = "Got it!", Result = Result.Ok });
            }
            catch (Exception e)
            {
                return Task.FromResult(new GenericResponse { Description = e.ToString(), Result = Result.Error });
            }
        }
        
        public override async Task<GenericResponse> SetUserMutedStatus(UserMutedRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: SetUserMutedStatus Request Received");
            // Forwarded as the user id plus mute flag, and answered Ok right away.
            _server.OnUserMuteRequest?.Invoke(request.UserId, request.IsMuted);
            return new GenericResponse { Description = $"Client ({request.UserId}) Mute status ({request.IsMuted}) received", Result = Result.Ok };
        }

        public override async Task<GenericResponse> SetUserPrivileges(SetUserPrivilegesRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: SetUserPrivileges Request Received");
            
            var userId = request.UserId;
            try
            {
                // This lookup uses ClientIdToNetId, unlike DisconnectUser's DeviceIdToNetId; a
                // user without a network id yet is reported as not fully connected.
                if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ClientIdToNetId(userId, out var id))
                {
                    return new GenericResponse
                    {
                        Description = $"Client ({request.UserId}) is not fully connected",
                        Result = Result.Error
                    };
                }

                // The integer from the request is cast straight to RoleFlag; a C# enum cast
                // accepts any value, including bits with no named flag.
                var flags = (RoleFlag)request.Privileges.Flag;
                var isAdmin = request.Privileges.IsAdmin;
                
                AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.Privileges.SetUserPrivileges(id, flags);
                // Role flags and the admin state are two separate settings and are both applied
                // for the same network id.
                AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.Privileges.SetUserAdmin(id, isAdmin);
                
                return new GenericResponse
                {
                    Description = $"Client ({request.UserId})'s user privileges where updated to {request}",
                    Result = Result.Ok
                };
            }
            catch (Exception e)
            {
                var errorMsg = $"An exception occured during the RPC! {e}";
                Logger.ZLogError($"## AbsServer: {errorMsg}");
                return new GenericResponse { Description = errorMsg, Result = Result.Error };
            }
        }
        
        public override async Task<UserPrivilegesStatusResponse> GetUserPrivileges(UserStatusRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: GetUserPrivileges Request Received");
            
            var userId = request.UserId;
            try
            {
                // Both the id mapping and the privilege lookup must succeed; either failure gives
                // the same "not fully connected" error.
                if (!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ClientIdToNetId(userId, out var id)
                    || !AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.Privileges.TryGetPrivileges(id, out var roles))
                {
                    return new UserPrivilegesStatusResponse
                    {
                        Result = new GenericResponse
                        {
                            Description = $"Client ({request.UserId}) is not fully connected",
                            Result = Result.Error
                        }
                    };
                }

                var isAdmin = AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.Privileges.IsAdmin(id);
                
                return new UserPrivilegesStatusResponse
                {
                    Result = new GenericResponse { Result = Result.Ok },
                    Status = new UserPrivilegesStatus
                    {
                        Privileges = new UserPrivilegesFlag { Flag = (int)roles, IsAdmin = isAdmin },
                        UserId = userId
                    }
                };
            }
            catch (Exception e)
            {
                var errorMsg = $"An exception occured during the RPC! {e}";
                Logger.ZLogError($"## AbsServer: {errorMsg}");
                return new UserPrivilegesStatusResponse { Result = new GenericResponse { Description = errorMsg, Result = Result.Error } };
            }
        }
        
        public override async Task<GenericResponse> SetRoomPrivileges(SetRoomPrivilegesRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: SetRoomPrivileges Request Received");
            
            try
            {
                var flags = (RoleFlag)request.Privileges.Flag;
                // Sets the room-wide flags, not per-user ones; the request's integer is cast to
                // RoleFlag without checks.
                AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.Privileges.SetRoomPrivileges(flags);
                return new GenericResponse { Result = Result.Ok };
            }
            catch (Exception e)
            {
                var errorMsg = $"An exception occured during the RPC! {e}";
                Logger.ZLogError($"## AbsServer: {errorMsg}");
                return new GenericResponse { Result = Result.Error, Description = errorMsg };
            }
        }
        
        public override async Task<RoomPrivilegesStatusResponse> GetRoomPrivileges(GenericRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: GetRoomPrivileges Request Received");
            
            try
            {
                // Reads the current room-wide flags and returns them as an int in the status
                // message.
                var roles = AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.Privileges.GetRoomFlags();
                return new RoomPrivilegesStatusResponse
                {
                    Result = new GenericResponse { Result = Result.Ok },
                    Status = new RoomPrivilegesStatus { Privileges = new RoomPrivilegesFlag { Flag = (int)roles } }
                };
            }
            catch (Exception e)
            {
                var errorMsg = $"An exception occured during the RPC! {e}";
                Logger.ZLogError($"## AbsServer: {errorMsg}");
                return new RoomPrivilegesStatusResponse { Result = new GenericResponse { Description = errorMsg, Result = Result.Error } };
            }
        }

        /// <summary>
        /// Shuts down in order: networking first, then the gRPC server, then the application.
        /// </summary>
        async UniTask ShutdownServer()
        {
            // The first delay gives DisconnectUser time to return its "Server quitting" reply
            // before anything is stopped.
            await UniTask.Delay(1000);
            AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.StopNetworking();
            // StopServer is started but not awaited; the second delay below gives it time to run
            // before the process exits.
            _server.StopServer().Forget();
            
            await UniTask.Delay(1000);
            Logger.ZLogInformation($"## AbsServer: Shutdown Server Request!");
            // Exit code 0. In the Unity Editor Application.Quit has no effect, so only a built
            // player actually exits.
            Application.Quit(0);
        }

        /// <summary>
        /// Resolved on first use through the Lazy, so the logger is only created once a handler
        /// logs.
        /// </summary>
        static ILogger Logger => _loggerLazy.Value;
        static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<AbsRoomServiceImpl>());
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // With domain reload turned off, static fields keep their values between play
            // sessions; swapping in a new Lazy makes the next session fetch a fresh logger.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new (() => ZLog.GetLogger<AbsRoomServiceImpl>());
        }
    }
}
