/*
 * Serves one accepted TCP connection on its own thread. The loop writes at most one queued
 * response and then blocks reading one line from the client. Each line is deserialized as a
 * ClientRequestMessage and raised through ReceivedClientMessage. Other threads add responses
 * through SendResponseToClient into a concurrent queue. Because ReadLine blocks, a queued response
 * is written only after the client's next line arrives. The loop ends on a stopped server, a
 * closed stream, an undecodable line or an IOException. The handler then asks the server to
 * disconnect it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils.Server
{
    public class CommandLineClientHandler
    {
        public ClientMessageHandler ReceivedClientMessage;
        public ConnectionHandlerDelegate ConnectionToServerEstablished;

        public int Id;
        /// <summary>
        /// Starts as the "no port" value from LauncherSettings.
        /// </summary>
        public int SignalingPort = LauncherSettings.INVALID_PORT;
        public TcpClient Client;  //for each connected client
        public CommandLineTcpServer Server;

        public NetworkStream ClientStream;


        int _sendMessageCounter = 0;
        int _receiveMessageCounter = 0;

        int _lastReceivedMessageId;
        int _lastSentMessageId;
        bool _exitSignal = false;

        readonly ConcurrentQueue<ServerResponseMessage> _sendQueue = new ConcurrentQueue<ServerResponseMessage>();
        readonly ServerSerialization _messageSerializer = new ServerSerialization();

        private Thread _clientThread;

        public CommandLineClientHandler(TcpClient client, CommandLineTcpServer server)
        {
            Client = client;
            Server = server;
        }

        public void Start()
        {
            _clientThread = new Thread(OnClientConnected);
            // The managed thread id is a temporary Id. The server replaces it when a registration
            // message carries a numeric ClientId.
            Id = _clientThread.ManagedThreadId;
            _clientThread.Start();
        }

        public void ResetSignalingPort()
        {
            // Same value as LauncherSettings.INVALID_PORT.
            SignalingPort = int.MinValue;
        }

        void OnClientConnected()
        {
            TcpClient c = Client;
            if (c == null)
            {
                OnStatus("TCP client is null, stopping processing for this client");
                return;
            }
            
            // The stream is disposed when the loop returns, before DisconnectClient closes the
            // TcpClient.
            using (var ns = c.GetStream())
            {
                ClientStream = ns;
                OnConnectionToServerEstablished();
                StartMessageLoop();
            }

            // Runs on every loop exit, including exits caused by an IOException.
            Server.DisconnectClient(this);
        }

        public void SendResponseToClient(ServerResponseMessage msg)
        {
            _lastSentMessageId++;
            // Ids start at 1 for the first queued response and rise by one per message.
            msg.MessageId = _lastSentMessageId;

            _sendQueue.Enqueue(msg);
        }
        

        void StartMessageLoop()
        {
            if (ClientStream == null)
            {
                return;
            }

            NetworkStream clientStream = ClientStream;

            // Returns only when the stream can neither read nor write.
            if (!clientStream.CanRead && !clientStream.CanWrite)
            {
                return;
            }

            StreamReader serverReader = new StreamReader(clientStream);

            // AutoFlush sends each response line as soon as it is written.
            StreamWriter serverWriter = new StreamWriter(clientStream) {AutoFlush = true};

            using (serverWriter)
            using (serverReader)
            {
                // Becomes false once the server's ExitSignal is set, for example by Stop. This is
                // checked only between reads.
                while (Server.IsMessageLoopRunning)
                {
                    if (_exitSignal)
                    {
                        // Set by ReceiveMessageFromClient on a closed stream or a bad message.
                        return;
                    }

                    bool hasNewMessage = GetNextMessageToSend(out ServerResponseMessage msg);

                    try
                    {
                        if (hasNewMessage)
                        {
                            WriteMessageToClientStream(serverWriter, msg);
                        }

                        // Blocks until the client sends a full line or closes the connection.
                        ReceiveMessageFromClient(serverReader);

                    }
                    catch (IOException)
                    {
                        //client lost connection
                        return;
                    }
                }
            }
        }

        void WriteMessageToClientStream(StreamWriter serverWriter, ServerResponseMessage msg)
        {
            string msgString = _messageSerializer.Serialize(msg);
            // One serialized message per line. The client must split its input on line breaks.
            serverWriter.WriteLine(msgString);

            _sendMessageCounter++;
        }

        void ReceiveMessageFromClient(StreamReader serverReader)
        {
            string msgString = serverReader.ReadLine();
            ClientRequestMessage msg;
            try
            {
                // ReadLine returns null at end of stream, meaning the client closed its side.
                if (msgString == null)
                {
                    OnStatus("Client disconnected.");
                    _exitSignal = true;
                    return;
                }
                msg = _messageSerializer.Deserialize<ClientRequestMessage>(msgString);
            }
            catch (Exception)
            {
                // A line that does not deserialize ends this connection rather than being skipped.
                OnStatus(string.Format("Failed to deserialize client message. Client : {0}", Id));
                _exitSignal = true;
                return;
            }

            OnClientMessageReceived(msg);
        }

        bool GetNextMessageToSend(out ServerResponseMessage msg)
        {
            msg = null;
            // An empty queue returns false without trying to dequeue. Otherwise the TryDequeue
            // result decides.
            if (_sendQueue.Count == 0)
            {
                return false;
            }

            var hasNext = _sendQueue.TryDequeue(out ServerResponseMessage next);
            msg = next;

            return hasNext;
        }

        void OnConnectionToServerEstablished()
        {
            ConnectionToServerEstablished?.Invoke(this);
        }

        void OnClientMessageReceived(ClientRequestMessage msg)
        {
            // Records the client's own MessageId, which is not checked against earlier ones.
            _lastReceivedMessageId = msg.MessageId;
            _receiveMessageCounter++;

            ReceivedClientMessage?.Invoke(this, msg);
        }

        void OnStatus(string msg)
        {
            Server.OnStatus(msg);
        }
    }
}
