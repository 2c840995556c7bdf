using System.Collections.Generic;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Core.Services;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    /// <summary>
    /// Handles the following lifecycle:
    /// Suppose running in MemberMode leads to a busy network port error. This executes the following steps:
    /// * increment connection port
    /// * try-and-set to the settings file
    /// * run in MemberMode again which applies the new connection port
    /// * (Do nothing of this is successful)
    /// * if unsuccessful this is retried a few times with an incremented connection port
    /// * if nothing helped this is left to the user.
    /// </summary>
    public class AutoIncrementConnectionPortHandler
    {
        public PortRangeHandler PortHandler => _portHandler;

        private PortRangeHandler _portHandler;

        private SettingsResetData _connectionPortResetData;

        private bool _isPortAutoIncremented => (_connectionPortResetData != null);

        private int _autoIncrementedPort;

        private readonly MultiUserService _service;

        protected ICalnoDexSettingsProvider SettingsProvider => _service.SettingsProvider;

        public AutoIncrementConnectionPortHandler(MultiUserService service)
        {
            _service = service;
            // Runs Reset so the port handler and reset data exist before the first call.
            Reset();
        }

        public void AutoIncrementConnectionPort()
        {
            // Rebuilds the search range from LocalServerPort as it is at call time.
            Reset();
            _portHandler.Start();

            int port = _portHandler.TryGetFreePort();
            if (!_portHandler.IsValidPort(port))
            {
                _service.DebugLog("Auto-Increment failed. No valid connection port found for multiuser.");
                return;
            }

            // This already was the busy port ..
            if (_service.LocalServerPort == port)
                return;

            string logMessage = $"Auto-Increment successful. Updating new connection port: {port}";
            _service.DebugLog(logMessage);

            _service.UpdateConnectionPort(port);
            _autoIncrementedPort = port;

            // Persisted after the in-memory update, so a failed settings write still leaves the
            // new port in use for this run.
            SettingsProvider.TrySetValueToSettings("MultiUser", "ConnectionPort", port, false);
        }

        private void Reset()
        {
            // The broadcast port must never be chosen as the connection port.
            var excludedPorts = new List<int> { _service.LocalBroadCastPort };

            int minPort = _service.LocalServerPort;
            int maxPort = _service.MaxPortForMultiInstances;

            _portHandler = new PortRangeHandler
            {
                MinPort = minPort,
                MaxPort = maxPort,
                ExcludedPorts = excludedPorts,
            };

            // OriginalValue is the port in use at Reset, unless that port was set by the last
            // auto-increment, which keeps the earlier OriginalValue. Any Reset, including the one in
            // the constructor, marks the port as auto-incremented.
            _connectionPortResetData = new SettingsResetData(SettingsProvider)
            {
                SettingsCategory = "MultiUser",
                SettingsField = "ConnectionPort",
                OriginalValue = _connectionPortResetData != null && minPort == _autoIncrementedPort
                    ? _connectionPortResetData.OriginalValue
                    : minPort,
            };
        }

        public void ResetAutoIncrementData()
        {
            if (!_isPortAutoIncremented)
                return;

            int originalValue = _connectionPortResetData.OriginalValue;
            _service.UpdateConnectionPort(originalValue);

            _connectionPortResetData.Reset();
            // Clearing the data makes a second call a no-op until the next Reset.
            _connectionPortResetData = null;
        }

        public bool IsPortFree(int port)
        {
            return PortRangeHandler.IsPortFree(port);
        }
    }
}
