/*
 * Tracks the users of a multiuser session by connection id, plus pending join requests keyed by
 * sender id, and caches which registered users are the host and the local user. AddUser and
 * RemoveUser edit the user map under a lock and then re-resolve host and local user from the
 * service's current HostId and LocalConnectionId. The user lists handed out are new lists built
 * under that lock. GetOtherUsers appends a placeholder user for each join request, and HasUsers is
 * true only once users exist and both host and local user are resolved.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.Serialization;
using Zenject;
using ArraySegment = System.ArraySegment<byte>;

namespace CalriNia.Services.MultiUser
{
    public class UserRegistry
    {
        private User _hostUser;
        private readonly object _lock = new object();
        private User _localUser;

        [Inject] private readonly MultiUserService _service;

        private readonly Dictionary<int, SessionJoinRequest> _joinRequestMap =
            new Dictionary<int, SessionJoinRequest>();

        private readonly Dictionary<int, User> _idToUserMap = new Dictionary<int, User>();

        /// <summary>
        /// Returns a new list on each read that leaves out the host and the local user.
        /// </summary>
        public List<User> OtherUsers
        {
            get
            {
                lock (
                    _lock)
                {
                    List<User> otherUsersAndJoinRequests = new List<User>();

                    foreach (User user in _idToUserMap.Values)
                    {
                        if (user != HostUser && user != LocalUser)
                        {
                            otherUsersAndJoinRequests.Add(user);
                        }
                    }

                    return otherUsersAndJoinRequests;
                }
            }
        }

        /// <summary>
        /// A fresh copy of all registered users, safe to iterate while the registry changes.
        /// </summary>
        public List<User> Users
        {
            get
            {
                lock (_lock)
                {
                    List<User> users = new List<User>();

                    foreach (User user in _idToUserMap.Values)
                    {
                        users.Add(user);
                    }

                    return users;
                }
            }
        }

        public User HostUser => _hostUser;
        public User LocalUser => _localUser;

        public MultiUserService Service => _service;


        /// <summary>
        /// Update <see cref="HostUser"/> and <see cref="LocalUser"/>.
        /// 
        /// We need to do this also to catch possible concurrency faults where a server was setting the ids 
        /// after a client has connected.
        /// </summary>
        private void UpdateHostAndLocalUser()
        {
            UpdateHost();
            UpdateLocalUser();
        }

        /// <summary>
        /// If the service's host id is not registered yet, the cached host is reset to null.
        /// </summary>
        private void UpdateHost()
        {
            int hostId = _service.HostId;

            bool hasJoinRequest = _joinRequestMap.ContainsKey(hostId);

            if (!TryGetUser(hostId, out User user))
            {
                _hostUser = null;
                return;
            }

            _hostUser = user;

            if (OtherUsers.Contains(user))
            {
                OtherUsers.Remove(user);
            }
        }

        private void UpdateLocalUser()
        {
            int localId = _service.LocalConnectionId;

            if (!TryGetUser(localId, out User user))
            {
                _localUser = null;
                return;
            }

            _localUser = user;
        }

        public void Clear()
        {
            lock (_lock)
            {
                _idToUserMap.Clear();
                _joinRequestMap.Clear();
            }
        }

        /// <summary>
        /// A duplicate id keeps the existing user but still re-resolves host and local user.
        /// </summary>
        public void AddUser(User user)
        {
            lock (_lock)
            {
                if (_idToUserMap.ContainsKey(user.UserId))
                {
                    // TryGetUser and OtherUsers take _lock again inside this lock; a C# lock is
                    // re-entrant on the same thread.
                    UpdateHostAndLocalUser();
                    _service.DebugLogWarning($"The new user was already registered!");
                    return;
                }

                _idToUserMap.Add(user.UserId, user);
                UpdateHostAndLocalUser();
            }
        }

        public void RemoveUser(User user)
        {
            lock (_lock)
            {
                if (!_idToUserMap.ContainsKey(user.UserId))
                {
                    _service.DebugLogWarning($"This user is not registered!");
                    return;
                }

                _idToUserMap.Remove(user.UserId);

                UpdateHostAndLocalUser();
            }
        }

        public bool TryGetUser(int id, out User user)
        {
            lock (_lock)
            {
                return _idToUserMap.TryGetValue(id, out user);
            }
        }

        public List<User> GetOtherUsers()
        {
            List<User> users = new List<User>();

            OtherUsers.ForEach(user => { users.Add(user); });

            List<SessionJoinRequest> copyToIterateFrom = _joinRequestMap.Values.ToList();
            foreach (SessionJoinRequest joinRequest in copyToIterateFrom)
            {
                // Each join request becomes a new placeholder User, so these objects differ on
                // every call.
                User userFromRequest = new User(Service) {JoinRequest = joinRequest};
                users.Add(userFromRequest);
            }

            return users;
        }

        public bool HasJoinRequest(int senderId)
        {
            return _joinRequestMap.ContainsKey(senderId);
        }

        public void AddJoinRequest(SessionJoinRequest joinRequest)
        {
            int senderId = joinRequest.SenderId;

            // Dictionary.Add throws if this sender already has a pending request, so
            // HasJoinRequest should be checked first.
            _joinRequestMap.Add(senderId, joinRequest);
        }

        public void RemoveJoinRequest(int connectionId)
        {
            if (_joinRequestMap.ContainsKey(connectionId))
            {
                _joinRequestMap.Remove(connectionId);
            }
        }

        /// <summary>
        /// False while the registry is empty or until both local and host users have been resolved.
        /// </summary>
        public bool HasUsers()
        {
            if (Users.Count == 0)
            {
                return false;
            }

            if (LocalUser == null)
            {
                return false;
            }

            if (HostUser == null)
            {
                return false;
            }

            return true;
        }
    }
}
