/*
 * Compile-time defaults shared by the launcher and the broker: server address, signaling port
 * range, loop timings and argument handling.
 */
namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils
{
    class LauncherSettings
    {
        public const string DEFAULT_SERVER_IP = "127.0.0.1";
        public const int DEFAULT_SERVER_PORT = 17321;

        /// <summary>
        /// The range is inclusive, so 9999 to 10004 gives PortRangeHandler six ports.
        /// </summary>
        public const int DEFAULT_MIN_SIGNALING_PORT = 9999;
        public const int DEFAULT_MAX_SIGNALING_PORT = 10004;
        /// <summary>
        /// int.MinValue can never be a real TCP port (0 to 65535), so it marks "no port".
        /// </summary>
        public const int INVALID_PORT = int.MinValue;

        #region SERVER_LOOP
        public const char CONSOLE_SHUTDOWN_KEY = 'e';
        public const string COMMAND_LINE_SHUT_DOWN_ARGUMENT = "exit";
        //application name without .exe , for launcher to search for 
        public const string SPACE_CLIENT_APP_NAME = "Holo";

        public const int CONSOLE_INPUT_LOOP_TIMEOUT_MS = 200;
        #endregion

        #region SERVER_HOST_SETTINGS
        public const int MAX_SERVER_READY_ATTEMPTS = 6;
        /// <summary>
        /// If every attempt waits the full timeout, six attempts take 3000 ms in all.
        /// </summary>
        public const int WAIT_SERVER_READY_TIMEOUT_MS = 500;
        #endregion

        public const string ARG_SEPARATOR = "<";

        public const bool IS_SILENT_MODE = true;

    }
}
