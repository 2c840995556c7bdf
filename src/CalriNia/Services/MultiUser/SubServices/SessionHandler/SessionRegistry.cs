/*
 * Tracks sessions announced by broadcasts: each broadcast either refreshes a known session or adds
 * a new one, and RemoveTimedOutSessions drops sessions that were silent for more than 4 s. Every
 * change is passed to the service as an added, changed, removed or cleared notice. One lock covers
 * every access to SessionAccess, so broadcast updates, sweeps and clears never interleave.
 */
using CalriNia.Services.MultiUser.Modules.Threading;
using System.Collections.Generic;
using System;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class SessionRegistry
    {
        private readonly LocalSessionHandler _sessionHandler;
        private MultiUserService _service => _sessionHandler.Service;
        private MultiUserModel _model => _service.MultiUserModel;
        private List<SerializedIpAddress> _localIpAddresses => _model.LocalIpAddresses;
        /// <summary>
        /// 4000 ms, i.e. 4 s, compared against the time since a session's last broadcast.
        /// </summary>
        private readonly TimeSpan _sessionTimeout = new TimeSpan(0,0,0,0,4000);
        private readonly SessionAccess _sessionAccess = new SessionAccess();
        private readonly object _sessionLock = new object();

        public SessionRegistry(LocalSessionHandler sessionHandler)
        {
            _sessionHandler = sessionHandler;
        }

        public void ClearSessions()
        {
            lock (_sessionLock) { _sessionAccess.Clear(); }
        }


        public void RemoveTimedOutSessions()
        {
            lock (_sessionLock)
            {
                var timedOutSessions = _sessionAccess.GetTimedOutSessions(_sessionTimeout.Ticks);
                if (timedOutSessions.Count == 0) return;

                // The list is a copy, so removing from SessionAccess inside this loop is allowed;
                // the service is notified while the lock is still held.
                foreach (SessionInfo session in timedOutSessions)
                {
                    _sessionAccess.RemoveSession(session.UniqueId);
                    OnBroadcastSessionRemoved(session);
                }
            }
        }

        private void OnBroadcastSessionRemoved(SessionInfo session)
        {
            _service.OnBroadcastSessionRemoved(session);
        }

        private void OnBroadcastSessionListCleared()
        {
            _service.OnBroadcastSessionCleared();
        }

        private void OnBroadcastSessionAdded(SessionInfo newSession)
        {
            _service.OnBroadcastSessionAdded(newSession);
        }
        
        private void OnBroadcastSessionChanged(SessionInfo session)
        {
            _service.OnBroadcastSessionChanged(session);
        }

        public void Reset()
        {
            // Also clears the model's local address list, and raises the cleared notice even when
            // no session was known.
            lock (_sessionLock) { _localIpAddresses.Clear(); }
            ClearSessions();
            OnBroadcastSessionListCleared();
        }

        public void UpdateNewBroadCast(SessionBroadcastInfo sessionBroadcast)
        {
            lock (_sessionLock)
            {
                // Sessions are matched by SessionId: the first broadcast of an id adds a session,
                // and later ones update it.
                if (_sessionAccess.TryGetSessionInfo(sessionBroadcast.SessionId, out SessionInfo registeredSession))
                {
                    UpdateSessionBroadcast(sessionBroadcast, registeredSession);
                }
                else
                {
                    AddNewSession(sessionBroadcast);
                }
            }
        }

        private void UpdateSessionBroadcast(SessionBroadcastInfo newSessionBroadcast, SessionInfo registeredSession)
        {
            // The service hears about a known session again only when its name differs or a new
            // address appears.
            bool isChanged = false;
            if (!registeredSession.DisplayName.Equals(newSessionBroadcast.DisplayName, StringComparison.InvariantCulture))
            {
                registeredSession.DisplayName = newSessionBroadcast.DisplayName;
                isChanged = true;
            }

            List<SerializedIpAddress> currentRegisteredAddresses = registeredSession.Addresses;
            if (!currentRegisteredAddresses.Contains(newSessionBroadcast.Address))
            {
                // A broadcast with a known id from an address not yet listed adds that address, so
                // one session can hold several.
                currentRegisteredAddresses.Add(newSessionBroadcast.Address);
                isChanged = true;
            }


            // Refreshed on every broadcast, even an unchanged one; this is what keeps a session
            // from timing out.
            registeredSession.LastReceiveBroadCastTime = DateTime.Now;

            if (isChanged) OnBroadcastSessionChanged(registeredSession);
        }

        private void AddNewSession(SessionBroadcastInfo broadcastInfo)
        {
            SessionInfo newSessionInfo = new SessionInfo(broadcastInfo);
            _sessionAccess.AddSession(newSessionInfo);
            OnBroadcastSessionAdded(newSessionInfo);
        }
    }
}
