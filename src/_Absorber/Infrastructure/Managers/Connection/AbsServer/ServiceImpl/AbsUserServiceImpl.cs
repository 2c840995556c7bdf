/*
 * Handles the user-service gRPC calls of the AbsServer by switching to Unity's main thread and
 * passing each request to a callback field on the server. Start and stop recording hand over a
 * UniTaskCompletionSource<bool> with the user id and wait about one second for an answer. They
 * return Ok only when the source completes with true in that time; false, a timeout, or no
 * subscriber gives Failure. Name changes and status updates are passed on without waiting and
 * return Ok.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Grpc.Core;
using Launcher.Protocol;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Connection.AbsServer.ServiceImpl
{
    [AbsLog]
    public class AbsUserServiceImpl : UserService.UserServiceBase
    {
        /// <summary>
        /// Server whose callback fields receive every request handled here.
        /// </summary>
        private readonly global::_Absorber.Infrastructure.Managers.Connection.AbsServer.AbsServer _server;
        private static Lazy<ILogger> _loggerLazy = new(() => global::_Absorber.Core.Extensions.Logging.ZLog.GetLogger<AbsUserServiceImpl>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Rebuilds the lazy logger at SubsystemRegistration if it was already created, so a
        /// session without a domain reload gets a new logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => global::_Absorber.Core.Extensions.Logging.ZLog.GetLogger<AbsUserServiceImpl>());
        }

        public AbsUserServiceImpl(global::_Absorber.Infrastructure.Managers.Connection.AbsServer.AbsServer server)
        {
            _server = server;
        }

        public override async Task<GenericResponse> StartRecord(StartUserRecordRequest request, ServerCallContext context)
        {
            // gRPC calls arrive off the main thread, and the callbacks run after this switch so
            // they can use Unity objects.
            await UniTask.SwitchToMainThread();

            Logger.ZLogInformation($"## AbsServer: Starting recording received! (Name: {request.UserId})");

            var completionSource = new UniTaskCompletionSource<bool>();
            // With no subscriber the source never completes, and the request fails when the
            // one-second timeout ends.
            _server.OnStartUserRecordingStateRequest?.Invoke(completionSource, request.UserId);

            var cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfterSlim(1000);

            // SuppressCancellationThrow reports the timeout through isCanceled instead of
            // throwing. Only the wait is cancelled, not the completion source.
            var (isCanceled, b) = await completionSource.Task.AttachExternalCancellation(cancellationTokenSource.Token)
                                                        .SuppressCancellationThrow();

            // Ok only when the handler answered true in time.
            if (!isCanceled && completionSource.Task.Status == UniTaskStatus.Succeeded)
            {
                return !b
                    ? new GenericResponse() { Description = "Start record failed", Result = Result.Failure }
                    : new GenericResponse() { Description = "Start record received", Result = Result.Ok };
            }

            return new GenericResponse { Description = "Start record failed", Result = Result.Failure };
        }


        /// <summary>
        /// Same flow as StartRecord, using the stop-recording callback.
        /// </summary>
        public override async Task<GenericResponse> StopRecord(StopUserRecordRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();

            Logger.ZLogInformation($"## AbsServer: Stopped recording received! (Name: {request.UserId})");

            var completionSource = new UniTaskCompletionSource<bool>();
            _server.OnStopSetUserRecordingStateRequest?.Invoke(completionSource, request.UserId);

            var cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfterSlim(1000);

            var (isCanceled, b) = await completionSource.Task.AttachExternalCancellation(cancellationTokenSource.Token)
                                                        .SuppressCancellationThrow();

            if (!isCanceled && completionSource.Task.Status == UniTaskStatus.Succeeded)
            {
                return !b
                    ? new GenericResponse() { Description = "Stop record failed", Result = Result.Failure }
                    : new GenericResponse() { Description = "Stop record received", Result = Result.Ok };
            }


            return new GenericResponse { Description = "Stop record failed", Result = Result.Failure };
        }

        public override async Task<GenericResponse> ChangeUserName(ChangeUserNameRequest request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogInformation($"## AbsServer: Changing Name: {request.UserName}");
            // Returns Ok whether or not anyone handles the request.
            _server.OnChangeUserNameRequest?.Invoke(request);
            return new GenericResponse { Description = "Change name received", Result = Result.Ok };
        }

        public override async Task<GenericResponse> UpdateUserStatus(UserStatus request, ServerCallContext context)
        {
            await UniTask.SwitchToMainThread();
            Logger.ZLogTrace($"## AbsServer: UpdateUserStatus Request Received");
            // Returns Ok whether or not anyone handles the status.
            _server.OnUserStatusReceived?.Invoke(request);
            return new GenericResponse { Description = "Status Received", Result = Result.Ok };
        }
    }
}
