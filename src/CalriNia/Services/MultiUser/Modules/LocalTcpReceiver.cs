/*
 * Runs a receive loop on its own thread over an existing NetworkConnection's TcpClient, turning
 * each length-prefixed frame into a ReliableInCommand and decoding it. Run keeps calling
 * ReceiveIncomingCommand until the thread manager reports exit. GetMessageBytes waits by polling
 * every 50 ms and calls CheckIfTcpClientIsConnected on each pass, so a dropped link shows up as a
 * DisconnectedException. Run turns that exception into a disconnected event, a thread stop and
 * cleared event handlers. Any other exception is logged and reported through OnFailed.
 */
using System;
using System.Threading;
using CalriNia.Services.MultiUser.Modules.Threading;
using System.Net.Sockets;

namespace CalriNia.Services.MultiUser.Modules
{
    /// <summary>
    /// A version of the TCP Receiver that actually does allow receiving from the same endpoint
    /// </summary>
    public class LocalTcpReceiver : ManagedTcpTransmissionClient
    {
        #region Private Members

        /// <summary>
        /// Must be set before Start, because TcpClient and the SenderId of every received command
        /// are both read from it.
        /// </summary>
        public NetworkConnection Connection;

        public override TcpClient TcpClient => Connection.TcpClient;

        public override string Name => "Local TcpReceiver";

        public LocalTcpReceiver(MultiUserService service) : base(service)
        {
        }

        #endregion Private Members

        #region Public Methods

        public override void Run()
        {
            try
            {
                OnStarted();
                while (!IsExited)
                {
                    ReceiveIncomingCommand();
                }

                DebugLog("ended successfully.");

                OnStopped();
            }
            catch (ThreadAbortException abortedException)
            {
                OnStopped();
            }
            catch (DisconnectedException disconnectedException)
            {
                Service.DebugLogWarning(Name + ": Disconnected. " + disconnectedException.Message);
                UpdateDisconnected();
            }
            catch (Exception e)
            {
                var msg = $"{Name} thread CRASHED!\n\n{e.GetType()}: {e.Message}\n" +
	                          $"{e.StackTrace}";
                Service.DebugLogWarning(msg);
                OnFailed(new FailedArgs(this, e));
            }
        }

        private void UpdateDisconnected()
        {
            DebugLogWarning("Disconnected. We lost connection.");
            // The Disconnected event is raised before ResetEvents clears the Stopped, Disconnected
            // and Failed handlers, so subscribers still hear about this loss but not about any
            // later one.
            OnDisconnected(new FailedArgs(this));
            ThreadManager.Stop();
            ResetEvents();
        }

        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// A frame is an int length prefix followed by that many payload bytes, the same layout
        /// SessionJoinResponse writes.
        /// </summary>
        private void ReceiveIncomingCommand()
        {
            var stream = TcpClient.GetStream();
            //Read packagesize (number of bytes this command contains)
            var lengthBytes = GetMessageBytes(SerializationProvider.SizeofINT, stream);
            var incomingMessageSize = SerializationProvider.ReadInt(ref lengthBytes);

            //Read byte array
            // This call will block until all requested bytes are read
            var bytes = GetMessageBytes(incomingMessageSize, stream);

            var cmd = new ReliableInCommand(Service)
            {
                SenderId = Connection.ConnectionId,
                Bytes = bytes
            };

            cmd.Decode();
        }

        /// <summary>
        /// Get a full message of the correct size from the stream
        /// </summary>
        /// <param name="messageLength"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        private ArraySegment<byte> GetMessageBytes(int messageLength, NetworkStream stream)
        {
            //Block until we have something to read
            //Until we actually have something to read we must not call Read!
            //Seems to be based on two conditions: stream.CanRead and stream.DataAvailable
            while (!stream.CanRead || !stream.DataAvailable)
            {
                CheckIfTcpClientIsConnected();

                Thread.Sleep(50);
            }

            ArraySegment<byte> bytes = new ArraySegment<byte>(new byte[messageLength]);
            // Read may return fewer bytes than asked for, so offset accumulates: for a 10-byte
            // message, a first Read of 4 leaves offset at 4 and the next Read asks for the
            // remaining 6.
            var offset = 0; //Track state of how many bytes of the message has been read
            while (offset < messageLength)
            {
                CheckIfTcpClientIsConnected();
                if (!stream.CanRead || !stream.DataAvailable)
                {
                    Thread.Sleep(50);
                    continue;
                }

                offset += stream.Read(bytes.Array, offset, messageLength - offset);
            }

            return bytes;
        }

        #endregion Private Methods
    }
}
