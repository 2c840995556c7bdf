/*
 * Decodes SYNC event payloads on its own runnable. Photon callbacks push raw segments into a
 * concurrent queue, and the loop drains it, reading a send type and a sender id from each.
 * Reliable payloads carry a receiver id list and are decoded only on clients named in it.
 * Unreliable payloads hold a bundle of commands that is decoded in one call.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using CalriNia.Services.MultiUser.Modules.Threading;
using Photon.Realtime;

namespace CalriNia.Services.MultiUser.Photon
{
    public class PhotonTransmissionReceiver : ManagedResetRunnable
    {
        public override string Name => $"Photon Transmission Receiver";

        private readonly ConcurrentQueue<ArraySegment<byte>> _receivedDataQueue =
            new ConcurrentQueue<ArraySegment<byte>>();

        public PhotonTransmissionReceiver(MultiUserService service) : base(service)
        {
        }

        public override async void Run()
        {
            try
            {
                OnStarted();
                // While waiting, the loop sleeps 200 ms per round; otherwise it empties the queue
                // before checking again.
                while (!IsExited)
                {
                    if (IsWaiting)
                    {
                        await Task.Delay(200);
                        continue;
                    }

                    while (HasReceivedCommand())
                    {
                        ArraySegment<byte> bytes = GetNextReceivedCommand();
                        if (bytes.Count == 0)
                        {
                            // An empty segment, which GetNextReceivedCommand returns when the
                            // dequeue failed, ends this drain pass.
                            break;
                        }

                        ParseMessage(bytes);
                    }
                }

                OnStopped();
            }
            catch (ThreadAbortException )
            {
                SetHandle();
            }
            catch (Exception e)
            {
                // Any exception from parsing, including an unknown send type, leaves the loop and
                // is reported through OnFailed, so the receiver stops processing.
                OnFailed(new FailedArgs(this, e));
            }
        }

        private void ParseMessage(ArraySegment<byte> byteMsg)
        {
            // Reading through ref advances byteMsg. The order here (send type, then sender id)
            // must therefore match what both senders write first.
            var sendType = SerializationProvider.ReadEnum<SendType>(ref byteMsg);
            var senderId = SerializationProvider.ReadInt(ref byteMsg);

            switch (sendType)
            {
                case SendType.Reliable:
                    var reliableMessage = new ReliablePhotonInCommand(Service)
                    {
                        Bytes = byteMsg,
                        SenderId = senderId
                    };

                    // ReadIntArray advances reliableMessage.Bytes past the receiver list, so
                    // Decode sees only the command payload. For example, a list of {2, 5} read on
                    // local id 3 leaves the message undecoded.
                    if (SerializationProvider.ReadIntArray(ref reliableMessage.Bytes).Contains(Service.LocalConnectionId))
                    {
                        reliableMessage.Decode();
                    }

                    break;

                case SendType.Unreliable:
                    var unreliableMessage = new BaseInCommand(Service)
                    {
                        Bytes = byteMsg,
                        SenderId = senderId
                    };

                    unreliableMessage.DecodeCommandBundle();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void AddReceivedData(ArraySegment<byte> bytes)
        {
            _receivedDataQueue.Enqueue(bytes);
            SetHandle();
        }

        private bool HasReceivedCommand()
        {
            return _receivedDataQueue.Count > 0;
        }

        private ArraySegment<byte> GetNextReceivedCommand()
        {
            if (_receivedDataQueue.TryDequeue(out var data))
            {
                return data;
            }

            return new ArraySegment<byte>();
        }

        public override void Reset()
        {
            _receivedDataQueue.Clear();
            ResetHandle();
            base.Reset();
        }
    }
}
