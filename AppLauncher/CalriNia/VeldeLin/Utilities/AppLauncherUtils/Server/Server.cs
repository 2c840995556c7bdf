/*
 * Runs a local TCP command-line server that tracks which clients have registered and which one
 * holds focus, and forwards command-line arguments to the focused client. ServerHost builds a
 * CommandLineTcpServer from its settings and subscribes to its events, which arrive on a
 * background thread. Those events update a dictionary of registered clients, a stack of earlier
 * focused clients and the current focus, all under one static lock. The first client to register
 * supplies the signaling port range, and each client registered through a registration message
 * gets a port from that range, released again on disconnect. When a client asks for shutdown or
 * the last client disconnects, a shutdown request is recorded for the owner to poll.
 */
using CalriNia.VeldeLin.Utilities.AppLauncherUtils.Debug;
using StandaloneRuntimeBroker.Server;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils.Server
{

    /// <summary>
    /// Callback shapes shared between ServerHost and the TCP server; most take the client handler
    /// that raised the event.
    /// </summary>
    public delegate void ConnectionHandlerDelegate(CommandLineClientHandler clientHandler);
    public delegate void ClientRegisteredDelegate(CommandLineClientHandler clientHandler);
    public delegate void ClientDisconnectedDelegate(CommandLineClientHandler clientHandler);
    public delegate void ClientMessageHandler(CommandLineClientHandler sender, ClientRequestMessage msg);
    public delegate void MessageDelegate(String message);
    public delegate void HostMessagesDelegate(string message);
    public delegate void ServerOnlineDelegate();
    public delegate void ClientFocusedDelegate(CommandLineClientHandler clientHandler);
    
    public class ServerHost
    {
      
        /// <summary>
        /// Used both as the TCP server's connection timeout and as the longest wait for a client
        /// process to become input-idle before it is brought to the front.
        /// </summary>
        private const int _DEFAULT_CONNECTION_TIMEOUT_MS = 500;

        public HostMessagesDelegate ReceivedServerStatusMessageDelegate;
        public ServerOnlineDelegate ServerReadyToAcceptClientsDelegate;
        private readonly CommandLineTcpServer _tcpServer;
        public ServerHostSettings Settings;
        /// <summary>
        /// Static, so one lock is shared by every ServerHost instance. OnStatus takes it again from
        /// code that already holds it; this works because C# lock is re-entrant on the same thread.
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Keyed by client Id, and a duplicate Id is never added twice. An empty dictionary is what
        /// marks the next registration as the first one.
        /// </summary>
        readonly ConcurrentDictionary<int, CommandLineClientHandler> _registeredClients = new ConcurrentDictionary<int, CommandLineClientHandler>();
        /// <summary>
        /// Earlier focused clients, most recent on top, so focus can fall back to them when the
        /// focused client disconnects. Entries can go stale; they are filtered when popped.
        /// </summary>
        readonly  ConcurrentStack<CommandLineClientHandler> _focusStack = new ConcurrentStack<CommandLineClientHandler>();
        private CommandLineClientHandler _focusedClient = null;
        ServerSerialization _serializer = new ServerSerialization();
        readonly PortRangeHandler _portHandler = new PortRangeHandler();
        /// <summary>
        /// Consumed once: sent to the first client that registers and then set to null.
        /// </summary>
        public String StartupCommandArgs;

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The TCP server must exist before RegisterServerDelegates subscribes to its events, so
        /// the two steps stay in this order.
        /// </summary>
        public ServerHost(ServerHostSettings settings)
        {
            Settings = settings;
            ServerSettings serverSettings = new ServerSettings()
            {
                ConnectionEstablishedDelegate = TcpServer_ConnectionEstablished,
                ServerStatusDelegate = Server_StatusMessageReceived,
                ServerIp = settings.ServerIp,
                ServerPort = settings.ServerPort,
                ConnectionTimeoutInMs = _DEFAULT_CONNECTION_TIMEOUT_MS,
                Host = this
            };
            _tcpServer = new CommandLineTcpServer(serverSettings);
            RegisterServerDelegates();
        }

        public bool IsServerReadyToAcceptClientRequests { get; private set; }
        public bool IsServerRunning => _tcpServer.IsMessageLoopRunning;
        public bool HasFocusedClient => _focusedClient != null;
        public bool HasRegisteredClients => _registeredClients.Count > 0;
        public int NumClients => _registeredClients.Count;
        public ActiveShutdownRequest ServerShutdownRequest { get; private set; }
        public bool HasShutdownRequest => ServerShutdownRequest != null;
        public bool HasStartupCommandArgs => !String.IsNullOrEmpty( StartupCommandArgs );

        public void Start()
        {
            // The port handler is started before the TCP server accepts connections. It is started
            // again, with the client-supplied range, when the first client registers.
            _portHandler.Start();
            _tcpServer.Start();
            OnStatus("Server started");
        }

        public void Stop()
        {
            OnStatus("Stopping server thread.");
            _tcpServer.Stop();
            OnStatus("Server thread has exited gracefully.");
        }

        /// <summary>
        /// The default of -1 means "any client", so HasRegisteredClient() is the same as
        /// HasRegisteredClients.
        /// </summary>
        public bool HasRegisteredClient( int clientId = -1)
        {
            if ( clientId == -1 ) {
                return _registeredClients.Count > 0;
            }
            return _registeredClients.Keys.Contains( clientId );
        }

        private void RegisterServerDelegates()
        {
            _tcpServer.ServerReadyToAcceptClientsDelegate += TcpServer_ServerIsReadyToAcceptClients;
            _tcpServer.ClientRequestedServerShutdown += TcpServer_ClientRequestedServerShutdown;
            _tcpServer.ClientHasRegistered += TcpServer_ClientHasRegistered;
            _tcpServer.ClientHasSentFocus += TcpServer_ClientHasSentFocus;
            _tcpServer.ClientDisconnected += TcpServer_ClientDisconnected;
        }

        /// <summary>
        /// Only moves focus away. Removal from the dictionary and port release happen in
        /// TcpServer_ClientDisconnected before this is called.
        /// </summary>
        private void RemoveDisconnectedClient( CommandLineClientHandler disconnectedClient )
        {
            lock ( _lockObj ) {
                if ( HasFocusedClient && _focusedClient.Id == disconnectedClient.Id ) {
                    // Get the last valid client if there is any.
                    _focusedClient = GetLastValidClientFromStack();
                }
            }
        }

        /// <summary>
        /// Pops until it finds a client that is still registered. Every stale entry above it is
        /// discarded. Example: stack [A, B, C] with C on top and C unregistered pops C, then
        /// returns B and leaves [A]. Returns null once the stack is empty.
        /// </summary>
        private CommandLineClientHandler GetLastValidClientFromStack()
        {
            while ( _focusStack.Count != 0 ) {
                CommandLineClientHandler top;
                _focusStack.TryPop( out top );
                if ( top != null && _registeredClients.ContainsKey( top.Id ) ) {
                    return top;
                }
            }

            return null;
        }

        public void SendCommandArgsToFocusedClient(string args)
        {
            if (_focusedClient == null) {
                OnStatus("Could not send args to client. No focused client found.");
                return;
            }

            try {
                // The Id is read once so the status message and the process lookup use the same
                // client. It is also passed as a process id, so client Ids are expected to be OS
                // process ids.
                int id = _focusedClient.Id;
                var responseMessage = ServerResponseMessage.CreateCommandLineResponse();
                responseMessage.Content = args;
                OnStatus($"Sending args to client {id} (had last focused).");
                _focusedClient?.SendResponseToClient(responseMessage);
                BringClientProcessToFront(id);
            }
            catch (Exception) {
                OnStatus("Failed to send args to client. Focused client disconnected.");
            }
        }

        private void SendAckToClient(CommandLineClientHandler client)
        {
            var ackMessage = ServerResponseMessage.CreateAckResponse();
            // The ack carries the assigned signaling port as decimal text.
            ackMessage.Content = client.SignalingPort.ToString();
            OnStatus($"Sending ack message to client {client.Id}, sigport: {client.SignalingPort}.");
            client.SendResponseToClient(ackMessage);
        }

        /*
         * The callbacks are called from background thread.
         */
        private void TcpServer_ServerIsReadyToAcceptClients()
        {
            IsServerReadyToAcceptClientRequests = true;
            OnServerIsReady();
        }

        private void TcpServer_ConnectionEstablished(CommandLineClientHandler clientHandler)
        {
        }

        /// <summary>
        /// Runs entirely under the lock, so the "is first client" check, the port assignment and
        /// the focus switch happen as one step.
        /// </summary>
        private void TcpServer_ClientHasRegistered(CommandLineClientHandler client, ClientRequestMessage msg)
        {
            var isFirstClient = false;
            lock ( _lockObj ) {
                // First client initializes the port range.
                if (!HasRegisteredClients) {
                    isFirstClient = true;
                    var data = _serializer.Deserialize<RegistrationContent>(msg.Content);
                    _portHandler.MinPort = data.MinSignalingPort;
                    _portHandler.MaxPort = data.MaxSignalingPort;
                    _portHandler.Start();
                }

                if ( !_registeredClients.ContainsKey( client.Id ) ) {
                    _registeredClients.TryAdd( client.Id, client );
                    // Assigned only when the Id is new, so a client that registers again keeps its
                    // existing port.
                    client.SignalingPort = _portHandler.TryGetNextPort();
                }

                SendAckToClient( client );
                // The previous focus is pushed only if it is still registered. Then the newly
                // registered client takes focus, and any pending shutdown request is cancelled.
                if ( HasFocusedClient ) {
                    MoveFocusClientToStack();
                }

                _focusedClient = client;
                ServerShutdownRequest = null;
                DebugWriteStatus();
                if ( isFirstClient && HasStartupCommandArgs ) {
                    SendCommandArgsToFocusedClient( StartupCommandArgs );
                    StartupCommandArgs = null;
                }
            }
        }

        /// <summary>
        /// Releases the port only if the client was actually in the dictionary. Focus fallback and
        /// the last-client check run either way.
        /// </summary>
        private void TcpServer_ClientDisconnected( CommandLineClientHandler client )
        {
            lock ( _lockObj ) {
                CommandLineClientHandler removedClient;
                if ( _registeredClients.TryRemove( client.Id, out removedClient ) ) {
                    _portHandler.ReleasePort( removedClient.SignalingPort );
                    removedClient.ResetSignalingPort();

                    OnStatus( $"Removed client {client.Id} from list." );
                }

                RemoveDisconnectedClient( client );
                DebugWriteStatus();

                if ( _registeredClients.Count == 0 ) {
                    ResetOnLastClientSaidBye( client );
                }
            }
        }

        /// <summary>
        /// The last client leaving is treated like a shutdown request from that client. Focus and
        /// the stack are cleared, so a later registration starts fresh.
        /// </summary>
        private void ResetOnLastClientSaidBye(CommandLineClientHandler client)
        {
            ServerShutdownRequest = new ActiveShutdownRequest()
            {
                ClientId = client.Id,
                IsShutdownRequested = true
            };
            _focusedClient = null;
            _focusStack.Clear();
        }

        /// <summary>
        /// A client can take focus without registering first. It is added to the dictionary here
        /// without a signaling port, so a later registration keeps it without one.
        /// </summary>
        private void TcpServer_ClientHasSentFocus( CommandLineClientHandler newFocusedClient )
        {
            var prevClientId = -1;
            lock ( _lockObj ) {
                if ( !_registeredClients.ContainsKey( newFocusedClient.Id ) ) {
                    _registeredClients.TryAdd( newFocusedClient.Id, newFocusedClient );
                }

                if ( HasFocusedClient ) {
                    prevClientId = _focusedClient.Id;
                    if ( _registeredClients.ContainsKey( _focusedClient.Id ) ) {
                        // Only save the old focused client if it has registered.
                        PutOldFocusedClientOnStack( newFocusedClient );
                    }
                }

                _focusedClient = newFocusedClient;

                // prevClientId stays -1 when nothing was focused, so the first focus always logs.
                if ( prevClientId != _focusedClient.Id ) {
                    // Make sure only write when the list has changed.
                    DebugWriteStatus();
                }
            }
        }

        /// <summary>
        /// Avoids pushing the same client twice in a row. Example: the stack top is A and A is
        /// focused; when B takes focus, A is not pushed again. A failed peek or a null top also
        /// skips the push.
        /// </summary>
        private void PutOldFocusedClientOnStack(CommandLineClientHandler newFocusedClient)
        {
            if ( _focusStack.Count > 0 ) {
                CommandLineClientHandler top;
                if ( _focusStack.TryPeek( out top ) && top != null && top.Id != _focusedClient.Id ) {
                    // Only if the last focused client isn't the one from the top of the stack.
                    _focusStack.Push( _focusedClient ); // Save the old client on the focus stack.
                }
            }
            else {
                _focusStack.Push( _focusedClient ); // Save the old client on the focus stack.
            }
        }

        private void TcpServer_ClientRequestedServerShutdown( CommandLineClientHandler client )
        {
            ActiveShutdownRequest request = new ActiveShutdownRequest()
        {
                IsShutdownRequested = true,
                ClientId = client.Id
            };
            ServerShutdownRequest = request;
        }

        /// <summary>
        /// Unlike PutOldFocusedClientOnStack, this does not check the stack top, so consecutive
        /// duplicates are possible here. GetLastValidClientFromStack tolerates them.
        /// </summary>
        private void MoveFocusClientToStack()
        {
            if ( _registeredClients.ContainsKey( _focusedClient.Id ) ) {
                // Only save the old focused client if it has registered.
                _focusStack.Push( _focusedClient );
            }
        }

        
        public void Server_StatusMessageReceived(string msg)
        {
            OnReceivedServerStatusMessage(msg);
        }

        /// <summary>
        /// Serialises status callbacks through the shared lock, so subscribers see one message at a
        /// time.
        /// </summary>
        public void OnStatus(string msg)
        {
            lock ( _lockObj ) {
                OnReceivedServerStatusMessage(msg);
            }
        }

        public void OnReceivedServerStatusMessage(string msg)
        {
            ReceivedServerStatusMessageDelegate?.Invoke(msg);
        }

        public  void OnServerIsReady()
        {
            ServerReadyToAcceptClientsDelegate?.Invoke();
        }

        private  void DebugWriteStatus()
        {
            String listString = GetRegisteredClientsAndFocusAsString();
            OnStatus("New Status: ");
            OnStatus(listString);
        }

        /// <summary>
        /// Example output: "Registered clients: 3, 7" then a newline and "New focused client: 7." A
        /// focused client with a negative Id is reported as "No focused client."
        /// </summary>
        private String GetRegisteredClientsAndFocusAsString()
        {
            String retVal = "Registered clients: ";
            var isFirstClient = true;
            foreach ( var c in _registeredClients.Values ) {
                if ( isFirstClient == false ) {
                    retVal += ", ";
                }
                retVal += c.Id.ToString();
                isFirstClient = false;
            }

            retVal += Environment.NewLine;
            var newFocusedClient = -1;
            if (HasFocusedClient) {
                newFocusedClient = _focusedClient.Id;
            }

            if (newFocusedClient > -1) {
                retVal += $"New focused client: {newFocusedClient}.";
            }
            else {
                retVal += "No focused client.";
            }

            return retVal;
        }

        /// <summary>
        /// Static and keyed by OS process id. MainWindowHandle is IntPtr.Zero for a process without
        /// a main window, and the boolean result of SetForegroundWindow is not checked.
        /// </summary>
        public static void BringClientProcessToFront(int processId)
        {
            try {
                Process process = Process.GetProcessById(processId);
                // Waits, at most for the connection timeout, for the process's message loop to be
                // idle before it takes the foreground.
                // Any failure, such as the process having exited or having no message loop, is
                // caught and only logged.
                process.WaitForInputIdle(_DEFAULT_CONNECTION_TIMEOUT_MS);
                SetForegroundWindow(process.MainWindowHandle);
            }
            catch (Exception) {
                DebugHelper.WriteLine($"Client process {processId} is not running!", false);
            }
        }
    }

    /// <summary>
    /// Set by an explicit client request or by the last disconnect. Any new registration resets it
    /// to null.
    /// </summary>
    public class ActiveShutdownRequest
    {
        public int ClientId;
        public bool IsShutdownRequested;
    }

    /// <summary>
    /// Thin wrapper over Json.NET. Here it is used to read RegistrationContent from the first
    /// registration message.
    /// </summary>
    public class ServerSerialization
    {
        public String Serialize<T>(T data)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(data);
        }

        public T Deserialize<T>(String json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// Passed to CommandLineTcpServer. Host gives the server a reference back to its owning
    /// ServerHost.
    /// </summary>
    public class ServerSettings
    {
        public MessageDelegate ServerStatusDelegate;
        public ConnectionHandlerDelegate ConnectionEstablishedDelegate;
        public String ServerIp;
        public int ServerPort;
        public int ConnectionTimeoutInMs;
        public ServerHost Host;
    }

    /// <summary>
    /// The numbers are fixed explicitly because Json.NET writes enums as their numeric values by
    /// default, so reordering would change the message format.
    /// </summary>
    public enum ClientRequestType
    {
        Registration = 0,
        Focus = 1,
        ServerShutdown = 2,
        Test = 3,
        None = 4
    }

    [Serializable]
    public struct ClientRequestMessage
    {
        public int MessageId;
        public String ClientId;
        public ClientRequestType Type;
        public String Content;
    }

    public class ServerHostSettings
    {
        public String ServerIp;
        public int ServerPort;
    }

    /// <summary>
    /// Only read from the first client's registration; the range given by later clients is ignored.
    /// </summary>
    [Serializable]
    public struct RegistrationContent
    {
        public int MinSignalingPort;
        public int MaxSignalingPort;
    }

    public enum ServerResponseType
    {
        CommandLineArgs,
        Ack,
        Nak,
        Test,
        None
    }
}
