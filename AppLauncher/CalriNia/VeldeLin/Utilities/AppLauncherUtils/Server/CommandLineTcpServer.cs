/*
 * Listens for local TCP clients and starts one CommandLineClientHandler thread for each. Start
 * parses the address and creates the listener. The accept thread then starts listening, signals
 * readiness once, and polls for pending connections until ExitSignal is set. Client handlers
 * report messages back here. Each message is routed by type to the matching public delegate or
 * event. All callbacks and status output run under one static lock, so subscribers run while that
 * lock is held. Stop sets the exit flag, stops the listener and waits briefly for the accept
 * thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CalriNia.VeldeLin.Utilities.AppLauncherUtils.Debug;


namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils.Server
{
    public class CommandLineTcpServer
    {
        private TcpListener _tcpListener;
        private Thread _thread;
        private volatile bool _exitSignal;
        public ServerSettings Settings;

        public event Action<CommandLineClientHandler, ClientRequestMessage> ClientHasRegistered;

        protected readonly ConnectionHandlerDelegate ConnectionEstablished;
        protected readonly MessageDelegate ServerStatusMessage;

        private bool _isServerReadyForClientRequests;

        public ClientRegisteredDelegate ClientRequestedServerShutdown;
        public ClientFocusedDelegate ClientHasSentFocus;
        public ClientDisconnectedDelegate ClientDisconnected;
        public bool ExitSignal
        {
            get => _exitSignal;
            set => _exitSignal = value;
        }

        public ServerOnlineDelegate ServerReadyToAcceptClientsDelegate;

        public CommandLineTcpServer(ServerSettings settings)
        {
            Settings = settings;
            ServerStatusMessage = settings.ServerStatusDelegate;
            ConnectionEstablished = settings.ConnectionEstablishedDelegate;
        }

        protected string ServerIp
        {
            get => Settings.ServerIp;
        }

        protected int ServerPort
        {
            get => Settings.ServerPort;
        }

        public ServerHost ServerHost => Settings.Host;

        public bool IsMessageLoopRunning
        {
            get { return !ExitSignal; }
        }
        

        /// <summary>
        /// Static, so it is shared by every server instance in the process. Monitor is reentrant,
        /// so the nested locks below (for example OnStatus inside message routing) do not block the
        /// same thread.
        /// </summary>
        private static readonly object _lockObj = new object();

        public void Start()
        {
            // IPAddress.Parse throws on a malformed ServerIp, before any thread starts.
            IPAddress ipAd = IPAddress.Parse(ServerIp);

            /* Initializes the Listener */
            _tcpListener = new TcpListener(ipAd, ServerPort);


            // At this point the listener is created but not listening. _tcpListener.Start runs on
            // the accept thread.
            OnStatus(string.Format("Started server on port {0}", ServerPort));

            _thread = new Thread(AcceptClientConnections);
            _thread.Start();
        }

        public void Stop()
        {
            OnStatus("Command Line Tcp Server was stopped.");
            _exitSignal = true;


            // The listener is stopped only when no connection is waiting.
            if (!_tcpListener.Pending())
            {
                OnStatus("no pending listener.");
                _tcpListener.Stop();
            }

            // Waits at most 1000 ms. The accept loop sleeps 500 ms between polls, so it normally
            // sees ExitSignal within that time.
            _thread.Join(1000);
            OnStatus("joined server thread.");

        }

        public void DisconnectClient(CommandLineClientHandler client)
        {
            lock (_lockObj)
            {
                // Handlers without a TcpClient are ignored, so no disconnect event fires for them.
                if (client == null || client.Client == null)
                {
                    return;
                }

                OnClientDisconnected(client);
                client.Client.Close();
            }
        }

        

        private void AcceptClientConnections()
        {
            //start command args tcp listener
            _tcpListener.Start();
            
            //accepting unknown amount of clients
            while (!ExitSignal)
            {
                // Fires once, on the first pass after the listener has started, so subscribers can
                // connect from then on.
                if (!_isServerReadyForClientRequests)
                {
                    _isServerReadyForClientRequests = true;
                    OnServerReadyToAcceptClientRequests();
                }

                // Polling instead of a blocking AcceptTcpClient lets the loop check ExitSignal at
                // least every 500 ms.
                if (!_tcpListener.Pending())
                {
                    Thread.Sleep(500);
                    continue;
                }

                TcpClient client = _tcpListener.AcceptTcpClient();

                OnStatus("New client connection accepted.");


                var newClientHandler = new CommandLineClientHandler(client, this);

                // Handlers are subscribed before Start, so the handler thread cannot raise an
                // event before anyone is listening.
                newClientHandler.ReceivedClientMessage += ClientHandler_ReceivedClientMessage;
                newClientHandler.ConnectionToServerEstablished += ClientHandler_ConnectionToServerEstablished;
                newClientHandler.Start();
            }
        }

        void ClientHandler_ReceivedClientMessage(CommandLineClientHandler clientHandler, ClientRequestMessage msg)
        {
            lock (_lockObj)
            {
                if (msg.Type == ClientRequestType.Registration)
                {
                    // A non-numeric ClientId leaves the handler's thread-id Id in place. The
                    // registration event is still raised.
                    if (int.TryParse(msg.ClientId, out int clientID))
                    {
                        clientHandler.Id = clientID;
                    }

                    OnClientRegistered(clientHandler, msg);
                }
                else if (msg.Type == ClientRequestType.Focus)
                {
                    OnClientReceivedFocus(clientHandler);
                }
                else if (msg.Type == ClientRequestType.ServerShutdown)
                {
                    OnClientRequestedServerShutdown(clientHandler, msg);
                }
                else if (msg.Type == ClientRequestType.Test)
                {
                    // Message types other than these four are dropped without notice.
                    OnStatus("Received test message: " + msg.Content);
                }
            }

        }
        

        private void OnServerReadyToAcceptClientRequests()
        {
            OnStatus("Server ready to accept clients.");
            ServerReadyToAcceptClientsDelegate?.Invoke();
        }

        private void OnClientRequestedServerShutdown(CommandLineClientHandler clientHandler, ClientRequestMessage msg)
        {
            OnStatus("Client requested server shutdown.");
            ClientRequestedServerShutdown?.Invoke(clientHandler);
        }

        private void OnClientRegistered(CommandLineClientHandler clientMessageHandler, ClientRequestMessage msg)
        {
            ClientHasRegistered?.Invoke(clientMessageHandler, msg);
        }

        private void OnClientReceivedFocus(CommandLineClientHandler clientHandler)
        {
            ClientHasSentFocus?.Invoke(clientHandler);
        }

        private void OnClientDisconnected(CommandLineClientHandler client)
        {
            lock (_lockObj)
            {
                ClientDisconnected?.Invoke(client);
            }
        }

        public void ClientHandler_ConnectionToServerEstablished(CommandLineClientHandler clientHandler)
        {
            lock (_lockObj)
            {
                ConnectionEstablished?.Invoke(clientHandler);
            }
        }

        /// <summary>
        /// Called from the accept thread and from every handler thread. The lock makes status
        /// messages come out one at a time.
        /// </summary>
        public void OnStatus(string msg)
        {
            lock (_lockObj)
            {
                ServerStatusMessage?.Invoke(msg);
            }
        }
    }
}
