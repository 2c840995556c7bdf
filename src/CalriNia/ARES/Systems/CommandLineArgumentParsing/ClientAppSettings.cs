/*
 * Compile-time defaults for the broker client: the local server address and port, the launcher
 * batch-file search values, the message-loop timeout and a silent-mode flag.
 */
namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    internal class ClientAppSettings
    {
        public const string DEFAULT_COMMAND_LINE_SERVER_IP = "127.0.0.1";
        /// <summary>
        /// CommandLineArgsMediator reads this value to seed the ServerPort of its shared
        /// ClientHostSettings.
        /// </summary>
        public const int DEFAULT_COMMAND_LINE_SERVER_PORT = 17321;

        public const string LAUNCHER_SEARCH_PATTERN = "*.bat";
        public const string LAUNCHER_SETUP_TOOLS_FOLDER = "SetupTools";
        public const string LAUNCHER_APP_NAME = "StartBroker.bat";

        public const string DEFAULT_ARES_LAUNCHER_PATH =
            "";

        public const bool AUTO_START_LAUNCHER_PROCESS = true;

        public const int MESSAGE_LOOP_TIMEOUT_MS = 200;
        public const bool IS_SILENT_MODE = true;
    }
}
