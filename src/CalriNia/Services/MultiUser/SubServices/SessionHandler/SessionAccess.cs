/*
 * Keeps discovered sessions both in a list for ordered access and in a dictionary keyed by
 * UniqueId for lookup, and every change updates the two together. It takes no lock itself, so
 * callers such as SessionRegistry must serialize access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class SessionAccess
    {
        private readonly Dictionary<string, SessionInfo> _sessionIdMap  = new Dictionary<string, SessionInfo>();
        private readonly List<SessionInfo>               _sessionInfos  = new List<SessionInfo>();
        private HashSet<SessionInfo>                     _timedOutSessions = new HashSet<SessionInfo>();

        public Dictionary<string, SessionInfo> SessionMap => _sessionIdMap;
        public List<SessionInfo> Sessions                 => _sessionInfos;

        public SessionAccess()
        {
        }
        public bool TryGetSessionInfo(string sessionId, out SessionInfo sessionInfo) => _sessionIdMap.TryGetValue(sessionId, out sessionInfo);

        public void Clear()
        {
            _sessionInfos.Clear();
            _sessionIdMap.Clear();
        }

        public void RemoveSession(string sessionId)
        {
            // An unknown id is ignored.
            if (!_sessionIdMap.TryGetValue(sessionId, out SessionInfo sessionInfo)) return;
            _sessionIdMap.Remove(sessionId);
            _sessionInfos.Remove(sessionInfo);
        }
        
        /// <summary>
        /// The id must not be registered yet: Dictionary.Add throws on a duplicate key, so callers
        /// check with TryGetSessionInfo first.
        /// </summary>
        public void AddSession(SessionInfo newSession)
        {
            _sessionInfos.Add(newSession);
            _sessionIdMap.Add(newSession.UniqueId, newSession);
        }
        
        public List<SessionInfo> GetTimedOutSessions(long timeOutTicks)
        {
            DateTime now = DateTime.Now;
            _timedOutSessions.Clear();
            if (_sessionIdMap.Count == 0) return _timedOutSessions.ToList();
            foreach (SessionInfo info in _sessionIdMap.Values)
            {
                // A tick is 100 ns, so a 4 s timeout is 40,000,000 ticks and a session last heard
                // 4.2 s ago is reported.
                if (now.Subtract(info.LastReceiveBroadCastTime).Ticks > timeOutTicks)
                    _timedOutSessions.Add(info);
            }

            // Returning a new list lets callers remove the reported sessions from the map while
            // iterating over it.
            return _timedOutSessions.ToList();
        }
    }
}
