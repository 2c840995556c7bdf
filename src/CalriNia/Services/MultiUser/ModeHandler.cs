/*
 * Guards requests to change or restart the multi-user mode and passes them to a MultiUserStarter,
 * reading mode, connection state and session status live from the service's MultiUserModel.
 * Outside callers set the starting and stopping flags through UpdateRestartFlag and
 * UpdateStopFlag, and RestartCurrentMode refuses to run while either is set.
 */
namespace CalriNia.Services.MultiUser
{
    #region


    #endregion

    public class ModeHandler
    {
        private readonly MultiUserStarter       _modeChanger;
        private readonly MultiUserService _service;

        private bool _isInWaitState;
        public  bool IsStarting { get; private set; }
        public  bool IsStopping { get; private set; }

        public  bool IsInSession => _model.IsInSession;
        public  MultiUserMode   Mode        => _model.Mode;
        public  ConnectionState ConnectionState => _model.ConnectionState;

        private MultiUserModel _model => _service.MultiUserModel;


        public ModeHandler(MultiUserService multiUserService)
        {
            _service     = multiUserService;
            _modeChanger = new MultiUserStarter(multiUserService);
        }

        /// <summary>
        /// Checks only the session state, not the starting or stopping flags, before passing the
        /// current mode as the old one.
        /// </summary>
        public void SwitchMode(MultiUserMode newMode)
        {
            if (IsInSession)
            {
                var msg = "------ Can not change multiuser-mode when in session. " +
                              $"State is: {ConnectionState}! First stop the running session.";
                _service.DebugLogWarning(msg);
                return;
            }

            var oldMode = Mode;
            _modeChanger.SwitchToNewMode(oldMode, newMode);
        }

        public void RestartCurrentMode()
        {
            if (IsStarting || IsStopping)
            {
                var msg = "Failed to restart Multi-User in current mode.";
                _service.DebugLogWarning(msg);
                return;
            }

            var currentMode = Mode;
            if (currentMode == MultiUserMode.Uninitialized)
            {
                _service.DebugLog("Multi-User: No multi-user service restart necessary, mode is off.");
                return;
            }

            // A restart is a switch from the current mode to itself, for example Cloud to Cloud.
            _modeChanger.SwitchToNewMode(currentMode, currentMode);
        }


        public void UpdateStopFlag(bool isStopping)
        {
            IsStopping = isStopping;
        }

        public void UpdateRestartFlag(bool isStarting)
        {
            IsStarting = isStarting;
        }
    }
}
