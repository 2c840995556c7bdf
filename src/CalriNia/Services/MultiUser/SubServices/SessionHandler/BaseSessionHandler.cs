/*
 * Base for session handlers. It adds abstract send methods, a lock-guarded current session and
 * overridable session hooks to a sub-service, and turns join, create and disconnect outcomes into
 * service notifications. A failed create and a disconnect always restart the current mode, while a
 * failed join restarts it only when the service is not already starting.
 */
using UnityEngine;
using CalriNia.Services.MultiUser.FileSharing;
using System;
using System.Net.Sockets;
using Cysharp.Threading.Tasks;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public abstract class BaseSessionHandler : BaseSubService
    {
        public abstract void SendReliable(ReliableOutCommand command);

        public abstract void SendUnreliableCommand(BaseOutCommand command);

        public abstract void SendRemainingUnreliableBuffers();

        public SessionInfo CurrentSession
        {
            get
            {
                lock (_currentSessionLock)
                    return this._currentSession;
            }
            set
            {
                lock (_currentSessionLock)
                    this._currentSession = value;
            }
        }
        public SerializedIpAddress LocalIpAddress { get; set; }

        public override bool UsesUnreliableChannel => false;
        private SessionInfo _currentSession;

        private readonly object _currentSessionLock = new object();

        #region Constructor

        protected BaseSessionHandler(MultiUserService service) : base(service)
        {
        }

        #endregion Constructor

        public virtual void UpdateSessions()
        {
        }

        public void CancelJoinSession()
        {
            // Cancelling counts as a failed join with the Aborted response, so it logs the same
            // error and may restart the mode.
            OnJoinSessionFailed(SessionJoinResponseType.Aborted);
        }

        /// <summary>
        /// Called when the server user closes the session
        /// </summary>
        public virtual void CloseSession()
        {
        }

        public virtual void CreateSession()
        {
        }

        public virtual void LeaveSession()
        {
        }

        public virtual void RequestJoinSession(SessionInfo sessionInfo)
        {
        }

        public void OnJoinSessionFailed(SessionJoinResponseType responseType)
        {
            Service.DebugLogError("Could not get TCP client, failed to join session.");
            Service.OnSessionJoinFailed(responseType);

            if (Service.IsStarting)
                return;

            Service.RestartCurrentMode();
        }

        public async void OnCreateSessionFailed()
        {
            // Being async void, this can't be awaited and its exceptions don't reach the caller.
            // Everything after this line runs on the main thread, whichever thread called it.
            await UniTask.SwitchToMainThread();

            Service.DebugLogError("Failed to create session!");
            Service.OnCreateSessionFailed();

            Service.RestartCurrentMode();
        }

        public void OnSessionCreated()
        {
            var sessionInfo = CurrentSession;

            Service.OnSessionCreated(sessionInfo);
        }

        public virtual void UpdateDisconnectedFromSession()
        {
            Service.OnDisconnectedFromSession();
            // Notifies the service before restarting, so listeners see the disconnect ahead of the
            // mode change.
            Service.RestartCurrentMode();
        }
    }
}
