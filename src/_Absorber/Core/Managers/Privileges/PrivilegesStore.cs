using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Core.Managers.Privileges
{
    [Serializable]
    [AbsLog]
    public class PrivilegesStore
    {
        private readonly HashSet<ulong> _adminLookup = new();
        private readonly Dictionary<ulong, RoleFlag> _userPrivileges = new();
        private readonly ulong _userId;

        private RoleFlag _currentRoomFlags = RoleFlag.AbsorberPrivileges;

        public RoleFlag CurrentRoomFlag => _currentRoomFlags;

        public PrivilegesStore(ulong userId)
        {
            // User 0 starts as both admin and fully privileged.
            _adminLookup.Add(0);
            _userPrivileges.Add(0, RoleFlag.AbsorberPrivileges);

            _userId = userId;
        }


        public void UpdateRoomFlags(RoleFlag flags)
        {
            _currentRoomFlags = flags;
        }

        /// <summary>
        /// Marks a user as admin, enabling them to ignore any privileges set
        /// </summary>
        /// <param name="userId"></param>
        public void AddAdminUser(ulong userId)
        {
            _adminLookup.Add(userId);
        }

        /// <summary>
        /// Removes the admin flag from a user
        /// </summary>
        /// <param name="userId"></param>
        public void RemoveAdminUser(ulong userId)
        {
            _adminLookup.Remove(userId);
        }

        /// <summary>
        /// Removes all marked admin users
        /// </summary>
        public void ClearAdminUsers()
        {
            _adminLookup.Clear();
        }

        public bool IsAdminUser(ulong userId)
        {
            return _adminLookup.Contains(userId);
        }

        public void AddOrUpdateUserPrivileges(ulong userId, RoleFlag flags)
        {
            _userPrivileges[userId] = flags;
        }

        public void RemoveUser(ulong userId)
        {
            _userPrivileges.Remove(userId);
        }

        public void ClearUserPrivileges()
        {
            _userPrivileges.Clear();
        }

        /// <summary>
        /// Checks against the id given to the constructor.
        /// </summary>
        public bool HasPrivileges(RoleFlag flag) => HasPrivileges(_userId, flag);


        /// <summary>
        /// Checks if the user has a privilege. Note that the privileges are subject to room limitations.
        /// </summary>
        public bool HasPrivileges(ulong userId, RoleFlag flag)
        {
            // Admins have full control over the app
            if (_adminLookup.Contains(userId))
                return true;

            // get privileges, if any, from the user
            if (!_userPrivileges.TryGetValue(userId, out var privileges))
            {
                return false;
            }

            // take into account the flags in room & check if they match
            return (privileges & flag & _currentRoomFlags) == flag;
        }

        public bool TryGetUserPrivileges(ulong userId, out RoleFlag flags)
        {
            return _userPrivileges.TryGetValue(userId, out flags);
        }

        #region Logger

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<PrivilegesStore>);
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Replaces the logger when a play session starts, so a cached instance from an earlier
        /// session is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<PrivilegesStore>);
            }
        }

        #endregion
    }
}
