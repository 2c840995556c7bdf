/*
 * Sends reliable commands through Photon on a background runnable. Callers enqueue commands and
 * call SetHandle, and the loop dequeues each one in order. Each command is wrapped with a
 * send-type tag, the local connection id and the receiver id list, then raised as a reliable SYNC
 * event that PhotonTransmissionReceiver parses in the same order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using CalriNia.Services.MultiUser.Modules.Threading;
using Photon.Pun;
using Photon.Realtime;
using SendOptions = ExitGames.Client.Photon.SendOptions;
using Extensions = Photon.Realtime.Extensions;

namespace CalriNia.Services.MultiUser.Photon
{
    public class ReliablePhotonSender : ManagedResetRunnable
    {
        public override string Name => $"ReliableSender";

        private readonly SendOptions _reliableSendOptions = new SendOptions
        {
            DeliveryMode = DeliveryMode.Reliable,
            Reliability = true
        };

        private readonly byte[] _reliableMessageType;

        private readonly ConcurrentQueue<ReliableOutCommand> _messageBuffer =
            new ConcurrentQueue<ReliableOutCommand>();

        public ReliablePhotonSender(MultiUserService service) : base(service)
        {
            // The send-type tag never changes, so it is serialized once here rather than per
            // message.
            _reliableMessageType = ToBytes(SendType.Reliable);
        }

        public override async void Run()
        {
            try
            {
                while (!IsExited)
                {
                    bool hasMessage = HasReliableMessagesToSend();
                    // The loop sleeps only while waiting with an empty queue. Queued messages are
                    // sent even in the waiting state.
                    if (IsWaiting && !hasMessage)
                    {
                        await Task.Delay(200);
                        continue;
                    }

                    hasMessage = HasReliableMessagesToSend();
                    // Drains until the queue reports empty or a dequeue fails, sending each
                    // command in enqueue order.
                    while (hasMessage)
                    {
                        var nextMessage = GetNextReliableMessageToSend();
                        if (nextMessage == null)
                        {
                            hasMessage = false;
                        }
                        else
                        {
                            SendCommand(nextMessage);
                            hasMessage = HasReliableMessagesToSend();
                        }
                    }
                }

                DebugLog($" successfully stopped");
                OnStopped();
            }
            catch (ThreadAbortException )
            {
                DebugLog($" aborted");
                OnStopped();
                SetHandle();
            }
            catch (Exception e)
            {
                // Any other exception ends the loop. It marks the runnable stopped and logs type,
                // message and stack trace; commands still queued stay unsent.
                OnStopped();
                var msg = $"{Name} exception\n\n{e.GetType()}: {e.Message}\n{e.StackTrace}";
                Service.DebugLogError(msg);
            }
        }

        private void SendCommand(ReliableOutCommand messageData)
        {
            // The connection id is read for every message, so a changed LocalConnectionId shows up
            // in later sends. The parts are laid out as send type, sender id, receiver ids,
            // payload, which is exactly how the receiver reads them back.
            byte[] conIdBytes = ToBytes(Service.LocalConnectionId);
            byte[] receiverIdBytes = ToBytes(messageData.ReceiverIds);
            byte[] messageBytes = messageData.Bytes.ToArray();
            ByteBuffer eventContent = new ByteBuffer(
                _reliableMessageType,
                conIdBytes,
                receiverIdBytes,
                messageBytes
            );
            // No RaiseEventOptions are given, so Photon's default event options apply. Filtering
            // by receiver happens on the receiving side, against the embedded id list.
            PhotonNetwork.RaiseEvent(PhotonTransmissionModule.SYNC, eventContent.Array, null, _reliableSendOptions);
        }

        private bool HasReliableMessagesToSend()
        {
            return _messageBuffer.Count > 0;
        }

        private ReliableOutCommand GetNextReliableMessageToSend()
        {
            if (_messageBuffer.TryDequeue(out var bytes))
            {
                return bytes;
            }

            return null;
        }

        /// <summary>
        /// Drops every queued command without sending it.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            _messageBuffer.Clear();
        }

        public void SendReliable(ReliableOutCommand command)
        {
            _messageBuffer.Enqueue(command);
            SetHandle();
        }

        private byte[] ToBytes(int input)
        {
            return SerializationProvider.ToBytes(input);
        }

        private byte[] ToBytes(ICollection<int> input)
        {
            return SerializationProvider.ToBytes(input);
        }

        private byte[] ToBytes(Enum input)
        {
            return SerializationProvider.ToBytes(input);
        }
    }
}
