/*
 * Packs queued unreliable commands into as few Photon SYNC events as fit within MAX_UDP_PAYLOAD
 * bytes. Each event starts with the unreliable send-type tag and the local connection id, followed
 * by length-prefixed commands. When the next command would overflow, the current event is raised
 * and a fresh one begun. A command too large for any event is rewrapped as a ReliableOutCommand
 * and handed to TransmissionModule. Callers enqueue through Send, and the runnable loop drains the
 * queue.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using CalriNia.Services.MultiUser.Modules.Threading;
using Photon.Pun;
using SendOptions = ExitGames.Client.Photon.SendOptions;

namespace CalriNia.Services.MultiUser.Photon
{
    public class UnreliableBufferedPhotonSender : ManagedResetRunnable
    {
        public override string Name => "Unreliable Buffered Photon Sender";

        /// <summary>
        /// Must be set before an oversized command arrives; PhotonTransmissionModule sets it when
        /// it creates this sender. If it is unset, SendReliable throws; SendNextMessage catches
        /// that and logs it, and the command is dropped.
        /// </summary>
        public PhotonTransmissionModule TransmissionModule;
        
        private readonly SendOptions _unreliableSendOptions = new SendOptions
        {
            DeliveryMode = DeliveryMode.UnreliableUnsequenced,
            Reliability = false,
        };

        private readonly byte[] _unreliableMessageType;
        private byte[] _ownIdBytes;

        private readonly ConcurrentQueue<BaseOutCommand> _commandBuffer = new ConcurrentQueue<BaseOutCommand>();

        public UnreliableBufferedPhotonSender(MultiUserService service) : base(service)
        {
            _unreliableMessageType = SerializationProvider.ToBytes(SendType.Unreliable);
        }

        public override async void Run()
        {
            try
            {
                // The local id is serialized once when the loop starts, so every event from this
                // run carries the connection id as it was at that moment.
                _ownIdBytes = SerializationProvider.ToBytes(Service.LocalConnectionId);
                OnStarted();
                while (!IsExited)
                {
                    if (IsWaiting)
                    {
                        await Task.Delay(200);
                        continue;
                    }

                    if (IsExited)
                    {
                        break;
                    }

                    var nextMessage = GetNextMessage();
                    if (nextMessage == null)
                    {
                        continue;
                    }

                    ByteBuffer buffer = CreateSyncEventContent();

                    // All commands queued at this point go into the same buffer, which
                    // SendNextMessage may flush several times. The last partial batch is raised
                    // below.
                    do
                    {
                        SendNextMessage(nextMessage, buffer);
                        nextMessage = GetNextMessage();
                    } while (nextMessage != null);

                    // The final batch is raised only while in a room; otherwise it is discarded
                    // along with the buffer.
                    if (PhotonNetwork.InRoom)
                    {
                        PhotonNetwork.RaiseEvent(PhotonTransmissionModule.SYNC, buffer.ToArray(), null,
                            _unreliableSendOptions);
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
                OnFailed(new FailedArgs(this, e));
            }
        }

        /// <summary>
        /// This header must match PhotonTransmissionReceiver, which reads the send type first and
        /// then the sender id.
        /// </summary>
        private ByteBuffer CreateSyncEventContent()
        {
            var buffer = new ByteBuffer(PhotonTransmissionModule.MAX_UDP_PAYLOAD);
            buffer.Insert(_unreliableMessageType);
            buffer.Insert(_ownIdBytes);
            return buffer;
        }

        private void SendNextMessage(BaseOutCommand nextMessage, ByteBuffer syncEventContent)
        {
            if (nextMessage == null)
            {
                return;
            }

            try
            {
                // The space a command needs is nextMessage.Bytes.Offset plus one integer for its
                // length prefix. For example, with a SizeofINT of 4 and an Offset of 300, length
                // is 304. If 750 bytes are already written, 1054 exceeds the capacity of 1000, so
                // the event is raised, cleared and given a new header first. A length above the
                // capacity on its own goes reliable instead.
                int length = nextMessage.Bytes.Offset + SerializationProvider.SizeofINT;
                if (length > syncEventContent.Capacity)
                {
                    SendReliable(nextMessage);
                    return;
                }

                if (length + syncEventContent.Offset > syncEventContent.Capacity)
                {
                    PhotonNetwork.RaiseEvent(PhotonTransmissionModule.SYNC, syncEventContent.ToArray(), null,
                        _unreliableSendOptions);
                    syncEventContent.Clear();
                    syncEventContent.Insert(_unreliableMessageType);
                    syncEventContent.Insert(_ownIdBytes);
                }

                // The prefix carries the same Offset value that was used for the size check.
                byte[] len = SerializationProvider.ToBytes(nextMessage.Bytes.Offset);
                syncEventContent.Insert(len);
                syncEventContent.Insert(nextMessage.Bytes);
            }
            catch (ThreadAbortException )
            {
                throw;
            }
            catch (Exception e)
            {
                // Other failures are logged as warnings and only this command is lost; the loop
                // continues with the next one.
                string msg = "Exception while buffering UDP message: " +
                             $"{e.GetType()} - {e.Message}\n{e.StackTrace}";
                Service.DebugLogWarning(msg);
            }
        }

        private void SendReliable(BaseOutCommand nextMessage)
        {
            const string msg = "Attention! Unreliable message exceeded maximum size! Using reliable sender instead!";
            DebugLogWarning(msg);
            var reliableMessage = new ReliableOutCommand(nextMessage);

            TransmissionModule.AddReliableMessage(reliableMessage);
        }

        private BaseOutCommand GetNextMessage()
        {
            if (_commandBuffer.TryDequeue(out var nextMessage))
            {
                return nextMessage;
            }

            return null;
        }

        public override void Reset()
        {
            _commandBuffer.Clear();
            ResetHandle();
            base.Reset();
        }

        public void Send(BaseOutCommand command)
        {
            _commandBuffer.Enqueue(command);
            SetHandle();
        }

        /// <summary>
        /// Only signals the loop; anything still queued is drained and sent on its next pass.
        /// </summary>
        public void SendRemainingMessages()
        {
            SetHandle();
        }
    }
}
