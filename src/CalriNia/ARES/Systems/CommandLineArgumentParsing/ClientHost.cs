/*
 * Connects the app to a local runtime broker through a CommandLineTcpClient and turns that
 * client's events into status strings and typed events for the owner. The owner constructs
 * ClientHost with a CommandLineArgsMediator, subscribes to its events, and then calls Start.
 * Settings are not copied: they are read live from the mediator's ClientHostSettings, so a
 * launcher path the mediator writes before Start is the one used. Each connection sends a
 * registration request. After repeated failed connection attempts it can relaunch the broker's
 * batch file. Start and Stop are guarded by a started flag, so repeated calls do nothing.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    /// <summary>
    /// Plain field holder shared between the mediator and ClientHost. The three-argument
    /// constructor leaves AutoStartLauncher at false.
    /// </summary>
    public class ClientHostSettings
    {
        public string ServerIp;
        public int ServerPort;
        public string AresLauncherPath;
        public bool AutoStartLauncher;

        public ClientHostSettings()
        {
        }

        public ClientHostSettings(string serverIp, int serverPort, string launcherPath = "")
        {
            ServerIp = serverIp;
            ServerPort = serverPort;
            AresLauncherPath = launcherPath;
        }
    }

    public class ClientSettings
    {
        public string ServerIp;
        public int ServerPort;
        public int ConnectionDelayInMs;
        public ClientHost ClientHost;
    }

    public class ClientHost
    {
        /// <summary>
        /// The tenth consecutive failure triggers the launcher restart logic in
        /// Client_ConnectionAttemptFailed. A successful connect or a disconnect resets the count.
        /// </summary>
        public const int ACCEPTED_FAILED_CONNECTION_ATTEMPTS = 10;

        public readonly int DEFAULT_CONNECTION_DELAY = 2000;
        private readonly CommandLineTcpClient _commandLineTcpClient;

        private CommandLineArgsMediator _commandMediator;
        private bool _isStarted;

        /// <summary>
        /// CommandLineArgsMediator checks this flag before sending focus requests.
        /// </summary>
        public bool IsClientRegistered;

        public string AresLauncherPath => Settings.AresLauncherPath;
        public bool AutoStartLauncher => Settings.AutoStartLauncher;

        public event Action<string> UpdatedStatusMessages;
        public event Action<string> ReceivedCommandLineArguments;
        public event Action<ServerResponseMessage> ReceivedServerAck;

        /// <summary>
        /// Each access goes through the mediator, so AresLauncherPath and AutoStartLauncher always
        /// reflect its current settings object.
        /// </summary>
        public ClientHostSettings Settings => _commandMediator.ClientHostSettings;

        public int FailedConnectionAttempts { get; private set; }

        /// <summary>
        /// Subscribes to the TCP client's events here, once per instance. Start must still be
        /// called before any connection is attempted.
        /// </summary>
        public ClientHost(CommandLineArgsMediator commandMediator)
        {
            _commandMediator = commandMediator;
            _commandLineTcpClient = new CommandLineTcpClient(this);
            RegisterClientEvents();
        }

        /// <summary>
        /// The launcher is started before the TCP client, so the broker process can come up while
        /// the client tries to connect. If the path is empty or the file is missing, only the
        /// client starts.
        /// </summary>
        public void Start()
        {
            if (_isStarted)
                return;

            _isStarted = true;
            var launcherPath = AresLauncherPath;
            if (!string.IsNullOrEmpty(launcherPath) && File.Exists(launcherPath))
                StartNewLauncher(launcherPath);
            _commandLineTcpClient.Start();
            OnStatus("[Client Host] Runtime broker client started.");
        }

        private void RegisterClientEvents()
        {
            _commandLineTcpClient.StatusReceived += Client_ReceivedServerStatus;
            _commandLineTcpClient.ReceivedServerMessage += Client_ReceivedServerMessage;
            _commandLineTcpClient.ConnectedToServer += Client_ConnectionEstablished;
            _commandLineTcpClient.ConnectionAttemptFailed += Client_ConnectionAttemptFailed;
            _commandLineTcpClient.Disconnected += Client_Disconnected;
        }

        public void Stop()
        {
            if (!_isStarted)
                return;

            _isStarted = false;
            _commandLineTcpClient.Stop();
            OnStatus("Runtime broker client has exited gracefully");
        }

        /// <summary>
        /// The requested signaling port range is fixed at 9999 to 10004, that is, the minimum plus
        /// 5. The range travels as JSON in the message Content.
        /// </summary>
        public void SendRegistrationRequest()
        {
            var minSignalingPort = 9999;
            var maxSignalingPort = minSignalingPort + 5;

            var regMsg = ClientRequestMessage.RegistrationMessage(new RegistrationContent()
            {
                MinSignalingPort = minSignalingPort, MaxSignalingPort = maxSignalingPort
            });

            OnStatus($"[ClientHost] Sending registration request to runtime broker. Min sig port: {minSignalingPort}, max sig: {maxSignalingPort}");
            _commandLineTcpClient.SendRequestToServer(regMsg);
        }

        public void SendServerShutdownRequest()
        {
            var shutdownMsg = ClientRequestMessage.ServerShutdownMessage();
            OnStatus("Sending deregistration request to runtime broker.");
            // The null-conditional lets teardown code call this safely on the shutdown path.
            _commandLineTcpClient?.SendRequestToServer(shutdownMsg);
        }

        public void SendFocusRequest()
        {
            var focusMsg = ClientRequestMessage.FocusMessage();
            _commandLineTcpClient.SendRequestToServer(focusMsg);
        }


        private void Client_ReceivedServerStatus(string msg)
        {
            OnStatus(msg);
        }

        /// <summary>
        /// Routes by response type: CommandLineArgs goes to ReceivedCommandLineArguments, Ack goes
        /// to ReceivedServerAck, and any other type is only logged as a status message.
        /// </summary>
        private void Client_ReceivedServerMessage(ServerResponseMessage msg)
        {
            if (msg.Type == ServerResponseType.CommandLineArgs)
            {
                OnReceivedCommandLineArgsFromServer(msg.Content);
            }
            else if (msg.Type == ServerResponseType.Ack)
            {
                OnReceivedServerAck(msg);
            }
            else
            {
                OnStatus($"Received unhandled message from server: {msg.Type}, {msg.Content}");
            }
        }

        /// <summary>
        /// Ack content is expected to be the assigned port number. If it does not parse, TryParse
        /// leaves 0, and 0 is what gets logged. Subscribers still receive the raw message either
        /// way.
        /// </summary>
        private void OnReceivedServerAck(ServerResponseMessage ackMsg)
        {
            var assignedPort = 0;
            int.TryParse(ackMsg.Content, out assignedPort);
            
            var statusMsg = $"[Client Host] Received ack-message from runtime broker. Assigned signaling port: {assignedPort}";
            OnStatus(statusMsg);
            
            ReceivedServerAck?.Invoke(ackMsg);
        }

        /// <summary>
        /// Every successful connection, including a reconnect, resets the failure count and
        /// registers with the broker again.
        /// </summary>
        private void Client_ConnectionEstablished()
        {
            FailedConnectionAttempts = 0;
            OnStatus("Connected successfully to server.");
            SendRegistrationRequest();
        }

        /// <summary>
        /// Example: on the tenth failure with auto-start off, the count drops to 0 and counting
        /// starts over. With auto-start on and the file present, the launcher is started and the
        /// count resets. If the file is missing, the count stays at 10 or above, so every later
        /// failure logs the missing-file messages again.
        /// </summary>
        private void Client_ConnectionAttemptFailed()
        {
            FailedConnectionAttempts++;
            if (FailedConnectionAttempts >= ACCEPTED_FAILED_CONNECTION_ATTEMPTS)
            {
                if (!AutoStartLauncher)
                {
                    FailedConnectionAttempts = 0;
                    return;
                }
                
                var launcherPath = AresLauncherPath;
                OnStatus("Too many connection attempts.");
                if (!string.IsNullOrEmpty(launcherPath) && File.Exists(launcherPath))
                {
                    OnStatus("Trying to restart launcher from : " + launcherPath);
                    StartNewLauncher(launcherPath);
                    FailedConnectionAttempts = 0;
                }
                else
                {
                    OnStatus("Failed to restart launcher from : " + launcherPath);
                    OnStatus("Launcher file not found.");
                }
            }
        }

        /// <summary>
        /// Shell execution lets the OS pick the handler for the batch file. The working directory
        /// is set to the file's folder, so relative paths inside the script resolve there. The
        /// window is hidden.
        /// </summary>
        private void StartNewLauncher(string pathToLauncher)
        {
            var workingDir = Path.GetDirectoryName(pathToLauncher);

            Process.Start(new ProcessStartInfo()
            {
                FileName = pathToLauncher,
                UseShellExecute = true,
                WorkingDirectory = workingDir,
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        private void Client_Disconnected()
        {
            FailedConnectionAttempts = 0;
            OnStatus("Runtime broker client disconnected.");
        }


        /// <summary>
        /// All status text goes through this event. If nobody is subscribed, the text is dropped.
        /// </summary>
        private void OnStatus(string msg)
        {
            UpdatedStatusMessages?.Invoke(msg);
        }

        private void OnReceivedCommandLineArgsFromServer(string argsString)
        {
            var statusMsg = "Received command line args from server : " + argsString;
            OnStatus(statusMsg);
            ReceivedCommandLineArguments?.Invoke(argsString);
        }
    }
}
