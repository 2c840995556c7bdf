/*
 * A gRPC service that lets launchers subscribe to a server stream of notification messages and
 * broadcasts each message to every subscriber. Subscribe writes a first message, registers a
 * per-launcher AbsRespStreamContainer in the shared dictionary keyed by launcher id, then awaits
 * that container's queue processing. SendMessage enqueues onto every registered container, and
 * Unsubscribe, or a removal callback handed to the container, takes entries out. Every access to
 * the dictionary goes through a lock on the dictionary itself, except in the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Connection.Abstract;
using Cysharp.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Launcher.Protocol;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Connection.AbsServer.ServiceImpl {
    [AbsLog]
    public class AbsLauncherCommServiceImpl : LauncherCommService.LauncherCommServiceBase {
        /// <summary>
        /// Any and all launchers, which currently clamor to be heard. (in a dictionary of related streaming handlers)
        /// </summary>
        private readonly Dictionary<LauncherId, AbsRespStreamContainer<MessageNotificationResponse>>
            _messageHandlers =
                new Dictionary<LauncherId, AbsRespStreamContainer<MessageNotificationResponse>>();

        /// <summary>
        /// Disposes whatever containers are still registered without taking the lock, then empties
        /// the dictionary.
        /// </summary>
        ~AbsLauncherCommServiceImpl() {
            foreach (var handler in _messageHandlers.Values) {
                handler.Dispose();
            }

            _messageHandlers.Clear();
        }

        public void SendMessage(_Absorber.Core.Network.Primatives.NetworkedMessageNotificationResponse message) {
            // Only LogType.Log maps to Info; every other LogType, such as Error or Exception, is
            // sent as Warning.
            SendMessage(new MessageNotificationResponse() {
                UserId = message.UserId,
                RoomId = message.RoomId
                , NotificationLevel = message.NotificationLevel == LogType.Log ? NotificationType.Info : NotificationType.Warning, Text = message.Text
            });
        }

        public void SendMessage(MessageNotificationResponse message) {
            // Puts the message into the Inbox for each of the launchers, which are subscribed to messages
            lock (_messageHandlers) {
                // Enumerating under the lock stops Subscribe or Unsubscribe from changing the
                // dictionary mid-loop, which would make the enumerator throw.
                foreach (var handler in _messageHandlers.Values) {
                    handler.EnqueueMessage(message);
                }
            }
        }


        public override async Task Subscribe(MessageSubscriptionRequest request,
            IServerStreamWriter<MessageNotificationResponse> responseStream,
            ServerCallContext context) {
            Logger.ZLogInformation($"## AbsServer: MessageSubscriptionRequest Received from {request.LauncherGuid}");
            try {
                var launcherGuid = request.LauncherGuid;

                // Must send an initial notification upon connect to make server stream with a client
                await responseStream.WriteAsync(new MessageNotificationResponse() {
                    NotificationLevel = NotificationType.Info, Text = "Got it!"
                });

                // This Creates and associates a sequential queue on this server for messages sent to this launcher
                var handler = new AbsRespStreamContainer<MessageNotificationResponse>(responseStream,
                    () => { lock (_messageHandlers) { _messageHandlers.Remove(launcherGuid); } });
                // Dictionary.Add throws if this launcher id is already registered; the catch below
                // logs it and the call ends.
                lock (_messageHandlers) { _messageHandlers.Add(launcherGuid, handler); }
                // Awaiting the queue keeps the RPC, and so the response stream, open. The server
                // stream ends when this returns.
                await handler.ProcessQueue();
            } catch (Exception e) {
                // Errors, including a failed first write, are logged rather than rethrown, so the
                // call completes without a gRPC error status.
                Logger.ZLogWarning($"{e}");
                // Thrown if the client does not stream
            }
        }

        public override Task<GenericResponse> Unsubscribe(MessageSubscriptionRequest request,
            ServerCallContext context) {
            lock (_messageHandlers) {
                if (_messageHandlers.TryGetValue(request.LauncherGuid, out var handler)) {
                    // The container is disposed before its entry is removed, both inside the same
                    // lock.
                    handler.Dispose();
                    _messageHandlers.Remove(request.LauncherGuid);
                    return Task.FromResult(new GenericResponse() {
                        Result = Result.Ok
                    });
                }
            }

            // Reached only when the id has no entry.
            return Task.FromResult(new GenericResponse() {
                Description = "Not subscribed", Result = Result.Error
            });
        }

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            // Replaces the lazy only if a logger was already made. A logger kept in a static from
            // an earlier play session is then not reused.
            if (_loggerLazy.IsValueCreated) {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AbsLauncherCommServiceImpl>());
            }
        }

        private static Lazy<ILogger> _loggerLazy =
            new Lazy<ILogger>(() => ZLog.GetLogger<AbsLauncherCommServiceImpl>());
    }
}
