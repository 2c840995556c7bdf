/*
 * Runs a single-instance launcher. The first process becomes the main launcher: it finds the
 * client executable, starts the command-args server and polls until told to stop. Every later
 * process only forwards its arguments to the main launcher and exits. Arguments reach a client in
 * one of two ways: with no registered client, a new client process is started and the arguments
 * are parked on the server; otherwise they go to the focused client. The exit argument either
 * stops the first instance before any server starts, or, coming from a later instance, ends the
 * polling loop so the server shuts down.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using StandaloneRuntimeBroker.Utils;
using CalriNia.VeldeLin.Utilities.AppLauncherUtils.Communication;
using CalriNia.VeldeLin.Utilities.AppLauncherUtils.Debug;
using CalriNia.VeldeLin.Utilities.AppLauncherUtils.Server;

namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils
{
    class Program
    {

        private const int _EXIT_OK = 0;
        private const int _EXIT_ERROR = 1;

        /// <summary>
        /// Created first in Main for the single-instance check; ShutdownServer cleans it up and
        /// sets it to null, which is why later uses go through ?. .
        /// </summary>
        private static CommunicationController _controller = null;
        private static ServerHost _commandArgsServerHost;
        /// <summary>
        /// Null when the search found nothing or the found path no longer exists;
        /// StartNewClientProcess then refuses to start a client.
        /// </summary>
        private static string _clientExecutablePath = null;
        private static bool HasFoundClientExecutable => !string.IsNullOrEmpty(_clientExecutablePath);
        /// <summary>
        /// Polled by StartMainInputLoop and cleared only by StopServerLoop, which runs on an exit
        /// command from a later instance or from DoContinuousProcessing.
        /// </summary>
        private static bool _isMainLauncherRunning = true;

        private static void Main(string[] args)
        {
            _controller = new CommunicationController();

            // IamFirst decides the role of this process; the callback passed here is the route by
            // which later instances' arguments arrive in the first one.
            if (_controller.IamFirst((CommunicationController_ReceivedCommandArgsFromNewLauncherInstance)))
            {
                // The path is resolved before any arguments are handled, because handling them may
                // need to start a client.
                InitializeClientExecutablePath();

                if (args.Length > 0)
                {
                    string argsString = string.Join(LauncherSettings.ARG_SEPARATOR, args);
                    DebugHelper.WriteLine("Received args on startup: " + argsString);

                    // An exit command on the first instance returns before the server starts, so
                    // ShutdownServer is not reached and the process ends with Main.
                    if (ContainsExitCommand(args))
                    {
                        DebugHelper.WriteLine("Received exit command on startup. Stopping launcher.");
                        return;
                    }
                }

                LaunchMainLauncherInstance(args);
                // Blocks until _isMainLauncherRunning is false; only then is the server shut down.
                StartMainInputLoop();

                ShutdownServer();

                DebugHelper.WriteLine("App shutting down.");

                // The process exits explicitly with code 0 once the server is down.
                System.Environment.Exit(_EXIT_OK);
            }
            else
            {
                // A later instance only forwards its arguments and then returns from Main.
                ProcessNextLauncherInstance(args);
            }
        }

        private static void ShutdownServer()
        {
            DebugHelper.WriteLine("Launcher shutting down.");
            _controller.Cleanup();
            _controller = null;

            // The server host is stopped and released only while it still reports running.
            if (_commandArgsServerHost.IsServerRunning)
            {
                DebugHelper.WriteLine("Clients still running.");
                _commandArgsServerHost.Stop();
                _commandArgsServerHost = null;
            }
        }
        private static void LaunchMainLauncherInstance(string[] args)
        {
            // The server is started, and waited for, before the startup arguments are dispatched,
            // since dispatching asks it about registered clients.
            StartCommandArgsServer();

            DebugHelper.WriteLine(
                string.Format("Type \"{0}\" to quit.", LauncherSettings.CONSOLE_SHUTDOWN_KEY));


            if (args.Length > 0)
            {
                SendArgsToFocusedClient(args);
            }
        }

        private static void SendArgsToFocusedClient(string[] args)
        {
            string argsString = string.Join(LauncherSettings.ARG_SEPARATOR, args);

            if (!_commandArgsServerHost.HasRegisteredClients)
            {
                DebugHelper.WriteLine("Starting new ares client process with args: " + argsString);
                // The arguments are stored before the process starts, so they are on the server
                // when the new client asks for them.
                _commandArgsServerHost.StartupCommandArgs = argsString;
                StartNewClientProcess(argsString);
            }
            else
            {
                DebugHelper.WriteLine("Last focused client found.");
                _commandArgsServerHost.SendCommandArgsToFocusedClient(argsString);
            }
        }

        private static void StartNewClientProcess(string argsString)
        {
            if (!HasFoundClientExecutable)
            {
                DebugHelper.WriteLine("Can not start client process. No client executable found !");
                return;
            }

            //no arguments here, the client requests them from the server
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = _clientExecutablePath,
                UseShellExecute = true
            };

            Process.Start(startInfo);
        }

        private static void InitializeClientExecutablePath()
        {
            ClientSearch clientSearch = new ClientSearch(LauncherSettings.SPACE_CLIENT_APP_NAME);

            if (!clientSearch.FoundClientExe(out string path))
            {
                _clientExecutablePath = null;
                DebugHelper.WriteLine("No client .exe found.");
                return;
            }

            // A search hit is still rejected when the file is gone, leaving the path null.
            if (!File.Exists(path))
            {
                _clientExecutablePath = null;
                DebugHelper.WriteLine("Could not open client .exe. File not found : " + path, true);
                return;
            }

            _clientExecutablePath = path;
        }

        private static void StartCommandArgsServer()
        {
            ServerHostSettings settings = new ServerHostSettings
            {
                ServerIp = LauncherSettings.DEFAULT_SERVER_IP,
                ServerPort = LauncherSettings.DEFAULT_SERVER_PORT
            };

            _commandArgsServerHost = new ServerHost(settings);
            _commandArgsServerHost.ReceivedServerStatusMessageDelegate += ServerHost_OnMessageReceived;

            DebugHelper.WriteLine("Starting command args server ...");

            _commandArgsServerHost.Start();


            // Readiness is polled at most MAX_SERVER_READY_ATTEMPTS times, with a sleep of
            // WAIT_SERVER_READY_TIMEOUT_MS before each recheck; after the last attempt the method
            // returns whether or not the server is ready.
            int curAttempts = 0;
            int timeBetweenAttemptsMs = LauncherSettings.WAIT_SERVER_READY_TIMEOUT_MS;
            int maxAttempts = LauncherSettings.MAX_SERVER_READY_ATTEMPTS;

            //wait for server to be ready
            while (!_commandArgsServerHost.IsServerReadyToAcceptClientRequests && curAttempts < maxAttempts)
            {
                Thread.Sleep(timeBetweenAttemptsMs);
                curAttempts++;
            }
        }

        public static void ServerHost_OnMessageReceived(string clientMessage)
        {
            DebugHelper.WriteLine(clientMessage);
        }

        private static void ProcessNextLauncherInstance(string[] args)
        {
            DebugHelper.WriteLine("New instance started.");
            if (args.Length > 0)
            {
                // With no arguments nothing is sent; the instance only cleans up its controller.
                _controller?.SendToMainLauncher(args);
            }
            _controller?.Cleanup();

            DebugHelper.ClearDisplay();
            DebugHelper.WriteLine("Starting new process for ares. Shutting down new launcher instance.");
        }

        /// <summary>
        /// Runs in the main launcher for each later instance's arguments. An exit command stops the
        /// polling loop without touching any client, any other non-empty set goes to a client, and
        /// an empty set is ignored.
        /// </summary>
        private static void CommunicationController_ReceivedCommandArgsFromNewLauncherInstance(string[] args)
        {
            if (args.Length > 0)
            {

                //return false on exit call
                if (!ParseCommandLineArguments(args))
                {
                    StopServerLoop();
                    return;
                }

                SendArgsToFocusedClient(args);
            }
        }

        private static bool ParseCommandLineArguments(string[] args)
        {
            if (ContainsExitCommand(args))
            {
                DebugHelper.WriteLine("Received exit command from new launcher.");
                return false;
            }
            return true;
        }

        private static void StopServerLoop()
        {
            _isMainLauncherRunning = false;
        }

        /// <summary>
        /// Returns true if any argument equals the shutdown argument ignoring case, so an
        /// all-uppercase form also matches; the scan stops at the first hit, and an empty array
        /// gives false.
        /// </summary>
        private static bool ContainsExitCommand(string[] args)
        {
            bool hasExitCommand = false;
            foreach (string arg in args)
            {
                if (arg.Equals(LauncherSettings.COMMAND_LINE_SHUT_DOWN_ARGUMENT,
                        System.StringComparison.OrdinalIgnoreCase))
                {
                    hasExitCommand = true;

                    break;
                }
            }

            return hasExitCommand;
        }

        private static void DebugPrintReceivedCommandLineArguments(string[] args)
        {
            DebugHelper.WriteLine("Received new command line args : ");
            for (int i = 0; i < args.Length; i++)
            {
                string currentArgument = args[i];
                DebugHelper.Write(string.Format("ARG {0}: {1} ", i, currentArgument));
            }

            DebugHelper.WriteLine();
        }
        private static void StartMainInputLoop()
        {
            do
            {
                DoContinuousProcessing();

                // The flag is checked after the sleep, so a stop takes effect up to one
                // CONSOLE_INPUT_LOOP_TIMEOUT_MS after it is set.
                Thread.Sleep(LauncherSettings.CONSOLE_INPUT_LOOP_TIMEOUT_MS);
            } while (_isMainLauncherRunning);

            DebugHelper.WriteLine("Stopped input loop.");
        }


        private static void DoContinuousProcessing()
        {
            // This is evaluated on every pass, but it only matters when the server carries a
            // shutdown request.
            bool hasClientRunning = _commandArgsServerHost.HasRegisteredClient(-1);

            if (_commandArgsServerHost.HasShutdownRequest)
            {
                // A shutdown request ends the loop when no client runs or none has focus; with a
                // running, focused client the request is left pending and checked again on the
                // next pass.
                if (!hasClientRunning || !_commandArgsServerHost.HasFocusedClient)
                {
                    StopServerLoop();
                    return;
                }
            }
        }
    }
}
