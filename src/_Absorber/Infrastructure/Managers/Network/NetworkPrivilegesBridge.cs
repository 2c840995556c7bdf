/*
 * Mirrors server-decided privileges into a local PrivilegesStore on every peer. The server writes
 * three pieces of replicated state: the room-wide flags, the per-user flag entries and the admin
 * id list. On spawn, each peer builds a store for its own client id, subscribes to changes and
 * replays the values already present. Query methods read only the store, so they answer false or
 * RoleFlag.None before spawn and after despawn. The Set and Remove methods throw
 * NotServerException on clients, and their writes reach every peer, the server included, through
 * the change handlers.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Network.Utils;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Network
{
    [AbsLog]
    public partial class NetworkPrivilegesBridge : AbsNetworkBehaviour
    {
        private readonly NetworkAbsVariable<RoleFlag> _roomPrivilages = new(RoleFlag.None);
        /// <summary>
        /// One entry per user, matched by UserId only, so SetUserPrivileges never leaves a user
        /// with two entries.
        /// </summary>
        private readonly NetworkList<UserPrivilegesEntry> _userPrivilegesEntries = new();
        private readonly NetworkList<ulong> _adminUsers = new();

        /// <summary>
        /// Built per spawn for the local client id and dropped on despawn; while null, every query
        /// falls back to false or None.
        /// </summary>
        private PrivilegesStore _privilegesStore;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            _privilegesStore = new PrivilegesStore(NetworkManager.LocalClientId);

            if (IsServer)
            {
                // ~RoleFlag.None sets every flag bit, so a fresh room grants all room privileges
                // until SetRoomPrivileges narrows it.
                _roomPrivilages.Value = ~RoleFlag.None;
                _userPrivilegesEntries.Clear();
                _adminUsers.Clear();
            }

            _roomPrivilages.OnValueChanged += OnRoomPrivilegesUpdated;
            _userPrivilegesEntries.OnListChanged += OnUserPrivilegesUpdated;
            _adminUsers.OnListChanged += OnUserAdminUpdated;

            // OnValueChanged only fires on later changes, so the current value is pushed into the
            // store by hand, with None standing in as the previous value.
            OnRoomPrivilegesUpdated(RoleFlag.None, _roomPrivilages.Value);

            // Entries already in the lists at spawn raise no change events, so a late joiner
            // copies them into the store here.
            foreach (var entry in _userPrivilegesEntries)
            {
                _privilegesStore.AddOrUpdateUserPrivileges(entry.UserId, entry.Flags);
            }

            foreach (var adminEntry in _adminUsers)
            {
                _privilegesStore.AddAdminUser(adminEntry);
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            _roomPrivilages.OnValueChanged -= OnRoomPrivilegesUpdated;
            _userPrivilegesEntries.OnListChanged -= OnUserPrivilegesUpdated;
            _adminUsers.OnListChanged -= OnUserAdminUpdated;

            _privilegesStore = null;
        }

        public bool HasPrivilege(RoleFlag flag)
        {
            return _privilegesStore?.HasPrivileges(flag) ?? false;
        }

        public bool HasPrivilege(ulong userId, RoleFlag flag)
        {
            return _privilegesStore?.HasPrivileges(userId, flag) ?? false;
        }

        public bool TryGetPrivileges(ulong userId, out RoleFlag flags)
        {
            flags = default;
            return _privilegesStore?.TryGetUserPrivileges(userId, out flags) ?? false;
        }

        public bool IsAdmin(ulong userId)
        {
            return _privilegesStore?.IsAdminUser(userId) ?? false;
        }

        public RoleFlag GetRoomFlags()
        {
            return _privilegesStore?.CurrentRoomFlag ?? RoleFlag.None;
        }

        internal void SetUserPrivileges(ulong userId, RoleFlag flags)
        {
            if (!IsServer)
            {
                throw new NotServerException("Only the server can set user privileges!");
            }

            var entry = new UserPrivilegesEntry { UserId = userId, Flags = flags };
            // IndexOf goes through UserPrivilegesEntry.Equals, which compares UserId only: with
            // {UserId 5, Flags A} stored, setting user 5 to B finds that entry's index and
            // replaces it instead of adding a second entry.
            var index = _userPrivilegesEntries.IndexOf(entry);
            Logger.ZLogDebug($"Updating user {userId} to flags {flags}");
            if (index >= 0)
            {
                // The old and new entries compare equal because Flags is ignored, so the true
                // argument forces the change to be marked and sent.
                _userPrivilegesEntries.Set(index, entry, true);
            }
            else
            {
                _userPrivilegesEntries.Add(entry);
            }
        }

        internal void SetUserAdmin(ulong userId, bool status)
        {
            if (!IsServer)
            {
                throw new NotServerException("Only the server can set admin privileges!");
            }

            // Both branches check membership first, so repeated calls with the same status leave
            // the list unchanged and no id is stored twice.
            if (status == false)
            {
                if (_adminUsers.Contains(userId))
                {
                    _adminUsers.Remove(userId);
                }
            }
            else if (_adminUsers.Contains(userId) == false)
            {
                _adminUsers.Add(userId);
            }
        }

        internal void SetRoomPrivileges(RoleFlag flags)
        {
            if (!IsServer)
            {
                throw new NotServerException("Only the server can set room privileges!");
            }

            _roomPrivilages.Value = flags;
        }


        internal void RemoveUser(ulong userId)
        {
            if (!IsServer)
            {
                throw new NotServerException("Only the server can remove a user's privileges!");
            }

            // The ulong converts implicitly to an entry holding only UserId, which equals the
            // stored entry for that user whatever its flags.
            _userPrivilegesEntries.Remove(userId);
            _adminUsers.Remove(userId);
        }

        private void OnRoomPrivilegesUpdated(RoleFlag previousValue, RoleFlag newValue)
        {
            _privilegesStore?.UpdateRoomFlags(newValue);
        }

        /// <summary>
        /// Sent as raw bytes through INetworkSerializeByMemcpy, so the struct must stay unmanaged;
        /// equality and hashing use UserId alone.
        /// </summary>
        private struct UserPrivilegesEntry : INetworkSerializeByMemcpy, IEquatable<UserPrivilegesEntry>
        {
            public ulong UserId;
            public RoleFlag Flags;

            public bool Equals(UserPrivilegesEntry other)
            {
                return UserId == other.UserId;
            }

            public override bool Equals(object obj)
            {
                return obj is UserPrivilegesEntry other && Equals(other);
            }

            public override int GetHashCode()
            {
                return UserId.GetHashCode();
            }

            public static implicit operator UserPrivilegesEntry(ulong id)
            {
                return new UserPrivilegesEntry
                {
                    UserId = id
                };
            }
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                // This runs at subsystem registration, before any scene loads. If a logger
                // survives from an earlier play session because static fields were kept, it is
                // replaced with a fresh lazy.
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>((() => ZLog.GetLogger<NetworkPrivilegesBridge>()));
            }
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new((() => ZLog.GetLogger<NetworkPrivilegesBridge>()));

        #endregion
    }
}
