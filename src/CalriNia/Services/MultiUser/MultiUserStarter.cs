/*
 * Runs a mode change in two phases joined by events. SwitchToNewMode builds descriptions of the
 * old and the new mode. If the old one is not Off, it first stops the network reference registry
 * and that mode's sub-services under the stop flag, then waits for their Stopped event. The
 * handler marks the connection Disconnected, then either starts the new mode or, during shutdown,
 * sets HasStoppedForShutdown. Starting runs the reference registry and the new sub-services, and
 * only their Started event commits the new mode.
 */
namespace CalriNia.Services.MultiUser
{
    using CalriNia.VeldeLin.Core.Application;

    /// <summary>
    /// Helper class for <see cref="MultiUserService"/> to facilitate mode changes
    /// </summary>
    public class MultiUserStarter
    {
        private ModeDescription _modeToStop;
        private ModeDescription _newMode;
        private MultiUserService _service;

        private MultiUserModel _model => _service.MultiUserModel;

        public MultiUserStarter(MultiUserService service)
        {
            _service = service;
        }

        public void SwitchToNewMode(MultiUserMode modeToStop, MultiUserMode newMode)
        {
            // Requests arriving during re-initialization are dropped, not queued.
            if (_service.IsReInitializing)
            {
                return;
            }

            CalnoDex.DebugLog($"Switching modes. Old: {modeToStop}, New: {newMode}.", this);

            // Off is never a valid target here, and the current mode is left running.
            if (newMode == MultiUserMode.Off)
            {
                CalnoDex.DebugLogWarning("Failed to switch, new mode is off", this);
                return;
            }

            _modeToStop = ModeDescription.Create(modeToStop, _service);
            _newMode = ModeDescription.Create(newMode, _service);

            if (modeToStop != MultiUserMode.Off)
            {
                StopCurrentMode();
            }
            else
            {
                // With nothing to stop, a service that is shut down starts nothing.
                if (_service.IsShutDown)
                {
                    return;
                }
                StartNewMode();
            }
        }

        private void StopCurrentMode()
        {
            CalnoDex.DebugLog($"Stopping current mode {_modeToStop.Mode}.", this);

            _service.UpdateStopFlag(true);
            _service.NetworkReferenceRegistry.Stop();

            var subServices = _modeToStop.SubServices;
            // Subscribed before Stop so a synchronous Stopped event is not missed; the handler
            // unsubscribes itself.
            subServices.Stopped += Registry_SubServicesStopped;
            subServices.Stop();
        }

        private void Registry_SubServicesStopped(ModeBasedSubServices registry)
        {
            registry.Stopped -= Registry_SubServicesStopped;

            _model.UpdateConnectionState(ConnectionState.Disconnected);
            if (!_service.IsShutDown)
            {
                // The restart flag stays set until the new sub-services report Started.
                _service.UpdateRestartFlag(true);
            }

            CalnoDex.DebugLog($"Successfully stopped multiuser mode: {registry.MultiUserMode}.", this);

            _service.UpdateStopFlag(false);

            if (!_service.IsShutDown)
            {
                StartNewMode();
            } else
            {
                // Skips starting and records that stopping for shutdown is complete.
                _service.HasStoppedForShutdown = true;
            }
        }

        private void StartNewMode()
        {
            CalnoDex.DebugLog(System.Environment.NewLine + "oo--------------------------------------", this);
            CalnoDex.DebugLog($"Starting new mode: {_newMode.Mode}.", this);
            CalnoDex.DebugLog("--------------------------------------oo " + System.Environment.NewLine, this);

            _service.NetworkReferenceRegistry.Start();

            var newSubServices = _newMode.SubServices;
            newSubServices.Started += NewSubServices_Started;
            newSubServices.Start();
        }

        private void NewSubServices_Started(ModeBasedSubServices subServices)
        {
            subServices.Started -= NewSubServices_Started;
            _service.UpdateRestartFlag(false);
            // The service records the new mode only after its sub-services have started.
            _service.UpdateMode(_newMode.Mode);
        }
    }
}
