/*
 * Keeps the local privileges store in step with two replicated lists, the per-user flag entries
 * and the admin user ids, by applying each list event to the store. Both handlers treat the store
 * as a keyed set: adds and inserts write, removals drop, and Clear or Full wipe that part of the
 * store, with Full then reloading it from the current list.
 */
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network
{
    public partial class NetworkPrivilegesBridge
    {
        /// <summary>
        /// Mirrors a change of the networked per-user privileges into the local store: added or
        /// changed entries are written, removed ones dropped, a clear empties the store and a full
        /// refresh rebuilds it from the list.
        /// </summary>
        private void OnUserPrivilegesUpdated(NetworkListEvent<UserPrivilegesEntry> changeEvent)
        {
            // Without a store the event is dropped, not queued, and nothing in these handlers
            // replays it later.
            if (_privilegesStore == null) return;

            switch (changeEvent.Type)
            {
                case NetworkListEvent<UserPrivilegesEntry>.EventType.Add:
                case NetworkListEvent<UserPrivilegesEntry>.EventType.Insert:
                case NetworkListEvent<UserPrivilegesEntry>.EventType.Value:
                    // Writes are keyed by UserId, so the list index is ignored and a duplicate
                    // entry for a user simply overwrites that user's flags.
                    _privilegesStore.AddOrUpdateUserPrivileges(changeEvent.Value.UserId, changeEvent.Value.Flags);
                    break;
                case NetworkListEvent<UserPrivilegesEntry>.EventType.Remove:
                case NetworkListEvent<UserPrivilegesEntry>.EventType.RemoveAt:
                    _privilegesStore.RemoveUser(changeEvent.Value.UserId);
                    break;
                case NetworkListEvent<UserPrivilegesEntry>.EventType.Clear:
                    _privilegesStore.ClearUserPrivileges();
                    break;
                case NetworkListEvent<UserPrivilegesEntry>.EventType.Full:
                    // Clearing before the reload drops users who are no longer in the list;
                    // without it they would keep their old flags.
                    _privilegesStore.ClearUserPrivileges();
                    foreach (var entry in _userPrivilegesEntries)
                        _privilegesStore.AddOrUpdateUserPrivileges(entry.UserId, entry.Flags);
                    break;
            }
        }

        /// <summary>
        /// Mirrors a change of the networked admin list into the local store in the same way.
        /// </summary>
        private void OnUserAdminUpdated(NetworkListEvent<ulong> changeEvent)
        {
            if (_privilegesStore == null) return;

            switch (changeEvent.Type)
            {
                case NetworkListEvent<ulong>.EventType.Add:
                case NetworkListEvent<ulong>.EventType.Insert:
                    _privilegesStore.AddAdminUser(changeEvent.Value);
                    break;
                case NetworkListEvent<ulong>.EventType.Value:
                    // A changed slot swaps one admin id for another. Removing first matters: if
                    // the id did not change (5 to 5), adding and then removing would leave user 5
                    // without admin.
                    _privilegesStore.RemoveAdminUser(changeEvent.PreviousValue);
                    _privilegesStore.AddAdminUser(changeEvent.Value);
                    break;
                case NetworkListEvent<ulong>.EventType.Remove:
                case NetworkListEvent<ulong>.EventType.RemoveAt:
                    _privilegesStore.RemoveAdminUser(changeEvent.Value);
                    break;
                case NetworkListEvent<ulong>.EventType.Clear:
                    _privilegesStore.ClearAdminUsers();
                    break;
                case NetworkListEvent<ulong>.EventType.Full:
                    _privilegesStore.ClearAdminUsers();
                    foreach (var adminUser in _adminUsers)
                        _privilegesStore.AddAdminUser(adminUser);
                    break;
            }
        }
    }
}
