/*
 * Batches unreliable commands into one UDP datagram per receiver connection and sends the batches
 * on a background loop. AddCommand only enqueues. Nothing is sent until SendRemainingUdpBuffers
 * opens the handle, and from then on the loop polls every 200 ms until Reset. Each busy pass
 * drains the queue and appends every command to the UdpMessage of each of its receivers. It then
 * sends each connection that received data one datagram and gives it a fresh 1480-byte buffer.
 * Commands too large for a datagram are handed to the session handler to go over TCP instead.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using JetBrains.Annotations;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public class LocalUdpSender : ManagedResetRunnable
    {
        public override string Name => "Persistent Buffered Udp Sender";

        [CanBeNull]
        private LocalSessionHandler _localSessionHandler =>
            Service.LocalSubServices.SessionHandler as LocalSessionHandler;

        private NetworkConnectionRegistry _networkConnectionRegistry => Service.NetworkConnectionRegistry;

        private readonly ConcurrentQueue<BaseOutCommand> _udpCommandBuffer = new();
        /// <summary>
        /// Holds the distinct connections that got data during the current pass. It is cleared at
        /// the start of each pass and again after sending, so batches never carry over.
        /// </summary>
        private readonly List<NetworkConnection> _receiverConnections = new();

        public LocalUdpSender(MultiUserService service) : base(service)
        {
        }

        public override async void Run()
        {
            try
            {
                OnStarted();

                // The loop also ends when the service shuts down, not only when it is exited.
                while (!IsExited && !Service.IsShutDown)
                {
                    if (IsWaiting)
                    {
                        await Task.Delay(200);
                        continue;
                    }

                    _receiverConnections.Clear();
                    if (HasPendingCommands())
                    {
                        while (HasPendingCommands())
                        {
                            var unreliableCommand = GetNextCommand();
                            if (unreliableCommand == null)
                            {
                                continue;
                            }

                            // Sanity check
                            // The size of the message still exceeds the maximum and causes problems after the last step.
                            // Therefore, the message is sent via SendReliable
                            if (unreliableCommand.Bytes.Offset + SerializationProvider.SizeofINT > 1480)
                            {
                                Service.DebugLogWarning("Attention! UDP message exceeded maximal size! " +
                                                        "Using TCP instead!");
                                var reliableMessage = new ReliableOutCommand(unreliableCommand);
                                _localSessionHandler.SendReliable(reliableMessage);
                                continue;
                            }

                            // The command is appended to every receiver it names, one after
                            // another. Unknown receiver ids are logged and skipped.
                            foreach (var receiverId in unreliableCommand.ReceiverIds)
                            {
                                NetworkConnection receiverConnection;
                                //Get the connection of this receiver
                                if (!_networkConnectionRegistry.TryGetPersistentConnectionById(receiverId, out receiverConnection))
                                {
                                    var logMessage = $"Couldn't find connection for {receiverId} -> skipped";
                                    Service.DebugLogWarning(logMessage);
                                    continue;
                                }

                                // Appends the command to the connection's pending UdpMessage
                                // rather than sending it right away.
                                await receiverConnection.AddCommand(unreliableCommand);
                                
                                if (!_receiverConnections.Contains(receiverConnection))
                                {
                                    _receiverConnections.Add(receiverConnection);
                                }

                                receiverConnection = null;
                            }
                        }

                        // Actually send queued messages in one paket
                        var activeReceiverConnections = _receiverConnections.Where(
                            receiverConn => receiverConn.UdpMessage.Offset > 0);
                        //send the queued udp message to each client
                        foreach (var activeReceiverConnection in activeReceiverConnections)
                        {
                            var receiverConnection = activeReceiverConnection;
                            var udpMessage = receiverConnection.UdpMessage;
                            await _localSessionHandler.SendUdpPackage(udpMessage,
                                receiverConnection.RemoteEndPoint);
                            // Each connection gets a new empty buffer after its batch is sent, so
                            // the next pass starts from zero.
                            receiverConnection.UdpMessage = new ByteBuffer(1480);
                        }
                        _receiverConnections.Clear();
                    }
                    else
                    {
                        await Task.Delay(200);
                    }
                }

                OnStopped();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // On a thread abort the handle is opened before the runnable reports that it
                // stopped.
                SetHandle();
                OnStopped();
            }
            catch (Exception e)
            {
                OnFailed(new FailedArgs(this, e));
            }
        }

        private void ResetUdpBuffer()
        {
            BaseOutCommand command;
            // Drains the queue, throwing away every pending command, then closes the handle so the
            // loop waits again.
            while (_udpCommandBuffer.Count > 0)
            {
                _udpCommandBuffer.TryDequeue(out command);
            }

            ResetHandle();
        }

        public void AddCommand(BaseOutCommand command)
        {
            _udpCommandBuffer.Enqueue(command);
        }

        /// <summary>
        /// This is the only member of this class that opens the handle; without calling it, added
        /// commands stay queued.
        /// </summary>
        public void SendRemainingUdpBuffers()
        {
            SetHandle();
        }

        private bool HasPendingCommands()
        {
            return _udpCommandBuffer.Count > 0;
        }

        private BaseOutCommand GetNextCommand()
        {
            _udpCommandBuffer.TryDequeue(out var command);
            return command;
        }

        public override void Reset()
        {
            // Clears pending commands and closes the handle before the base reset runs.
            ResetUdpBuffer();
            base.Reset();
        }
    }
}
