/*
 * Carries server messages over UDP in Osproto packets. Incoming datagrams arrive on the sub port
 * on every local interface, and each datagram may hold several packets. Each packet becomes an
 * AbsorberMessage tagged with its topic and sender endpoint and is passed to the message callback.
 * Outgoing messages are rebuilt into packets and sent to the endpoint stored in their metadata, so
 * a reply goes back to the sender of the matching incoming packet. The request channel does
 * nothing. Init must run before the work methods and Dispose, which use the endpoints and sending
 * client it creates; the receive loop stops on the base class's cancellation flags.
 */
using Absorber.Protocol;
using _Absorber.Settings;
using Cysharp.Threading.Tasks;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.ServerConnection;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Networking;
using System.IO;
using MemoryStream = System.IO.MemoryStream;
using Sirenix.Serialization;
using ZLogger;

using System.Net;
using System.Net.Sockets;
using System.Threading;
using _Absorber.OsProto;

namespace _Absorber.Infrastructure.Managers.Connection.ServerConnection
{
    using Microsoft.Extensions.Logging;

    using MessageId = global::Absorber.Protocol.MessageId;

    [AbsLog]
    public class UDPServerConnection : ServerConnection
    {
        private IPEndPoint _msgInEndpoint;
        private IPEndPoint _msgOutEndpoint;
        private UdpClient _udpOutClient;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<UDPServerConnection>());

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<UDPServerConnection>());
            }
        }

        /// <summary>
        /// The base is disposed first, then the sending client; the receiving client lives inside
        /// MessageInWork and is released when its loop ends.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _udpOutClient.Dispose();
        }

        public override void Init(string host, string subPort, string reqPort, string[] topics,
                        Action<IServerConnection.AbsorberMessage> messageCallback, Action<IServerConnection.AbsorberResponce> responceCallback)
        {
            base.Init(host, subPort, reqPort, topics, messageCallback, responceCallback);

            // Both endpoints use subPort, and int.Parse throws FormatException if it is not a
            // number; reqPort is only passed on to the base.
            _msgInEndpoint = new IPEndPoint(IPAddress.Any, int.Parse(subPort));
            _msgOutEndpoint = new IPEndPoint(IPAddress.Parse(host), int.Parse(subPort));

            _udpOutClient = new UdpClient();
            // The timeout is in milliseconds, here 5000.
            _udpOutClient.Client.SendTimeout = 5000;
        }

        /// <summary>
        /// Static, so every instance shares one sequence; each outgoing packet takes the current
        /// value and then increments it.
        /// </summary>
        static int _counter = 0;

        protected override Task MessageInWork()
        {
            // Task.Run unwraps the async lambda, so the returned task finishes when the receive
            // loop ends.
            return Task.Run(async () =>
            {
                bool firstMessage = true;
                // Binding to _msgInEndpoint holds the port for as long as the loop runs; the using
                // block frees it when the loop exits.
                using (UdpClient client = new UdpClient(_msgInEndpoint))
                {
                    // A socket error ends the loop for good; it is logged and no further packets
                    // are received until this work is started again.
                    while (!_clientCancelled && !tokenSource.Token.IsCancellationRequested)
                    {
                        try
                        {
                            (byte[] Item1, IPEndPoint Item2) received = default;
                            // Disposing the linked source after each receive drops the
                            // cancellation callback registered on it, so callbacks do not pile up
                            // on the long-lived token.
                            using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(tokenSource.Token))

                            {
                                received = await ReceiveAsyncWithCancellation(client, linkedTokenSource.Token);
                            }

                            // Logged once per run of this work, and switched to the main thread
                            // before logging.
                            if (firstMessage)
                            {
                                firstMessage = false;
                                UniTask.Void(async () =>
                                {
                                    await UniTask.SwitchToMainThread();
                                    Logger.ZLogDebug($"UDP Port received its first message");
                                });
                            }

                            MessageInProcess(received);
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                        catch (ObjectDisposedException)
                        {
                            return;
                        }
                        catch (SocketException e)
                        {
                            UniTask.Void(async () =>
                            {
                                await UniTask.SwitchToMainThread();
                                Logger.ZLogError($"{e}");
                            });
                            return;
                        }
                        catch (Exception e)
                        {
                            // Any other error, such as a malformed packet from MessageInProcess,
                            // is logged and the loop waits for the next datagram.
                            UniTask.Void(async () =>
                            {
                                await UniTask.SwitchToMainThread();
                                Logger.ZLogError($"{e}");
                            });
                            continue;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Races the receive against a completion source that the token cancels. If the receive
        /// wins, its buffer and sender are copied into the source; if the token wins, awaiting the
        /// source throws TaskCanceledException, which the loop catches as
        /// OperationCanceledException. A receive still pending after cancellation ends when the
        /// client is disposed.
        /// </summary>
        private async Task<(byte[], IPEndPoint)> ReceiveAsyncWithCancellation(UdpClient client, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<(byte[], IPEndPoint)>();

            // If the token is already cancelled, the callback runs at once and the race is decided
            // before the receive starts.
            token.Register(() => tcs.TrySetCanceled());

            var receiveTask = client.ReceiveAsync();

            var completedTask = await Task.WhenAny(receiveTask, tcs.Task);
            if (completedTask == receiveTask)
            {
                var result = await receiveTask;
                // TrySetResult loses to an earlier cancel, so a datagram that arrives just as the
                // token fires is dropped.
                tcs.TrySetResult((result.Buffer, result.RemoteEndPoint));
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Parse reads packets one after another from the same stream. A datagram holding two
        /// packets gives two callbacks, and the third Parse, returning null, ends the loop.
        /// </summary>
        private void MessageInProcess((byte[], IPEndPoint) data)
        {
            using (var ms = new MemoryStream(data.Item1))
            {
                while (true)
                {
                    var msg = OsprotoProtocol.Parse(ms);
                    if (msg == null) break;

                    ProcessOsprotoPacket(data.Item2, msg);
                }
            }
        }

        private void ProcessOsprotoPacket(IPEndPoint endpoint, OsprotoPacket parsed)
        {
            MessageId messageId = parsed.MessageId;

            // For CollectorId 3 and SensorId 12 this gives "3:12", which MessageOutWork splits
            // again to recover 12.
            string deviceId = parsed.CollectorId.ToString() + ":" + parsed.SensorId.ToString();

            byte[] serialized = parsed.Message;
            byte collectorId = parsed.CollectorId;
            // The nested metadata initializer sets entries on the dictionary the message already
            // holds; it does not create one.
            IServerConnection.AbsorberMessage deserialized = new IServerConnection.AbsorberMessage()
            {
                collectorId = collectorId,
                deviceId = deviceId,
                serializedMessage = serialized,
                metadata =
                {
                    ["topic"] = messageId,
                    ["endpoint"] = endpoint
                }
            };

            messageInCallback.Invoke(deserialized);
        }

        protected override Task MessageOutWork(IServerConnection.AbsorberMessage msg, CancellationToken token)
        {
            // StartNew does not unwrap the async lambda, so the returned task finishes when the
            // lambda reaches its first await, not when the send ends; send errors are handled
            // inside. The token only keeps the lambda from starting.
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    // deviceId has the form "collector:sensor"; the part after the colon is parsed,
                    // and a bare number is parsed whole.
                    ushort.TryParse(msg.deviceId?.Substring(msg.deviceId.IndexOf(':') + 1), out var sensorId);
                    // A null or unparsable deviceId leaves sensorId at 0, and the topic entry must
                    // hold a MessageId or the cast throws.
                    byte[] built = OsprotoProtocol.Build(new OsprotoPacket(msg.collectorId, sensorId, _counter++, (MessageId)msg.metadata["topic"], msg.serializedMessage));
                    // Only messages whose metadata came from ProcessOsprotoPacket carry an
                    // IPEndPoint here; any other value becomes null.
                    IPEndPoint endpoint = msg.metadata["endpoint"] as IPEndPoint;
                    await _udpOutClient.SendAsync(built, built.Length, endpoint);
                    return;
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException e)
                {
                    Logger.ZLogError($"{e}");
                    return;
                }
                catch (Exception e)
                {
                    Logger.ZLogError($"{e}");
                    return;
                }
            }, token);
        }

        /// <summary>
        /// UDP has no request and response channel here, so this finishes at once.
        /// </summary>
        protected override Task RequestWork()
        {
            return Task.CompletedTask;
        }
    }
}
