/*
 * Runs a line-based TCP client on its own thread that connects to a broker, retries failed
 * connects up to a limit, and then polls a loop that sends at most one queued request and reads
 * one incoming line per tick. Any thread can queue requests through SendRequestToServer, and
 * incoming lines are deserialized and raised through ReceivedServerMessage. In one usage mode
 * Start also runs an HTTP listener loop whose request bodies are raised through the same event.
 * Stop sets the shared exit flag, closes a blocked socket and joins the thread. LauncherSearch
 * separately finds a named batch file near the data folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    public class CommandLineTcpClient
    {
        /// <summary>
        /// Written by Start and Stop and polled by the client thread and the preload loop; volatile
        /// so the polling loops see Stop's write.
        /// </summary>
        private volatile bool _isExitSignal;
        public readonly ClientSettings Settings;
        /// <summary>
        /// this variable is used to identify whether we are blocking inside of ReadLine()
        /// in that case we don't want to take any actions while the application is closing and only close the client.
        /// If not the application will stuck for 20 seconds trying to finish the ReadLine function.
        /// </summary>
        private bool _isWaitingInBlockingRead;
        private Thread _clientThread;
        private TcpClient _tcpClient;
        private StreamReader _serverReader;
        private StreamWriter _serverWriter;
        private readonly ClientSerialization _messageSerializer = new();
        public readonly string ClientId;
        /// <summary>
        /// Starts at -1 so that the first request sent gets MessageId 0.
        /// </summary>
        private int _lastSentMessageId = -1;
        /// <summary>
        /// Counts consecutive failed connects; it is reset on a successful connect and by Start.
        /// </summary>
        private int _connectionAttempts = 0;
        /// <summary>
        /// Any caller of SendRequestToServer fills it, and only the client thread drains it inside
        /// the message loop.
        /// </summary>
        private readonly ConcurrentQueue<ClientRequestMessage> _sendQueue = new ();
        private ClientHost _clientHost;
        /// <summary>
        /// One listener per client, so the prefix is added and the listener started only on the
        /// first preload call; later calls find it already listening.
        /// </summary>
        private HttpListener _getFileNameListener = new HttpListener();

        #region Events

        /// <summary>
        /// Informational stuff such connected to server
        /// </summary>
        public event Action<string> StatusReceived;

        /// <summary>
        /// Is fired when we receive a message from the server and the deserialization is completed.
        /// </summary>
        public event Action<ServerResponseMessage> ReceivedServerMessage;

        /// <summary>
        /// Gets fired whenever we are connected to the cloud tcp server
        /// </summary>
        public event Action ConnectedToServer;

        /// <summary>
        /// Is fired whenever we are disconnected from our server. Please note that we don't yet check if we were disconnected from the server.
        /// a disconnection would be the loss of a network connection for example
        /// </summary>
        public event Action Disconnected;

        /// <summary>
        /// Happens when we tried to connect to the server but failed
        /// </summary>
        public event Action ConnectionAttemptFailed;

        #endregion

        #region Constructors

        public CommandLineTcpClient(ClientHost host)
        {
            _clientHost = host;
            Settings = new ClientSettings
            {
                ServerIp = host.Settings.ServerIp,
                ServerPort = host.Settings.ServerPort,
                ConnectionDelayInMs = host.DEFAULT_CONNECTION_DELAY,
                ClientHost = host
            };
            var client = Process.GetCurrentProcess();
            var processId = client.Id;
            // Every client in the same process gets the same id, because it is the process id as
            // text.
            ClientId = processId.ToString();
        }   
        #endregion

        #region Topology

        protected int ConnectionAttemptDelayInMs => Settings.ConnectionDelayInMs;
        protected string ServerIp => Settings.ServerIp;  
        protected int ServerPort => Settings.ServerPort;
        public ClientHost ClientHost => Settings.ClientHost;
        #endregion

        public void Start()
        {
            _connectionAttempts = 0;
            _isExitSignal = false;
            // Runs synchronously on the caller until its first await, then continues independently
            // of the TCP thread.
            if (CalriNia.VeldeLin.Core.Application.CalnoDex.IsarUsage == CalnoDex.IsarUsageType.SignalCommunication) {
                PreloadCloudModelAsync();
            }
            _clientThread = new Thread(ConnectToServer);
            _clientThread.Start();
        }


        public void Stop()
        {
            _isExitSignal = true; //signal that server is closing
            OnStatus("Client stopped. Exit Signal was set.");
            // Closing the socket makes a ReadLine blocked on the client thread return or throw, so
            // the join below does not wait for a line. Nulling the field makes ConnectToServer's
            // connected check skip this client.
            if (_isWaitingInBlockingRead && _tcpClient != null)
            {
                _tcpClient.GetStream().Close();
                _tcpClient.Close();
                //will try to close the reader
                _tcpClient = null;
            }
            // Stop must follow Start, because it joins the thread that Start created. It blocks
            // until the current connect attempt, retry sleep or loop tick sees the exit flag.
            _clientThread.Join(); 
        }

        private void ConnectToServer()
        {
            while (!_isExitSignal)
            {
                OnStatus($"[Client Host] Trying to connect to runtime broker server: {ServerIp}:{ServerPort}.");

                // The counter is incremented before each connect, so 11 attempts fail before this
                // returns. The thread then ends without raising Disconnected, and only a new Start
                // retries.
                if (_connectionAttempts > 10)
                {
                    var msg = "[Client Host] Failed connecting to runtime broker. Stopping client...";
                    OnStatus(msg);
                    return;
                }

                // A fresh TcpClient for each attempt. The using disposes the instance it created
                // even if Stop later sets the field to null.
                using (_tcpClient = new TcpClient())
                {
                    try
                    {
                        _connectionAttempts++;
                        _tcpClient.Connect(ServerIp, ServerPort);
                    }
                    catch (SocketException)
                    {
                        OnStatus($"Failed to connect to server. Attempt {_connectionAttempts}");
                        OnConnectionAttemptFailed();
                        Thread.Sleep(ConnectionAttemptDelayInMs);
                    }
                    catch (Exception)
                    {
                        // Non-socket failures are reported without the retry delay, so the next
                        // attempt starts at once.
                        OnStatus("Exception during connection to server.");
                    }

                    // Null means Stop closed the client, and not connected means the attempt
                    // failed. Either way the loop checks the exit flag and the attempt limit
                    // again.
                    if (_tcpClient == null || !_tcpClient.Connected) {
                        continue;
                    }

                    // Because this resets the counter, the limit counts consecutive failures only.
                    _connectionAttempts = 0;

                    using var serverStream = _tcpClient.GetStream();

                    // Requested before the loop starts. The loop sets IsClientRegistered once a
                    // RegisterCommandLineClient request has actually been written.
                    this.ClientHost.SendRegistrationRequest();
                    // Blocks until Stop or a loop error. Afterwards the stream and client are
                    // disposed and, unless exiting, the outer loop reconnects.
                    StartMessageLoop(serverStream);
                }

                if (_isExitSignal) break;
            } // while not exit signal
        }

        private void OnConnectedToServer()
        {
            ConnectedToServer?.Invoke();
        }

        private void StartMessageLoop(NetworkStream serverStream)
        {
            if (serverStream == null) {
                return;
            }
            // A stream that can neither read nor write returns at once, so the connection is
            // disposed and the outer loop tries again.
            if (!serverStream.CanRead && !serverStream.CanWrite) {
                return;
            }

        
            // AutoFlush pushes each WriteLine onto the socket immediately. Disposing the writer
            // and reader at the end also closes the network stream.
            using (_serverWriter = new StreamWriter(serverStream) { AutoFlush = true })
            using (_serverReader = new StreamReader(serverStream))
            {
                while (!_isExitSignal)
                {
                    // At most one request is sent per tick, so five queued requests take five
                    // ticks of MESSAGE_LOOP_TIMEOUT_MS to drain.
                    var hasMessageInSendQueue = GetNextMessageFromSendQueue(out ClientRequestMessage msgToSend);

                    try
                    {
                        if (hasMessageInSendQueue)
                        {
                            WriteToServerStream(msgToSend);

                            // Registration is flagged only after its write returned without
                            // throwing.
                            if (msgToSend.Type == ClientRequestType.RegisterCommandLineClient)
                            {
                                this.ClientHost.IsClientRegistered = true;
                            }
                        }

                        // Reading only when bytes are waiting keeps the loop from blocking in
                        // ReadLine, unless a partial line has arrived and ReadLine waits for the
                        // rest.
                        if (serverStream.DataAvailable)
                        {
                            ReceiveMessageFromServer();
                        }

                    }
                    catch (Exception ex)
                    {
                        HandleMessageLoopException(ex);
                        // Any send, receive or subscriber error ends this connection, and the
                        // outer loop decides whether to reconnect.
                        break;
                    }
                    Thread.Sleep(ClientAppSettings.MESSAGE_LOOP_TIMEOUT_MS);
                } //while not exit signal
            }
        }
        
        private void HandleMessageLoopException(Exception ex)
        {
            // A socket error may arrive directly or as the inner exception of a stream
            // IOException, so both places are checked.
            Win32Exception win32Error = ex as Win32Exception ?? ex.InnerException as Win32Exception;

            if (win32Error != null)
            {
                var code = win32Error.ErrorCode;

                // Only this error code produces the status and the Disconnected event; any other
                // exception ends the loop without a report.
                if (code == 10054)
                {
                    OnStatus("Lost connection to server. Error code: " + code);
                    OnDisconnected();
                }
            }
        }

        private bool GetNextMessageFromSendQueue(out ClientRequestMessage msg)
        {
            msg = null;
            // The Count check is only an early exit. TryDequeue still decides, and msg stays null
            // when it returns false.
            if (_sendQueue.Count == 0) {
                return false;
            }
            
            var retVal = _sendQueue.TryDequeue(out var message);
            msg = message;
            return retVal;
        }

        /// <summary>
        /// Sends a command to the cloud stream. While this is the public interface of it.
        /// Depending on the server, these requests will be handled asynchronously by placing these
        /// within a asynchronous queue where they will be sent afterwards and are not guaranteed to be sent in the correct order they were requested in.
        /// Please note: Currently this approach is being used to guarantee that we don't deserialize synchronous but rather asynchronous.
        /// </summary>
        /// <param name="msg"></param>
        public void SendRequestToServer(ClientRequestMessage msg)
        {
            // Ids rise from 0 in call order, so three calls give 0, 1 and 2. Each request is
            // stamped with the process-based ClientId.
            msg.MessageId = ++_lastSentMessageId;
            msg.ClientId = ClientId;
            _sendQueue.Enqueue(msg);
        }


        /// <summary>
        /// Writes a message to the server stream
        /// </summary>
        /// <param name="msg"></param>
        private void WriteToServerStream(ClientRequestMessage msg)
        {
            string message = _messageSerializer.Serialize(msg);
            // One serialized message per line, the same line framing the reader uses for server
            // messages.
            _serverWriter?.WriteLine(message);
        }

        private async Task<string> PreLoadModelAsync() 
        {
            string data = null;
            HttpListenerResponse response = null;
            // Adding the prefix and starting run only while the listener is stopped. Their
            // failures are reported, and IsListening below still decides whether to serve.
            if (!_getFileNameListener.IsListening)
            {
                if (_getFileNameListener.Prefixes != null)
                {
                    try
                    {
                        _getFileNameListener.Prefixes.Add("http://*:6666/");
                    }
                    catch (System.Exception ex)
                    {
                        OnStatus("Prefix already added"+ex.Message);
                    }
                }

                try
                {
                    _getFileNameListener.Start();
                }
                catch (System.Exception ex)
                {
                    OnStatus("Listener already listening" + ex.Message);
                }
            }
            // Check if the server is already listening
            if (_getFileNameListener.IsListening)
            {
                // Waits for one HTTP request; PreloadCloudModelAsync calls this again for each
                // further request.
                HttpListenerContext context = await _getFileNameListener.GetContextAsync();
                HttpListenerRequest request = context.Request;
                data = await GetRequestPostDataAsync(request);
                // Obtain a response object.
                {
                    // A body is answered with 200 and echoed in the status description. A request
                    // without a body gets 204.
                    if (data != null){                            
                        OnStatus("[ARES Pro Cloud Signaling] File name for preloading ==========> " + data);
                        response = context.Response;
                        response.StatusCode = 200;
                        response.StatusDescription = $"Filename" + data;
                    }
                    else {
                        response = context.Response;
                        response.StatusCode = 204;
                        response.StatusDescription = "With out Body";
                    }  
                }
            }

            // Construct a response.
            using Stream output = response.OutputStream;
            // Get a response stream and write the response to it.
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(response.StatusDescription);
            // The status description, UTF-8 encoded, is also sent as the body. The length is set
            // before the output stream is written.
            response.ContentLength64 = buffer.Length;                   
            await output.WriteAsync(buffer, 0, buffer.Length);
            output.Close();
            // The raw body is returned for the caller to deserialize.
            return data; // Return data for processing
        }


        private void ReceiveMessageFromServer()
        {
            _isWaitingInBlockingRead = true;
            string serializedMessage = _serverReader.ReadLine();
            _isWaitingInBlockingRead = false;

            ServerResponseMessage msg;
            try
            {
                msg = _messageSerializer.Deserialize<ServerResponseMessage>(serializedMessage);
            }
            catch (Exception)
            {
                // A malformed line is dropped and the message loop keeps running.
                OnStatus("Failed to deserialize message from server.");
                return;
            }

            // Raised on the client thread, not on the thread that called Start.
            OnReceivedServerMessage(msg);
        }

        #region Events

        private void OnStatus(string msg) 
        {
            StatusReceived?.Invoke(msg);
        }

        /// <summary>
        /// Exceptions from the awaited calls are caught below, because an async void method has no
        /// task for a caller to observe.
        /// </summary>
        private async void PreloadCloudModelAsync() 
        {
            try
            {
                OnStatus($"[Preload logs] Signaling PreLoadModelAsync First time {_isExitSignal}");
                // The exit flag is checked only between requests, so after Stop the loop ends once
                // the pending request has completed.
                while (!_isExitSignal)
                {
                    string file = await PreLoadModelAsync();
                    OnStatus($"[Preload logs] Signaling PreLoadModelAsync Update {_isExitSignal}");
                    if (file != null) 
                    { 

                        ServerResponseMessage msg;
                        try
                        {
                            // An HTTP body is treated exactly like a line from the broker and is
                            // raised through the same event.
                            msg = _messageSerializer.Deserialize<ServerResponseMessage>(file);
                        }
                        catch (Exception)
                        {
                            OnStatus("Failed to deserialize message from server.");
                            // Unlike the TCP path, a malformed body ends the whole preload loop.
                            return;
                        }
                        OnReceivedServerMessage(msg);
                    }
                    
                
                }

            }
            catch (Exception ex)
            {
                OnStatus("Failed : " + ex);
            }
        }
        // Helper method to get POST data from HttpListenerRequest
        private async Task<string> GetRequestPostDataAsync(HttpListenerRequest request)
        {
            // Returns null for a request without a body, which PreLoadModelAsync answers with 204.
            if (!request.HasEntityBody)
            {
                OnStatus("[ARES Pro Cloud Signaling] With out any Body");
                return null; // No data
            }
            // The body is read in the encoding the request declares.
            using (Stream body = request.InputStream)
            using (StreamReader reader = new StreamReader(body, request.ContentEncoding))
            {
                return await reader.ReadToEndAsync();
            }
        }

        private void OnConnectionAttemptFailed()
        {
            ConnectionAttemptFailed?.Invoke();
        }

        private void OnDisconnected()
        {
            Disconnected?.Invoke();
        }

        private void OnReceivedServerMessage(ServerResponseMessage msg)
        {
            ReceivedServerMessage?.Invoke(msg);
        }
        #endregion
    }

    /// <summary>
    /// Looks for a batch file whose whole name equals LauncherAppName, ignoring case, in the parent
    /// of the data folder or one level below it.
    /// </summary>
    class LauncherSearch
    {
        public string LauncherAppName;

        /// <summary>
        /// Leaves LauncherAppName null, and then no file name matches.
        /// </summary>
        public LauncherSearch() { }

        public LauncherSearch(string launcherAppName)
        {
            LauncherAppName = launcherAppName;
        }

        /// <summary>
        /// Searches the launcher bat file for the specific platform. 
        /// </summary>
        public bool FoundLauncherExeForUnityEditor(out string launcherPath)
        {
            // Stays empty when nothing is found.
            launcherPath = "";

            //the data path
            string dataPath = Application.dataPath;
            string searchPattern = "*.bat";

            //parent of root should be solution or install root (depending on if it was already installed).
            DirectoryInfo parentDir = Directory.GetParent(dataPath);

            //search in root for potentially bat file (install use case)
            if (FoundFileInDirectory(parentDir.FullName, out launcherPath, searchPattern))
            {
                return true;
            }

            //break out of unity project and check if path includes (setup tools)
            //or if we are at solution. search for bat file on unity (solution use case)
            string[] dirList = Directory.GetDirectories(parentDir.FullName);
            // Each subdirectory is searched once: in its SetupTools folder when that exists,
            // otherwise in the subdirectory itself. The first match in GetDirectories order wins.
            foreach (var dir in dirList)
            {
                string setupToolsPath = Path.Combine(dir, "SetupTools");
                string dirSearchPath = dir;

                if (Directory.Exists(setupToolsPath))
                {
                    dirSearchPath = setupToolsPath;
                    
                }

                if (FoundFileInDirectory(dirSearchPath, out launcherPath, searchPattern))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Searches the launcher bat file for the specific platform. 
        /// </summary>
        public bool FoundLauncherExeStandalone(out string launcherPath)
        {
            launcherPath = "";

            //the data path
            string dataPath = Application.dataPath;
            string searchPattern = "*.bat";

            //parent of data folder
            DirectoryInfo parentDir = Directory.GetParent(dataPath);
            // Null when the data path is a root, and then there is nothing to search.
            if (parentDir == null)
            {
                return false;
            }
           
            if (FoundFileInDirectory(parentDir.FullName, out launcherPath, searchPattern))
            {
                return true;
            }

            // The same one-level search as the editor variant, including the SetupTools
            // preference.
            string[] dirList = Directory.GetDirectories(parentDir.FullName);
            foreach (var dir in dirList)
            {
                string setupToolsPath = Path.Combine(dir, "SetupTools");
                string dirSearchPath = dir;

                if (Directory.Exists(setupToolsPath))
                {
                    dirSearchPath = setupToolsPath;

                }

                if (FoundFileInDirectory(dirSearchPath, out launcherPath, searchPattern))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Helper method that searches a file in a directory
        /// </summary>
        private bool FoundFileInDirectory(string directory, out string launcherPath, string searchPattern = "*.*")
        {
            launcherPath = "";
            // Files are filtered by pattern first, so LauncherAppName must be a full name with an
            // extension that fits the pattern, such as a .bat name for both callers.
            List<string> ss = new List<string>(Directory.EnumerateFiles(directory, searchPattern));

            //go through every file in directory
            foreach (var f in ss)
            {
                // The whole file name is compared, so a name that only contains LauncherAppName
                // does not match.
                bool containsMessageLauncher = Path.GetFileName(f).Equals(LauncherAppName, StringComparison.OrdinalIgnoreCase);
                if (containsMessageLauncher)
                {
                    launcherPath = f;
                    return true;
                }
            }

            return false;
        }
    }
}
